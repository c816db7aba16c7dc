/*
 * Lifts this object to _pickupTarget for inspection while moving the camera, then shows an
 * Examine-only panel and spins the object while the panel idles. Cancelling replays the first part
 * of the lift in reverse, whites out, and snaps the object and camera back to their starting poses
 * before unfreezing the player, applying controls, activating behaviours and ending the
 * interaction. _returnEvent fires as the return starts and _completeEvent after everything is
 * restored.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using AM.UI;
using FMODUnity;

namespace AM.Interactives {

    [DisallowMultipleComponent]
	public class Interactive_RSExamine : Interactive_OneState, iInteractive
    {
        public Transform _cameraTarget;
        public float _pickupTime;
        public Transform _pickupTarget;
        public AnimationCurve _pickupAnim;
        public StudioEventEmitter _pickupAudio;

        [Space]
        public StudioEventEmitter _returnAudio;
        public UnityEvent _returnEvent;
        public UnityEvent _completeEvent;

        private InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();
        private Vector3 m_startingPosition;
        private Quaternion m_startingRotation;
        private Vector3 m_targetPosition;
        private Quaternion m_targetRotation;
        private Vector3 m_cameraStartingPosition;
        private Quaternion m_cameraStartingRotation;

        [Space]
        public InteractiveItem _interactiveItem;

        [Space]
        public Vector3 _observeRotation = new Vector3(0f, 60f, 0f);

        [Space]
        public string _collectMessage = "Collected Item";
        

        public override void Interact ()
        {
            PrimePanel();
            Pickup();
        }

        private void Pickup ()
        {
            PlayerProxy.motor.freeze = true;            

            m_startingPosition = transform.position;
            m_startingRotation = transform.rotation;

            m_targetPosition = _pickupTarget.position;
            m_targetRotation = _pickupTarget.rotation;

            m_cameraStartingPosition = PlayerProxy.camera.transform.position;
            m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;

            if (_pickupAudio != null)
                _pickupAudio.Play();

            StartCoroutine(OnPickup());
        }

        private IEnumerator OnPickup ()
        {
            for (float t = 0; t < 1f; t += Time.deltaTime / _pickupTime) {
                DoPickup(t);
                yield return null;
            }

            DoPickup(1f);
            m_panelProxy.Show();
        }

        private void DoPickup (float t)
        {
            // The object's position and rotation both follow _pickupAnim between endpoints fixed
            // in Pickup, so the curve's shape sets the easing.
            transform.position = Vector3.Lerp(m_startingPosition, m_targetPosition, _pickupAnim.Evaluate(t));
            transform.rotation = Quaternion.Lerp(m_startingRotation, m_targetRotation, _pickupAnim.Evaluate(t));

            // Without a camera target the camera turns toward the target point, finishing the turn
            // at t = 0.75, and only starts moving at t = 0.65; SmoothStep toward 0.5 stops it
            // halfway to that point. At t = 0.7, t0 is about 0.93 and t1 about 0.14.
            if (_cameraTarget == null)
            {
                Vector3 dirToTarget = Vector3.Normalize(m_targetPosition - PlayerProxy.camera.transform.position);
                Quaternion lookRotation = Quaternion.LookRotation(dirToTarget);
                float t0 = Mathf.Clamp01(Mathf.InverseLerp(0, 0.75f, t));

                PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, lookRotation, _pickupAnim.Evaluate(t0));

                float t1 = Mathf.Clamp01(Mathf.InverseLerp(0.65f, 1f, t));

                PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, m_targetPosition, Mathf.SmoothStep(0f, 0.5f, t1));
            }

            else
            {
                // With a camera target the curve gets doubled time, so its input reaches 1 at the
                // pickup's midpoint and goes past 1 after that.
                PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, _cameraTarget.position, _pickupAnim.Evaluate(t * 2f));
                PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, _cameraTarget.rotation, _pickupAnim.Evaluate(t * 2f));
            }
        }

        private void Return ()
        {
            if (_returnAudio != null)
                _returnAudio.Play();

            if (_returnEvent != null) _returnEvent.Invoke();

            StartCoroutine(OnReturn());
        }

        private IEnumerator OnReturn ()
        {
            // t stops at 0.4, so the reverse only replays from 1 down to about 0.6 over 0.4 ×
            // _pickupTime, and Complete snaps the rest under the whiteout. Its first frame also
            // drops the idle spin, since DoPickup sets rotation from the stored poses.
            for (float t = 0; t < 0.4f; t+= Time.deltaTime/_pickupTime)
            {
                DoPickup(1f - t);
                yield return null;
            }

            PlayerProxy.cameraProxy.Whiteout();

            Complete();
        }

        private void Complete ()
        {
            PlayerProxy.camera.transform.rotation = m_cameraStartingRotation;
            PlayerProxy.camera.transform.position = m_cameraStartingPosition;
            PlayerProxy.motor.freeze = false;
            ApplyControls();
            Activate();
            m_interactive.EndInteract();

            transform.position = m_startingPosition;
            transform.rotation = m_startingRotation;

            if (_completeEvent != null) _completeEvent.Invoke();
        }

        #region iInteractive
        public MonoBehaviour monoBehaviour {get{return this;}}
        public InteractiveItem interactiveItem { get{ return _interactiveItem;}}

        private void PrimePanel ()
        {
            m_panelProxy.Prime(this);
        }


        public void OnPanelIdle ()
        {
            // Rotates by _observeRotation degrees per second in world space; the default 60° about
            // Y turns the object once every 6 seconds. It also runs while the Examine message is
            // open, because that loop calls OnPanelIdle too.
            transform.Rotate(_observeRotation * Time.deltaTime, Space.World);
        }

        public void OnPanelClose ()
        {
            Return();
        }
        #endregion
    }
}
