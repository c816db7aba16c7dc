using UnityEngine;
using UnityEngine.Events;

namespace AM.Triggers
{
	public class Trigger_Event : MonoBehaviour
	{
		public enum RecurMode
		{
			Recur, // Fire it every time (default)
			Oneshot, // Fire it once per instantiation
			EnterOneshot, // Fire the enter event only once
			ExitOneshot // Fire the exit event only once
		}

		public UnityEvent _enterEvent;
		public UnityEvent _exitEvent;

		// Whether the trigger events will only fire once
		public RecurMode _recurMode;

		// Bool to check we only fire when expected
		private bool m_entered = false;
		private bool m_exited = false;

		public void OnTriggerEnter(Collider other)
		{
			// Unity sends trigger messages to disabled components too, hence this check.
			if (!enabled) return;
			if (_enterEvent == null) return;

			switch (_recurMode) {
			case RecurMode.Oneshot:
				// Oneshot: once either event has fired, neither fires again.
				if (m_entered || m_exited) return;
				break;
			case RecurMode.EnterOneshot:
				if (m_entered) return;
				break;
			default:
				break;
			}

			_enterEvent.Invoke();
			// Set after the event runs, so the first invoke always happens.
			m_entered = true;
		}

		public void OnTriggerExit(Collider other)
		{
			if (!enabled) return;
			if (_exitEvent == null) return;

			// Recur and EnterOneshot fire the exit event on every exit.
			switch (_recurMode) {
			case RecurMode.Oneshot:
				if (m_entered || m_exited) return;
				break;
			case RecurMode.ExitOneshot:
				if (m_exited) return;
				break;
			}

			_exitEvent.Invoke();
			m_exited = true;
		}
	}
}
