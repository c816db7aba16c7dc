/*
 * Uses the same look-at and panel flow as InteractiveUmbillicalDoor, but with no animator wait.
 * Choosing "Open" fires _enterEvent and plays _enterAudio at once, then restores the camera and
 * player through Exit in the same call. Closing the panel also leads to Exit.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using AM.UI;
using AM.Audio;
using AM.DaySystem;

namespace AM.Interactives
{
	public class InteractiveUmbillicalDoorScripted : Interactive_OneState, iInteractive
	{
		public Transform _cameraTarget;

		[Header("Door")]
		public Animator _animator;
		public FMODUnity.StudioEventEmitter _enterAudio;

		public UnityEvent _enterEvent;

		private Vector3 m_cameraStartingPosition;
		private Quaternion m_cameraStartingRotation;

		[Space]
		public InteractiveItem _interactiveItem;
		public float _lookatTime = 0.25f;

		InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();

		#region Interface Functions
		public override void Interact()
		{
			PrimePanel();
			LookAt();
		}
		#endregion

		#region Main Functions
		private void LookAt()
		{
			PlayerProxy.motor.freeze = true;

			PlayerProxy.cameraProxy.Whiteout();

			// This pose is saved before the glide starts and is what Exit puts back.
			m_cameraStartingPosition = PlayerProxy.camera.transform.position;
			m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;

			StartCoroutine(OnLookAt());
		}

		private System.Collections.IEnumerator OnLookAt()
		{
			// With a _lookatTime of 0.25 s at 60 fps this takes about 15 frames. The final
			// DoLookAt(1f) lands exactly on _cameraTarget before the panel is shown.
			for(float t = 0f; t < 1f; t += Time.deltaTime / _lookatTime)
			{
				DoLookAt(t);

				yield return null;
			}

			DoLookAt(1f);

			m_panelProxy.Show();
		}

		private void DoLookAt(float t)
		{
			t = Mathf.SmoothStep(0f, 1f, t);
			PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, _cameraTarget.position, t);
			PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, _cameraTarget.rotation, t);
		}

		/// <summary>
		/// The event fires before Exit, so listeners run while the camera is still at _cameraTarget
		/// and the player is frozen.
		/// </summary>
		private void EnterMSpace()
		{
			if(_enterEvent != null)
			{
				_enterEvent.Invoke();
			}

			if(_enterAudio != null)
			{
				_enterAudio.Play();
			}

			Exit();
		}

		/// <summary>
		/// Both the panel option and closing the panel end here. It restores the saved camera pose
		/// and unfreezes the player before handing back through ApplyControls, Activate and
		/// EndInteract.
		/// </summary>
		private void Exit()
		{
			PlayerProxy.cameraProxy.Whiteout();

			PlayerProxy.camera.transform.position = m_cameraStartingPosition;
			PlayerProxy.camera.transform.rotation = m_cameraStartingRotation;

			PlayerProxy.motor.freeze = false;

			ApplyControls();
			Activate();

			m_interactive.EndInteract();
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

		private void PrimePanel()
		{
			m_panelProxy.Prime(this, new InteractionOption("Open", EnterMSpace));
		}

		public void OnPanelIdle()
		{
		}

		public void OnPanelClose()
		{
			Exit();
		}
	}
}
