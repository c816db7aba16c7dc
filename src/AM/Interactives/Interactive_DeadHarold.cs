/*
 * Turns the player's camera toward a fixed target and offers an Examine-only panel for this
 * object. Interact primes the panel, freezes the player and stores the camera pose, then a
 * coroutine moves the camera over _lookAtTime seconds before showing the panel. Cancelling the
 * panel restores that pose, unfreezes the player, applies controls, activates behaviours, ends the
 * interaction and then fires the return audio and _exitEvent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using FMODUnity;

namespace AM.Interactives {

    public class Interactive_DeadHarold : Interactive_OneState, iInteractive
    {
        public Transform _cameraTarget;
        public float _lookAtTime = 0.25f;
        public Audio.Sting _examineSting = Audio.Sting.A4D1ExamineHarold;
        
        public StudioEventEmitter _lookAtAudio;
        [Space]
        public StudioEventEmitter _returnAudio;

        public UnityEvent _exitEvent;

        private InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();
        private Vector3 m_cameraStartingPosition;
        private Quaternion m_cameraStartingRotation;
        /// <summary>
        /// Set on the first finished look-at and never cleared, so _examineSting plays once per
        /// component instance even across repeated interactions.
        /// </summary>
        private bool m_doneSting;

        [Space]
        public InteractiveItem _interactiveItem;

        public override void Interact ()
        {
            PrimePanel();
            LookAt();
        }

        private void LookAt ()
        {
            PlayerProxy.motor.freeze = true;

            m_cameraStartingPosition = PlayerProxy.camera.transform.position;
            m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;

            if (_lookAtAudio != null)
                _lookAtAudio.Play();

            StartCoroutine(OnLookAt());
        }

        private IEnumerator OnLookAt ()
        {
            // t advances by frame time divided by _lookAtTime, so the default 0.25 s at 60 fps
            // takes about 15 frames; a zero time makes the step infinite and the loop ends after
            // its first frame.
            for (float t = 0; t < 1f; t += Time.deltaTime / _lookAtTime) {
                DoLookAt(t);
                yield return null;
            }

            // The loop exits with t short of 1 on its last drawn frame, so the final pose is set
            // explicitly before the panel appears.
            DoLookAt(1f);
            m_panelProxy.Show();

            if (m_doneSting == false)
            {
                m_doneSting = true;
                Audio.Stings.Play(_examineSting);
            }
        }

        private void DoLookAt (float t)
        {
            PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, _cameraTarget.position, t);
            PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, _cameraTarget.rotation, t);
        }

        private void Exit ()
        {
            PlayerProxy.cameraProxy.Whiteout();

            PlayerProxy.camera.transform.rotation = m_cameraStartingRotation;
            PlayerProxy.camera.transform.position = m_cameraStartingPosition;
            PlayerProxy.motor.freeze = false;
            ApplyControls();
            Activate();
            m_interactive.EndInteract();

            if (_returnAudio != null)
                _returnAudio.Play();

            if (_exitEvent != null) _exitEvent.Invoke();
        }

        #region iInteractive
        public MonoBehaviour monoBehaviour {get{ return this;}}
        public InteractiveItem interactiveItem { get{ return _interactiveItem;}}

        private void PrimePanel ()
        {
            m_panelProxy.Prime(this);
        }

        public void OnPanelIdle () { }

        public void OnPanelClose ()
        {
            Exit();
        }

        #endregion
    }
}
