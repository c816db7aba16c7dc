/*
 * Runs the pool filter setpiece as a chain of steps, each started by the last. Interact primes an
 * "Open Filter" panel, freezes the player and eases the camera to _cameraTarget, then shows the
 * panel. OpenFilter fires the animator's "Open" trigger and waits for the animation to finish.
 * WaitForSalt shows _saltMessage and waits for interact. The camera then jumps to _cameraTarget2
 * while "Salt" plays, and returns for Pickup, which moves _salt to _pickupTarget and waits for
 * interact again. Collect fires _collectEvent and pulls the salt toward the camera. Complete then
 * hides it, calls Activate and Exit. Exit restores the camera pose saved in LookAtFilter, and
 * closing the panel at any point also runs Exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace AM.Interactives {

	public class Interactive_SetpiecePoolFilterA3D2 : Interactive_OneState, iInteractive {

		[Header("Pool Filter")]
		public Animator _filterAnimator;
		public Transform _cameraTarget;
		public float _lookAtTime = 0.25f;
		public Transform _cameraTarget2;
		public Transform _salt;
		public string _saltMessage;
		public FMODUnity.StudioEventEmitter _filterOpenAudio;
		public FMODUnity.StudioEventEmitter _filterDrainAudio;
		[Header("Pickup")]
		public float _pickupTime;
		public Transform _pickupTarget;
		public AnimationCurve _pickupAnim;
		public FMODUnity.StudioEventEmitter _pickupAudio;
		[Header("Observation")]
		public Vector3 _observeRotation;
		[Header("Collect")]
		public Vector3 _collectOffset = new Vector3(0.0f, -0.25f, 0.0f);
		public string _collectMessage = "Collect Salt";
		public float _collectTime;
		public FMODUnity.StudioEventEmitter _collectAudio;
		[Header("Events")]
		public UnityEvent _collectEvent;

		// Privates

		Vector3 m_startingPosition;
		Quaternion m_startingRotation;
		Vector3 m_targetPosition;
		Quaternion m_targetRotation;

		/// <summary>
		/// Saved in LookAtFilter; Exit always returns the camera here, after the jumps to
		/// _cameraTarget2 and back.
		/// </summary>
		Vector3 m_cameraStartingPosition;
		Quaternion m_cameraStartingRotation;

		// iInteractive
		[Space]
		public InteractiveItem _interactiveItem;
		InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();

		public override void Interact () {
			PrimePanel();
			LookAtFilter();
		}

		void LookAtFilter () {
			PlayerProxy.motor.freeze = true;

			m_cameraStartingPosition = PlayerProxy.camera.transform.position;
			m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;

			StartCoroutine(OnLookAt());
		}

		IEnumerator OnLookAt () {
			// t steps by deltaTime/_lookAtTime and the call after the loop lands exactly on the
			// target; a zero _lookAtTime runs the body once at t = 0.
			for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / _lookAtTime) {
				DoLookAt(t);
				yield return null;
			}
			DoLookAt(1.0f);
			m_panelProxy.Show();
		}

		void DoLookAt (float t) {
			t = Mathf.SmoothStep(0.0f, 1.0f, t);
			PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, _cameraTarget.position, t);
			PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, _cameraTarget.rotation, t);
		}

		void OpenFilter () {
			_filterAnimator.SetTrigger("Open");
			if (_filterOpenAudio != null) {
				_filterOpenAudio.Play();
			}
			// WaitForAnimation calls WaitForSalt only once the "Open" animation on layer 0 has
			// played through.
			StartCoroutine(WaitForAnimation(WaitForSalt));
		}

		void WaitForSalt () {
			AM.UI.MessagePanel.ShowMessage(_saltMessage, true);
			StartCoroutine(DoWaitForSalt());
		}

		IEnumerator DoWaitForSalt () {
			Debug.LogError("Wait for salt");
			while (true) {
				if (AM.GameManagement.InputManagement.GlobalInput.interactDown) {
					break;
				}
				yield return null;
			}
			AM.UI.MessagePanel.Exit();
			PlayerProxy.cameraProxy.Whiteout();
			// The camera jumps to the second view with no tween, under the whiteout started just
			// before.
			PlayerProxy.camera.transform.position = _cameraTarget2.position;
			PlayerProxy.camera.transform.rotation = _cameraTarget2.rotation;
			_filterAnimator.SetTrigger("Salt");
			if (_filterDrainAudio != null) {
				_filterDrainAudio.Play();
			}
			// Pickup runs after the "Salt" state has played through, using the same wait as the
			// open step.
			StartCoroutine(WaitForAnimation(Pickup));
		}

		void Pickup () {
			// Puts the camera back on the first view before the salt moves toward _pickupTarget.
			PlayerProxy.camera.transform.position = _cameraTarget.position;
			PlayerProxy.camera.transform.rotation = _cameraTarget.rotation;

			m_startingPosition = _salt.position;
			m_startingRotation = _salt.rotation;

			m_targetPosition = _pickupTarget.position;
			m_targetRotation = _pickupTarget.rotation;

			// The salt is activated here, which is also what lets OnPanelIdle start rotating it.
			_salt.gameObject.SetActive(true);
			AM.UI.MessagePanel.ShowMessage(_collectMessage, true);

			if (_pickupAudio != null) {
				_pickupAudio.Play();
			}
			StartCoroutine(OnPickup());
		}

		IEnumerator OnPickup () {
			PlayerProxy.cameraProxy.Whiteout();
			for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / _pickupTime) {
				DoPickup(t);
				yield return null;
			}
			DoPickup(1.0f);
			// One frame passes before interact is polled, then the loop waits for a press.
			yield return null;
			while (true) {
				if (AM.GameManagement.InputManagement.GlobalInput.interactDown) {
					break;
				}
				yield return null;
			}
			AM.UI.MessagePanel.Exit();
			Collect();
		}

		void DoPickup (float t) {
			// The curve value is the blend fraction, clamped by Lerp and Slerp to 0..1.
			_salt.transform.position = Vector3.Lerp(m_startingPosition, m_targetPosition, _pickupAnim.Evaluate(t));
			_salt.transform.rotation = Quaternion.Slerp(m_startingRotation, m_targetRotation, _pickupAnim.Evaluate(t));
		}

		void Collect () {
			if (_collectAudio != null) {
				_collectAudio.Play();
			}
			if (_collectEvent != null) {
				_collectEvent.Invoke();
			}
			StartCoroutine(OnCollect());
		}

		IEnumerator OnCollect () {
			// The start is taken from wherever the pickup left the salt.
			Vector3 startPos = _salt.position;
			for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / _collectTime) {
				DoCollect(startPos, t);
				yield return null;
			}
			yield return null;
			Complete();
		}

		void DoCollect (Vector3 startPos, float t) {
			// The end point is read from the camera each frame, so it follows the camera if the
			// camera moves during collect.
			_salt.position = Vector3.Lerp(startPos, PlayerProxy.camera.transform.position + _collectOffset, Mathf.SmoothStep(0.0f, 1.0f, t));
		}

		void Complete () {
			_salt.gameObject.SetActive(false);
			Activate();
			Exit();
		}

		void Exit () {
			PlayerProxy.cameraProxy.Whiteout();
			PlayerProxy.camera.transform.position = m_cameraStartingPosition;
			PlayerProxy.camera.transform.rotation = m_cameraStartingRotation;
			PlayerProxy.motor.freeze = false;
			ApplyControls();
			m_interactive.EndInteract();
		}

		IEnumerator WaitForAnimation (Action callBack) {
			// Skips one frame before reading layer 0, then waits until normalizedTime reaches 1
			// before calling the callback.
			yield return null;
			while (_filterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) {
				yield return null;
			}
			callBack();
		}

		// iInteractive

		public MonoBehaviour monoBehaviour {
			get { return this; }
		}

		public InteractiveItem interactiveItem {
			get { return _interactiveItem; }
		}

		void PrimePanel () {
			m_panelProxy.Prime(this, new AM.UI.InteractionOption("Open Filter", () => OpenFilter()));
		}

		public void OnPanelIdle () {
			// Rotates only while the salt is active; otherwise idle frames do nothing.
			if (_salt.gameObject.activeSelf) {
				_salt.transform.Rotate(_observeRotation * Time.deltaTime, Space.Self);
			}
		}

		public void OnPanelClose () {
			Exit();
		}
	}
}
