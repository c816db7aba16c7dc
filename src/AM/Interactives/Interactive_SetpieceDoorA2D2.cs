/*
 * Runs a close-up door setpiece that branches on _expired. Interact freezes the player and eases
 * the camera to _cameraTarget. If the setpiece has not been used, _item moves from its own pose to
 * _pickupTarget along _pickupAnim and then spins until interact is pressed. Use then plays audio,
 * fires _useEvent and sets _expired. With _avoidExit it hides the item and ends the interaction at
 * once; otherwise it swaps the deactivate and activate objects and enters ObserveEmpty. An already
 * expired setpiece plays _expiredAudio and goes to ObserveEmpty directly. ObserveEmpty waits for
 * the panel animation, shows _expiredMessage unless hidden and waits for interact. Complete then
 * restores the camera, unfreezes the player and calls Activate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace AM.Interactives {

	[DisallowMultipleComponent]
	public class Interactive_SetpieceDoorA2D2 : Interactive_OneState {

		[Header("Setpiece")]
		public Transform _cameraTarget;
		public float _lookAtTime = 0.25f;
		/// <summary>
		/// Set true in Use, so every later Interact takes the expired branch in OnLookAt.
		/// </summary>
		public bool _expired;
		public string _useMessage;
		public string _expiredMessage;
		public Transform _item;
		[Header("Pickup")]
		public float _pickupTime;
		public Transform _pickupTarget;
		public AnimationCurve _pickupAnim;
		public FMODUnity.StudioEventEmitter _pickupAudio;
		[Header("Observation")]
		public Vector3 _observeRotation;
		[Header("Use")]
		public FMODUnity.StudioEventEmitter _useAudio;
		public FMODUnity.StudioEventEmitter _useAudioSteam;
		public UnityEvent _useEvent;
		/// <summary>
		/// When set, Use ends the interaction without calling Complete, so the camera is not
		/// restored here, the motor stays frozen and Activate is not called.
		/// </summary>
		public bool _avoidExit;
		public MeshRenderer _useDeactivate;
		public GameObject _useActivate;
		public Animator _panelAnimator;
		public GameObject _useDeactivateComponents;
		[Header("Used")]
		public FMODUnity.StudioEventEmitter _expiredAudio;
		[Space]
		public bool _hideMessage;

		// Private Variables =====================================

		Vector3 m_startingPosition;
		/// <summary>
		/// Pose of _item at pickup start and of _pickupTarget, captured in Pickup and used as the
		/// two ends of DoPickup.
		/// </summary>
		Quaternion m_startingRotation;
		Vector3 m_targetPosition;
		Quaternion m_targetRotation;

		/// <summary>
		/// Camera pose saved in LookAtDoor and written back in Complete.
		/// </summary>
		Vector3 m_cameraStartingPosition;
		Quaternion m_cameraStartingRotation;

		// Activation ============================================

		public override void Interact () {
			LookAtDoor();
		}

		void LookAtDoor () {
			PlayerProxy.motor.freeze = true;

			m_cameraStartingPosition = PlayerProxy.camera.transform.position;
			m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;

			StartCoroutine(OnLookAt());
		}

		IEnumerator OnLookAt () {
			for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / _lookAtTime) {
				DoLookAt(t);
				yield return null;
			}
			DoLookAt(1.0f);
			// The branch is chosen only after the look-at finishes, so both paths start with the
			// camera already at _cameraTarget.
			if (_expired) {
				UseExpired();
			}
			else {
				Pickup();
			}
		}

		void DoLookAt (float t) {
			t = Mathf.SmoothStep(0.0f, 1.0f, t);
			PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, _cameraTarget.position, t);
			PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, _cameraTarget.rotation, t);
		}

		// Pickup ================================================

		void Pickup () {
			// Taken from the item's current pose, so a moved item starts its pickup from wherever
			// it is.
			m_startingPosition = _item.position;
			m_startingRotation = _item.rotation;

			m_targetPosition = _pickupTarget.position;
			m_targetRotation = _pickupTarget.rotation;

			_item.gameObject.SetActive(true);
			AM.UI.MessagePanel.ShowMessage(_useMessage, true);

			if (_pickupAudio != null) {
				_pickupAudio.Play();
			}
			StartCoroutine(OnPickup());
		}

		IEnumerator OnPickup () {
			for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / _pickupTime) {
				DoPickup(t);
				yield return null;
			}
			DoPickup(1.0f);
			Observe();
		}

		void DoPickup (float t) {
			// The curve value is the blend fraction, and Lerp and Slerp clamp it to 0..1, so curve
			// overshoot holds at either end instead of passing the target.
			_item.transform.position = Vector3.Lerp(m_startingPosition, m_targetPosition, _pickupAnim.Evaluate(t));
			_item.transform.rotation = Quaternion.Slerp(m_startingRotation, m_targetRotation, _pickupAnim.Evaluate(t));
		}

		// Observation ===========================================
	
		void Observe () {
			StartCoroutine(OnObserve());
		}

		IEnumerator OnObserve () {
			while (true) {
				// _observeRotation is in degrees per second about the item's local axes; scaling
				// by deltaTime keeps the spin rate independent of frame rate.
				_item.transform.Rotate(_observeRotation * Time.deltaTime, Space.Self);
				// Checked after the rotate and before the yield, so the frame of the press still
				// rotates once.
				if (AM.GameManagement.InputManagement.GlobalInput.interactDown) {
					break;
				}
				yield return null;
			}
			AM.UI.MessagePanel.Exit();
			Use();
		}

		// Use ===================================================

		void Use () {
			if (_useAudio != null) {
				_useAudio.Play();
			}
			if (_useAudioSteam != null) {
				_useAudioSteam.Play();
			}

			if (_useEvent != null) {
				_useEvent.Invoke();
			}
			// Set before the branch, so both the _avoidExit path and the normal path leave the
			// setpiece marked used.
			_expired = true;
			if (_avoidExit) {
				_item.gameObject.SetActive(false);
				m_interactive.EndInteract();
			}
			else {
				if (!_hideMessage) {
					AM.UI.MessagePanel.ShowMessage(_expiredMessage);
				}
				PlayerProxy.cameraProxy.Whiteout();
				_item.gameObject.SetActive(false);
				// These use Unity's implicit existence check, so any of the three left unassigned
				// is skipped.
				if (_useDeactivate) {
					_useDeactivate.enabled = false;
				}
				if (_useDeactivateComponents) {
					_useDeactivateComponents.SetActive(false);
				}
				if (_useActivate) {
					_useActivate.SetActive(true);
				}
				StartCoroutine(ObserveEmpty());
			}
		}

		// Expired ===============================================

		void UseExpired () {
			if (_expiredAudio != null) {
				_expiredAudio.Play();
			}
			StartCoroutine(ObserveEmpty());
		}

		IEnumerator ObserveEmpty () {
			// One frame passes before the animator is read. The loop then waits until layer 0's
			// current state reports normalizedTime of at least 1, meaning it has played through
			// once.
			yield return null;
			if (_panelAnimator != null) {
				while(_panelAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) {
					yield return null;
				}
			}
			if (!_hideMessage) {
				AM.UI.MessagePanel.ShowMessage(_expiredMessage);
			}
			while (true) {
				if (AM.GameManagement.InputManagement.GlobalInput.interactDown) {
					break;
				}
				yield return null;
			}
			// ForceExit runs before the extra frame and Complete, so the message is cleared before
			// the camera is restored.
			AM.UI.MessagePanel.ForceExit();
			yield return null;
			Complete();
		}

		// Completion ============================================

		void Complete () {
			// The camera snaps back under the whiteout instead of easing out.
			PlayerProxy.cameraProxy.Whiteout();
			PlayerProxy.camera.transform.position = m_cameraStartingPosition;
			PlayerProxy.camera.transform.rotation = m_cameraStartingRotation;
			PlayerProxy.motor.freeze = false;
			ApplyControls();
			Activate();

			m_interactive.EndInteract();
		}
	}
}
