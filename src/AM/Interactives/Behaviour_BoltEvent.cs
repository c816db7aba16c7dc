/*
 * Maps the four interactive transitions to named events, each paired with an object argument, and
 * hands them to SendEvent. A forced transition uses its forced event name when one is set and
 * otherwise falls back to the normal name. A name equal to the empty string is skipped.
 */
using UnityEngine;

namespace AM.Interactives
{
    [AddComponentMenu("AM/Interactives/Behaviour Bolt Event")]
    public class Behaviour_BoltEvent : BehaviourBase
    {
        public string _activateEvent;
        public string _activateEventForced;
        public string _deactivateEvent;
        public string _deactivateEventForced;

        [Space]
        public Object _activeObject;
        public Object _deactivateObject;

        [Space]
        public GameObject _targetGraph;

        protected override void OnActivation()
        {
            if (_activateEvent != string.Empty)
            {
                SendEvent(_activateEvent, _activeObject);
            }
        }

        protected override void OnDeactivation()
        {
            if (_deactivateEvent != string.Empty)
            {
                SendEvent(_deactivateEvent, _deactivateObject);
            }
        }

        protected override void OnForceActivation()
        {
            // For example, with _activateEventForced empty and _activateEvent "Open", a forced
            // activation calls SendEvent with "Open" and _activeObject.
            if (_activateEventForced != string.Empty)
            {
                SendEvent(_activateEventForced, _activeObject);
            }
            else if (_activateEvent != string.Empty)
            {
                SendEvent(_activateEvent, _activeObject);
            }
        }

        protected override void OnForceDeactivation()
        {
            if (_deactivateEventForced != string.Empty)
            {
                SendEvent(_deactivateEventForced, _deactivateObject);
            }
            else if (_deactivateEvent != string.Empty)
            {
                SendEvent(_deactivateEvent, _deactivateObject);
            }
        }

        void SendEvent(string eventName, Object argument)
        {
            Debug.LogError("Redundant Bolt signal being called");
        }
    }
}
