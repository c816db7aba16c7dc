/*
 * Handles a one-off pickup. The object itself lifts along _pickupAnim to _pickupTarget while the
 * camera eases to _cameraTarget. A panel with a "Collect" option is then shown, and the object
 * spins on each idle panel frame. Choosing Collect enables the _sulfur day item, cuts the camera
 * to _sulfurCameraTarget, shows _sulfurMessage and waits for interact. Exit then restores camera
 * and player, puts the object back and hides it, and _completeEvent fires. OnPanelClose has no
 * action.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using AM.UI;
using AM.GameManagement.InputManagement;
using AM.Audio;
using AM.DaySystem;

namespace AM.Interactives
{
	[DisallowMultipleComponent]
	public class Interactive_SetpieceBullet : Interactive_OneState, iInteractive
	{
		public Transform _cameraTarget;

		public float _pickupTime;
		public Transform _pickupTarget;
		public AnimationCurve _pickupAnim;
		public FMODUnity.StudioEventEmitter _pickupAudio;

		[Space]
		public Transform _sulfurCameraTarget;
		public DayItem _sulfur;

		public UnityEvent _completeEvent;

		[Space]
		private Vector3 m_startingPosition;
		private Quaternion m_startingRotation;
		private Vector3 m_cameraStartingPosition;
		private Quaternion m_cameraStartingRotation;
		private Vector3 m_targetPosition;
		private Quaternion m_targetRotation;

		[Space]
		public InteractiveItem _interactiveItem;
		[Space]
		public Vector3 _observeRotation = new Vector3(0, 60, 0);
		public string _sulfurMessage = "Collect ...sulfur?";

		InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();

		#region Interface Functions
		public override void Interact()
		{
			PrimePanel();

			Pickup();
		}
		#endregion

		#region Main Functions
		private void Pickup()
		{
			Stings.Play(Sting.A3D4BulletGet);

			PlayerProxy.motor.freeze = true;

			// This pose is what Exit puts back before hiding the object, so it sits in its
			// original place if it is enabled again.
			m_startingPosition = transform.position;
			m_startingRotation = transform.rotation;
			m_cameraStartingPosition = PlayerProxy.camera.transform.position;
			m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;

			if(_pickupAudio != null)
			{
				_pickupAudio.Play();
			}

			StartCoroutine(OnPickup());
		}

		private System.Collections.IEnumerator OnPickup()
		{
			// Targets are read once when the coroutine starts, so movement of _pickupTarget during
			// the lift is not followed.
			m_targetPosition = _pickupTarget.position;
			m_targetRotation = _pickupTarget.rotation;

			for(float t = 0f; t < 1f; t += Time.deltaTime / _pickupTime)
			{
				DoPickup(t);

				yield return null;
			}

			DoPickup(1f);

			m_panelProxy.Show();
		}

		private void DoPickup(float t)
		{
			transform.position = Vector3.Lerp(m_startingPosition, m_targetPosition, _pickupAnim.Evaluate(t));
			transform.rotation = Quaternion.Lerp(m_startingRotation, m_targetRotation, _pickupAnim.Evaluate(t));

			// The camera samples the curve at t * 2, so it reaches the curve's value at 1 halfway
			// through. For example, with a _pickupTime of 2 that happens after 1 s, while the
			// object is still moving.
			PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, _cameraTarget.position, _pickupAnim.Evaluate(t * 2));
			PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, _cameraTarget.rotation, _pickupAnim.Evaluate(t * 2));
		}

		private void ShowSulfur()
		{
			_sulfur.SetActive(true);

			Stings.Play(Sting.A3D4Sulfur);

			PlayerProxy.cameraProxy.Whiteout();

			PlayerProxy.camera.transform.position = _sulfurCameraTarget.position;
			PlayerProxy.camera.transform.rotation = _sulfurCameraTarget.rotation;

			StartCoroutine(OnSulfur());
		}

		private System.Collections.IEnumerator OnSulfur()
		{
			yield return null;

			MessagePanel.ShowMessage(_sulfurMessage, true);

			// Input is first polled two frames after Collect was chosen, one frame after the
			// message is shown.
			yield return null;

			while(true)
			{
				if(GlobalInput.interactDown)
				{
					break;
				}

				yield return null;
			}

			yield return null;

			MessagePanel.ForceExit();

			// The following invoke still runs after Exit deactivates this object, because the
			// coroutine stops only at its next yield.
			Exit();

			_completeEvent.Invoke();
		}

		private void Exit()
		{
			PlayerProxy.cameraProxy.Whiteout();

			PlayerProxy.camera.transform.rotation = m_cameraStartingRotation;
			PlayerProxy.camera.transform.position = m_cameraStartingPosition;
			PlayerProxy.motor.freeze = false;

			ApplyControls();

			m_interactive.EndInteract();

			transform.position = m_startingPosition;
			transform.rotation = m_startingRotation;

			// Hiding the object after restoring its pose makes the pickup one-off unless something
			// re-enables it.
			gameObject.SetActive(false);
		}

		public MonoBehaviour monoBehaviour
		{
			get
			{
				return this;
			}
		}

		public InteractiveItem interactiveItem
		{
			get
			{
				return _interactiveItem;
			}
		}
		#endregion

		#region Panel
		private void PrimePanel()
		{
			m_panelProxy.Prime(this, true, new InteractionOption("Collect", ShowSulfur));
		}

		public void OnPanelIdle()
		{
			// Spins at _observeRotation degrees per second, (0, 60, 0) by default, so one turn
			// every 6 s while the panel is idle.
			transform.Rotate(_observeRotation * Time.deltaTime);
		}

		public void OnPanelClose()
		{
		}
		#endregion
	}
}
