/*
 * Turns the linked MSpaceTrigger on when any collider enters, and off on exit unless a transition
 * is running.
 */
using UnityEngine;

public class MSpaceActivator: MonoBehaviour 
{
	public MSpaceTrigger _trigger;


	public void OnTriggerEnter(Collider other)
	{
		_trigger.enabled = true;
		_trigger.DoEnable();
	}


	public void OnTriggerExit(Collider other)
	{
		if (!MSpaceTrigger.inTransition) {
			_trigger.enabled = false;
		}
	}
}
