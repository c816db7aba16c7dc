/*
 * Plays or stops a sting when colliders enter or leave this trigger, as set by _recurMode. The
 * oneshot modes play once on the first enter or exit, and the start-stop modes play on one edge
 * and stop on the other.
 */
using UnityEngine;
using AM.Audio;

public class Trigger_Motif : MonoBehaviour 
{
	public enum RecurMode
	{
		EnterOneshot,
		ExitOneshot,
		EnterStartStop,
		ExitStartStop
	}
	
	public Sting _sting;
	
	// Whether the trigger events will only fire once
	public RecurMode _recurMode;
	
	// Bool to check we only fire when expected
	private bool m_entered = false;
	private bool m_exited = false;
	private bool m_isPlaying = false;
	
	public void OnTriggerEnter(Collider other)
	{
		if (!enabled) return;

		switch (_recurMode) {
		case RecurMode.EnterOneshot:
			if (!m_entered) Play();
			break;
		case RecurMode.EnterStartStop:
			Play();
			break;
		case RecurMode.ExitStartStop:
			Stop();
			break;
		}
		m_entered = true;
	}
	
	public void OnTriggerExit(Collider other)
	{
		if (!enabled) return;

		switch (_recurMode) {
		case RecurMode.ExitOneshot:
			if (!m_exited) Play();
			break;
		case RecurMode.EnterStartStop:
			Stop();
			break;
		case RecurMode.ExitStartStop:
			Play();
			break;
		}

		m_exited = true;
	}

	void Play() {
		// m_isPlaying makes repeated Play or Stop calls no-ops, so overlapping colliders don't
		// call Stings twice.
		if (m_isPlaying) return;
		Stings.Play(_sting);
		m_isPlaying = true;
	}
	void Stop() {
		if (!m_isPlaying) return;
		Stings.Stop(_sting);
		m_isPlaying = false;
	}
}
