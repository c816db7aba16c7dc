/*
 * Plays a close-up interaction. On activation it freezes the player, fires an animator trigger and
 * a sound, whites out the camera, moves the camera toward this object, waits _messageDelay
 * seconds, and then shows _message in the message panel. When the panel calls back, the camera
 * returns to the pose saved at activation, the player is unfrozen, and _interactEvent may run. The
 * saved pose lives in two fields shared by OnActivation, ZoomIn and AfterMessageEvent, so it must
 * be stored before ZoomIn starts.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;

namespace AM.Interactives
{
    [AddComponentMenu("Am/Interactives/Behaviour Roman Sands Animated Base")]
    public class Behaviour_RS_AnimatedBase : BehaviourBase
    {
        public Animator _animator;
        public string _animatorTrigger = "Interact";

        [Space]
        public StudioEventEmitter _emitter;

        [Space]
        public Transform _cameraTarget;
        public float _lookatTime = .25f;
        public AnimationCurve _lookatAnimation;
        public Vector3 _lookatOffset = new Vector3(0f, .15f, 0f);

        [Space]
        public float _messageDelay;
        public string _message;

        [Space]
        public bool _callEvent;
        public UnityEvent _interactEvent;

        Vector3 m_cameraStartingPosition;
        Quaternion m_cameraStartingRotation;

        protected override void OnActivation()
        {
            PlayerProxy.motor.freeze = true;

            if (_animator != null)
                _animator.SetTrigger(_animatorTrigger);

            if (_emitter != null)
                _emitter.Play();

            m_cameraStartingPosition = PlayerProxy.camera.transform.position;
            m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;

            PlayerProxy.cameraProxy.Whiteout();

            StartCoroutine(ZoomIn());
        }

        IEnumerator ZoomIn()
        {
            // The direction and the target are fixed when the coroutine starts. The target is 30%
            // of the way from the camera's start to the offset point on the object.
            Vector3 direction = Vector3.Normalize((transform.position + _lookatOffset) - PlayerProxy.camera.transform.position);
            Quaternion newRotation = Quaternion.LookRotation(direction);
            Vector3 targetPosition = Vector3.Lerp(m_cameraStartingPosition, transform.position + _lookatOffset, .3f);

            // Without _cameraTarget, rotation runs over the first 75% of the time along
            // _lookatAnimation, and position runs over the last 35%. SmoothStep(0, .5, t2) tops
            // out at 0.5, so the camera stops halfway to targetPosition, which is 15% of the
            // distance to the object. With _cameraTarget set, both position and rotation move
            // linearly to that transform.
            for (float t = 0f; t < 1f; t += Time.deltaTime / _lookatTime)
            {
                if (_cameraTarget == null)
                {
                    // Rotation
                    float t1 = Mathf.Clamp01(Mathf.InverseLerp(0f, .75f, t));
                    PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, newRotation, _lookatAnimation.Evaluate(t1));

                    // Position
                    float t2 = Mathf.Clamp01(Mathf.InverseLerp(.65f, 1, t));
                    PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, targetPosition, Mathf.SmoothStep(0f, .5f, t2));
                }
                else
                {
                    PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, _cameraTarget.position, t);
                    PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, _cameraTarget.rotation, t);
                }

                yield return null;
            }

            // The loop can end short of t = 1, so the camera holds its last interpolated pose
            // rather than exactly the target.
            StartCoroutine(WaitForMessage());
        }

        IEnumerator WaitForMessage()
        {
            for (float t = 0f; t < _messageDelay; t += Time.deltaTime)
            {
                yield return null;
            }

            // One extra frame passes after the delay before the message appears, even when
            // _messageDelay is 0.
            yield return null;

            // The callback restores the camera and unfreezes the player; it calls _interactEvent
            // only when _callEvent is on.
            AM.UI.MessagePanel.ShowMessage(_message, AfterMessageEvent);
        }

        private void AfterMessageEvent()
        {
            // Whiteout runs again here as the camera snaps back to its saved pose.
            PlayerProxy.cameraProxy.Whiteout();

            PlayerProxy.camera.transform.rotation = m_cameraStartingRotation;
            PlayerProxy.camera.transform.position = m_cameraStartingPosition;
            PlayerProxy.motor.freeze = false;

            if (_callEvent && _interactEvent != null)
                _interactEvent.Invoke();
        }
    }
}
