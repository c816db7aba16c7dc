/*
 * Any collider entering starts a camera animation whose callback whites out the view, moves the
 * player to the relocation target, then disables this trigger.
 */
using UnityEngine;

namespace AM.DaySystem
{
	public class TriggerConciergeJump : MonoBehaviour
	{
		public DayItem _parentTrigger;

		public Transform _relocationTarget;

		private void OnTriggerEnter(Collider other)
		{
			PlayerProxy.cameraProxy.AnimateGeneric(DoJump);
		}

		void DoJump()
		{
			PlayerProxy.cameraProxy.Whiteout();

			PlayerProxy.motor.SetLocation(_relocationTarget);
			gameObject.SetActive(false);
		}
	}
}
