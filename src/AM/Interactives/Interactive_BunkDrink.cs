/*
 * Runs a pour-a-drink interaction. Interact primes a one-option panel, shows the empty glass,
 * plays a sting, freezes the player and eases the camera to _cameraTarget, then shows the panel.
 * Picking "Pour Drink" plays audio and moves the object along _useAnim, swaps the empty glass for
 * the full one and waits _afterUseTime. Complete then fires _completeEvent, hides the full glass,
 * calls Activate and Exit. Exit puts the camera back at the pose saved in LookAtDrink, unfreezes
 * the motor, calls ApplyControls and ends the interaction through m_interactive; closing the panel
 * also goes straight to Exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace AM.Interactives {
    [DisallowMultipleComponent]
    public class Interactive_BunkDrink : Interactive_OneState, iInteractive {

        [Header("LookAt")]
        public Transform _cameraTarget;
        public float _lookAtTime = 0.25f;
        [Header("Use")]
        public float _useTime = 0.4f;
        public float _afterUseTime = 1.1f;
        public string _useMessage;
        public AnimationCurve _useAnim;
        public FMODUnity.StudioEventEmitter _useAudio;
        public GameObject _emptyGlass;
        public GameObject _fullGlass;
        [Header("Events")]
        public UnityEvent _completeEvent;
        /// <summary>
        /// Camera pose captured when the look-at starts and written back in Exit, whether the drink
        /// was poured or the panel was closed.
        /// </summary>
        Vector3 m_cameraStartingPosition;
        Quaternion m_cameraStartingRotation;

        [Space]
        public InteractiveItem _interactiveItem;
        InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();

        public override void Interact () {
            PrimePanel();
            _emptyGlass.SetActive(true);
            AM.Audio.Stings.Play(AM.Audio.Sting.A3D4DrinkBounce);
            LookAtDrink();
        }

        void LookAtDrink () {
            PlayerProxy.motor.freeze = true;

            m_cameraStartingPosition = PlayerProxy.camera.transform.position;
            m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;

            StartCoroutine(OnLookAt());
        }

        IEnumerator OnLookAt () {
            // t grows by deltaTime/_lookAtTime, so with 0.25 it passes 1 after about a quarter
            // second. A _lookAtTime of 0 makes the step infinite, so the body runs once at t = 0.
            for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / _lookAtTime) {
                DoLookAt(t);
                yield return null;
            }
            // The loop's last t is below 1, so this call lands the camera exactly on the target
            // before the panel appears.
            DoLookAt(1.0f);
            m_panelProxy.Show();
        }

        void DoLookAt (float t) {
            // SmoothStep eases both ends of the move, e.g. t = 0.25 becomes 0.15625 while t = 0.5
            // stays 0.5.
            t = Mathf.SmoothStep(0.0f, 1.0f, t);
            PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, _cameraTarget.position, t);
            PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, _cameraTarget.rotation, t);
        }

        void DoPour () {
            if (_useAudio != null) {
                _useAudio.Play();
            }
            // The position at pour time is passed in so each frame adds the curve value to a fixed
            // base instead of piling offsets onto the moved object.
            StartCoroutine(UseAnimation(transform.position));
        }

        IEnumerator UseAnimation (Vector3 originalPosition) {
            AM.Audio.Stings.Play(AM.Audio.Sting.A3D4DrinkPour);
            for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / _useTime) {
                DoUseAnimation(originalPosition, t);
                yield return null;
            }
            DoUseAnimation(originalPosition, 1.0f);
            _emptyGlass.SetActive(false);
            _fullGlass.SetActive(true);
            for (float t = 0.0f; t < _afterUseTime; t += Time.deltaTime) {
                yield return null;
            }
            Complete();
        }

        void DoUseAnimation (Vector3 originalPosition, float t) {
            // Only y changes, by the curve value at t, so a curve that ends at 0 leaves the object
            // where it began.
            transform.position = new Vector3(originalPosition.x, originalPosition.y + _useAnim.Evaluate(t), originalPosition.z);
        }

        void Complete () {
            if (_completeEvent != null) {
                _completeEvent.Invoke();
            }
            _fullGlass.SetActive(false);
            // Activate runs before Exit, so the one-state change is made before the camera is
            // restored and the interaction ends.
            Activate();
            Exit();
        }

        void Exit () {
            // The camera jumps back in one frame with no tween, under the whiteout started here.
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.camera.transform.position = m_cameraStartingPosition;
            PlayerProxy.camera.transform.rotation = m_cameraStartingRotation;
            PlayerProxy.motor.freeze = false;
            ApplyControls();
            m_interactive.EndInteract();
        }

        // iInteractive implementation

        public MonoBehaviour monoBehaviour {
            get { return this; }
        }

        public InteractiveItem interactiveItem {
            get { return _interactiveItem; }
        }

        void PrimePanel () {
			m_panelProxy.Prime(this, new AM.UI.InteractionOption("Pour Drink", () => DoPour()));
        }

        public void OnPanelIdle () {
        }

        /// <summary>
        /// Closing the panel without pouring skips Complete, so neither _completeEvent nor Activate
        /// is called.
        /// </summary>
        public void OnPanelClose () {
            Exit();
        }
    }
}
