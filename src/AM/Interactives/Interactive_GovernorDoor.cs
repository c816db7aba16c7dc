/*
 * Runs a door the player inspects through the interaction panel. Interact freezes the player,
 * eases the camera to _cameraTarget and shows a panel with Examine, Open and Peek, plus an unlock
 * option under one day and quest condition. Open plays the locked animation and returns to the
 * panel; Peek whites out, slides the camera proxy to _windowTarget until interact is pressed, then
 * returns to the panel. Unlocking plays the open animation, then activates behaviours and exits,
 * while cancelling the panel exits without activating.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;

namespace AM.Interactives {

    [DisallowMultipleComponent]
	public class Interactive_GovernorDoor : Interactive_OneState, iInteractive
    {
        [Header("Door")]
        public Animator _doorAnimator;
        public Transform _cameraTarget;

        [Space]
        public StudioEventEmitter _doorOpenAudio;
        public StudioEventEmitter _doorLockedAudio;
        public StudioEventEmitter _doorPeekAudio;
        public StudioEventEmitter _doorPeekExitAudio;
        public float _lookAtTime = 0.25f;

        private InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();
        private Vector3 m_cameraStartingPosition;
        private Quaternion m_cameraStartingRotation;
        private const string LOCKED_TRIGGER = "Locked";
        private const string UNLOCKED_TRIGGER = "Open";

        [Header("Window")]
        public Transform _windowTarget;
        public float _windowTime = 0.125f;
        private const string WINDOW_OPEN = "Window Open";
        private const string WINDOW_CLOSE = "Window Shut";

        [Space]
        public InteractiveItem _interactiveItem;

        
        public override void Interact ()
        {
            PrimePanel();
            LookAtDoor();
        }

        private void LookAtDoor ()
        {
            PlayerProxy.motor.freeze = true;

            m_cameraStartingPosition = PlayerProxy.camera.transform.position;
            m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;

            StartCoroutine(OnLookAt());
        }

        private IEnumerator OnLookAt ()
        {
            for (float t = 0; t < 1f; t += Time.deltaTime / _lookAtTime) {
                DoLookAt(t);
                yield return null;
            }

            DoLookAt(1f);
            ShowPanel();
        }

        private void DoLookAt (float t)
        {
            // SmoothStep eases both ends of the move: t = 0.25 becomes 0.15625 and t = 0.5 stays
            // 0.5.
            t = Mathf.SmoothStep(0f, 1f, t);
            PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, _cameraTarget.position, t);
            PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, _cameraTarget.rotation, t);
        }

        private void ShowPanel ()
        {
            m_panelProxy.Show();
        }

        private void OpenDoorLocked ()
        {
            _doorAnimator.SetTrigger(LOCKED_TRIGGER);
            if (_doorLockedAudio != null)
                _doorLockedAudio.Play();
            // Every option hides the panel when picked, so the locked attempt brings it back with
            // ShowPanel once the animation ends.
            StartCoroutine(WaitForAnimation(ShowPanel));
        }

        private void OpenDoor ()
        {
            _doorAnimator.SetTrigger(UNLOCKED_TRIGGER);
            if (_doorOpenAudio != null)
                _doorOpenAudio.Play();
            // Complete runs only after the open animation ends, and it is the only path in this
            // class that calls Activate.
            StartCoroutine(WaitForAnimation(Complete));
        }

        private IEnumerator WaitForAnimation (System.Action callback)
        {
            // One frame is yielded before the first read so the state is checked after the
            // Animator has updated with the caller's trigger; the loop then waits until
            // normalizedTime on layer 0 reaches 1, one full play of the current state.
            yield return null;
            while (_doorAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                yield return null;

            callback();
        }

        private void LookAtWindow ()
        {
            PlayerProxy.cameraProxy.Whiteout();
            StartCoroutine(DoLookAtWindow());
        }

        private IEnumerator DoLookAtWindow ()
        {
            _doorAnimator.SetTrigger(WINDOW_OPEN);
            if (_doorPeekAudio != null)
                _doorPeekAudio.Play();

            // The slide uses _windowTime with the same smoothing as the look-at; DoWindow writes
            // the camera proxy's transform, not the camera's, and starts from _cameraTarget rather
            // than the stored starting pose.
            for (float t = 0; t < 1f; t += Time.deltaTime / _windowTime) {
                DoWindow(t);
                yield return null;
            }

            DoWindow(1f);

            // Waits with no timeout for an interact press, which is already checked on the frame
            // the slide finishes.
            while (true)
            {
                if (AM.GameManagement.InputManagement.GlobalInput.interactDown)
                    break;

                yield return null;
            }

            PlayerProxy.cameraProxy.Whiteout();
            // The proxy snaps straight back to _cameraTarget under the whiteout, and the panel
            // reappears one frame after the window-shut trigger.
            DoWindow(0f);
            _doorAnimator.SetTrigger(WINDOW_CLOSE);
            if (_doorPeekExitAudio != null)
                _doorPeekExitAudio.Play();

            yield return null;

            ShowPanel();
        }

        private void DoWindow (float t)
        {
            t = Mathf.SmoothStep(0f, 1f, t);
            PlayerProxy.cameraProxy.transform.position = Vector3.Lerp(_cameraTarget.position, _windowTarget.position, t);
            PlayerProxy.cameraProxy.transform.rotation = Quaternion.Slerp(_cameraTarget.rotation, _windowTarget.rotation, t);
        }

        private void Complete ()
        {
            Activate();
            Exit();
        }

        private void Exit ()
        {
            // Restores the pose stored in LookAtDoor and applies controls but does not activate
            // behaviours, so closing the panel leaves them untouched.
            PlayerProxy.cameraProxy.Whiteout();

            PlayerProxy.camera.transform.position = m_cameraStartingPosition;
            PlayerProxy.camera.transform.rotation = m_cameraStartingRotation;
            PlayerProxy.motor.freeze = false;
            ApplyControls();
            m_interactive.EndInteract();
        }

        #region iInteractive
        public MonoBehaviour monoBehaviour {get{ return this;}}
        public InteractiveItem interactiveItem {get{return _interactiveItem;}}

        private void PrimePanel ()
        {
            // The unlock option appears only when the current day is "4.1" and the named quest is
            // in the Success state; otherwise Examine, Open and Peek are offered.
            if (DaySystem.DayManager.currentDay == "4.1" && PixelCrushers.DialogueSystem.QuestLog.GetQuestState("A4/D1/TalkOutsideGovernor") == PixelCrushers.DialogueSystem.QuestState.Success)
            {
                m_panelProxy.Prime(this,
                    new UI.InteractionOption("Open",OpenDoorLocked),
                    new UI.InteractionOption("Peek",LookAtWindow),
                    new UI.InteractionOption("Unlock with key", OpenDoor)
                );
            }

            else 
            {
                m_panelProxy.Prime(this,
                    new UI.InteractionOption("Open",OpenDoorLocked),
                    new UI.InteractionOption("Peek",LookAtWindow)
                );
            }
        }

        public void OnPanelIdle () { }

        public void OnPanelClose ()
        {
            Exit();
        }

        #endregion
    }
}
