/*
 * Flags playerInside while a collider is in this trigger; any exit clears it.
 */
using UnityEngine;

namespace AM.Utilities
{
	public class TrackingTrigger : MonoBehaviour
	{
		public bool playerInside { get; set; }

		void OnTriggerEnter(Collider other) {
			playerInside = true;
		}

		void OnTriggerExit(Collider other) {
			playerInside = false;
		}
	}
}
