/*
 * Runs an elevator control panel. Interact freezes the player and moves the camera proxy to
 * _cameraTarget over _pickupTime seconds, then shows a panel with Examine and Use. Use plays
 * _animation and, once it ends, either reopens the panel or, with _exitOnAnimation set, invokes
 * _useEvent and exits. Exiting whites out, restores the camera pose, unfreezes the player and ends
 * the interaction without applying controls or activating behaviours.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using FMODUnity;

namespace AM.Interactives {

    public class Interactive_RSElevatorPanel : Interactive_OneState, iInteractive
    {
        public Transform _cameraTarget;
        public float _pickupTime;
        public StudioEventEmitter _lookAtAudio;

        [Space]
        public string _useMessage;
        [Space]
        public Animator _animator;
        public string _animation;
        public StudioEventEmitter _useAudio;
        public UnityEvent _useEvent;
        [Space]
        public bool _exitOnAnimation;

        private InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();
        private Vector3 m_cameraStartingPosition;
        private Quaternion m_cameraStartingRotation;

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

            // The start pose is read from the camera while DoLookAt writes the camera proxy; Exit
            // later writes this pose back to the camera.
            m_cameraStartingPosition = PlayerProxy.camera.transform.position;
            m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;

            if (_lookAtAudio != null)
                _lookAtAudio.Play();

            StartCoroutine(OnLookAt());
        }

        private IEnumerator OnLookAt ()
        {
            // _pickupTime has no default, so at 0 the step is infinite and the move snaps after
            // one frame; at 0.5 s and 60 fps it takes about 30 frames.
            for (float t = 0; t < 1f; t += Time.deltaTime / _pickupTime) {
                DoLookAt(t);
                yield return null;
            }

            DoLookAt(1f);
            m_panelProxy.Show();
        }

        private void DoLookAt (float t)
        {
            PlayerProxy.cameraProxy.transform.position = Vector3.Lerp(m_cameraStartingPosition, _cameraTarget.position, t);
            PlayerProxy.cameraProxy.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, _cameraTarget.rotation, t);
        }

        private void PushButton ()
        {
            _animator.Play(_animation);

            if (_useAudio != null)
                _useAudio.Play();

            StartCoroutine(WaitForAnimation());
        }

        private IEnumerator WaitForAnimation ()
        {
            // A frame passes after Play before the state is read, then the loop waits for
            // normalizedTime on layer 0 to reach 1.
            yield return null;
            while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                yield return null;

            // Use hides the panel when picked, so without _exitOnAnimation the panel has to be
            // shown again here.
            if (_exitOnAnimation == false)
                m_panelProxy.Show();

            else
                Complete();
        }

        private void Complete ()
        {
            if (_useEvent != null)
                _useEvent.Invoke();

            Exit();
        }

        private void Exit ()
        {
            PlayerProxy.cameraProxy.Whiteout();

            PlayerProxy.camera.transform.rotation = m_cameraStartingRotation;
            PlayerProxy.camera.transform.position = m_cameraStartingPosition;
            PlayerProxy.motor.freeze = false;
            m_interactive.EndInteract();
        }

        #region iInteractive

        public MonoBehaviour monoBehaviour {get{ return this;}}
        public InteractiveItem interactiveItem { get{ return _interactiveItem;}}

        private void PrimePanel ()
        {
            m_panelProxy.Prime( this,
                new UI.InteractionOption("Use",PushButton)
            );
        }

        public void OnPanelIdle ()
        {
        }

        public void OnPanelClose ()
        {
            Exit();
        }

        #endregion

    }
}
