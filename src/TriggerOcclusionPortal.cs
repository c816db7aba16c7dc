/*
 * Keeps the occlusion portal closed except while a collider is inside this trigger; any exit
 * closes it.
 */
using UnityEngine;

public class TriggerOcclusionPortal : MonoBehaviour 
{
	public OcclusionPortal _occlusionPortal;

	private void Awake()
	{
		_occlusionPortal.open = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		_occlusionPortal.open = true;
	}

	private void OnTriggerExit(Collider other)
	{
		_occlusionPortal.open = false;
	}
}
