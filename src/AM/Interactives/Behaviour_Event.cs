/*
 * Invokes UnityEvents assigned in the inspector on each interactive transition. A forced
 * transition prefers its forced event and falls back to the normal one when the forced field is
 * null.
 */
using UnityEngine;
using UnityEngine.Events;

namespace AM.Interactives
{
    [AddComponentMenu("AM/Interactives/Behaviour Event")]
    public class Behaviour_Event : BehaviourBase
    {
        public UnityEvent _activateEvent;
        public UnityEvent _activateEventForced;
        public UnityEvent _deactivateEvent;
        public UnityEvent _deactivateEventForced;

        protected override void OnActivation()
        {
            if (_activateEvent != null)
                _activateEvent.Invoke();
        }

        protected override void OnDeactivation()
        {
            if (_deactivateEvent != null)
                _deactivateEvent.Invoke();
        }

        protected override void OnForceActivation()
        {
            // The fallback depends on null, not on listener count, so a forced event that exists
            // but has no listeners still takes precedence.
            if (_activateEventForced != null)
            {
                _activateEventForced.Invoke();
            }
            else if (_activateEvent != null)
            {
                _activateEvent.Invoke();
            }
        }

        protected override void OnForceDeactivation()
        {
            if (_deactivateEventForced != null)
            {
                _deactivateEventForced.Invoke();
            }
            else if (_deactivateEvent != null)
            {
                _deactivateEvent.Invoke();
            }
        }
    }
}
