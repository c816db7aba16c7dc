/*
 * Drives an Animator from interactive state changes by firing the Activate, Deactivate,
 * ForceActivate or ForceDeactivate trigger. When _waitForEndSignal is set, normal activation and
 * deactivation disable interactive.interactive, and input stays blocked until End is called.
 */
using UnityEngine;

namespace AM.Interactives
{
    [AddComponentMenu("AM/Interactives/Behaviour Animation")]
    public class Behaviour_Animation : BehaviourBase
    {
        public Animator _animator;
        public bool _waitForEndSignal;

        protected override void Init()
        {
            base.Init();

            // Falls back to an Animator on the same GameObject when none is assigned.
            if (_animator == null)
                _animator = GetComponent<Animator>();
        }

        protected override void OnActivation()
        {
            Debug.LogError("On activation");
            _animator.SetTrigger("Activate");

            if (_waitForEndSignal)
                interactive.interactive.enabled = false;
        }

        protected override void OnDeactivation()
        {
            Debug.LogError("On deactivation");
            _animator.SetTrigger("Deactivate");

            if (_waitForEndSignal)
                interactive.interactive.enabled = false;
        }

        protected override void OnForceActivation()
        {
            _animator.SetTrigger("ForceActivate");
        }

        protected override void OnForceDeactivation()
        {
            _animator.SetTrigger("ForceDeactivate");
        }

        /// <summary>
        /// Re-enables the interactive after a wait started by OnActivation or OnDeactivation.
        /// </summary>
        public void End()
        {
            interactive.interactive.enabled = true;
        }
    }
}
