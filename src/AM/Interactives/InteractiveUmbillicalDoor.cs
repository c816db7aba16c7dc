/*
 * Handles a door interaction in several steps. It freezes the player, glides the camera to
 * _cameraTarget, then offers an "Open" panel option. Choosing it sets the "Enter" trigger, plays
 * the enter audio and waits for the current animator state to finish. It then restores camera and
 * player through Exit, fires _enterEvent and sets "Idle". Closing the panel instead goes straight
 * to Exit. The camera pose saved in LookAt is what Exit restores, so LookAt must run before either
 * exit path.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using AM.UI;
using AM.Audio;
using AM.DaySystem;

namespace AM.Interactives
{
	public class InteractiveUmbillicalDoor : Interactive_OneState, iInteractive
	{
		public Transform _cameraTarget;

		[Header("Door")]
		public Animator _animator;
		public FMODUnity.StudioEventEmitter _enterAudio;
		public FMODUnity.StudioEventEmitter _exitAudio;

		public UnityEvent _enterEvent;
		public UnityEvent _exitEvent;

		const string ENTER_TRIGGER = "Enter";
		const string EXIT_TRIGGER = "Exit";
		const string IDLE_TRIGGER = "Idle";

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

			m_cameraStartingPosition = PlayerProxy.camera.transform.position;
			m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;

			StartCoroutine(OnLookAt());
		}

		private System.Collections.IEnumerator OnLookAt()
		{
			// t advances by frame time over _lookatTime; e.g. 0.25 s at 60 fps gives steps of
			// about 0.067, so roughly 15 frames. The loop stops before 1, so DoLookAt(1f) below
			// snaps exactly onto the target before the panel appears.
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
			// SmoothStep eases in and out: t = 0.25 becomes 3·0.0625 − 2·0.015625 = 0.15625, while
			// t = 0.5 stays 0.5.
			t = Mathf.SmoothStep(0f, 1f, t);
			PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, _cameraTarget.position, t);
			PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, _cameraTarget.rotation, t);
		}

		private void EnterMSpace()
		{
			_animator.SetTrigger(ENTER_TRIGGER);

			if(_enterAudio != null)
			{
				_enterAudio.Play();
			}

			StartCoroutine(WaitForEnter());
		}

		private System.Collections.IEnumerator WaitForEnter()
		{
			// Waits one frame so the trigger set this frame is processed before normalizedTime on
			// layer 0 is read.
			yield return null;

			while(_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
			{
				yield return null;
			}

			// Exit runs before _enterEvent, so listeners see the camera back at its saved pose and
			// the player unfrozen.
			Exit();

			if(_enterEvent != null)
			{
				_enterEvent.Invoke();
			}

			_animator.SetTrigger(IDLE_TRIGGER);

		}

		/// <summary>
		/// Public entry that only sets the "Exit" trigger and plays the exit audio; it does not
		/// move the camera or the player.
		/// </summary>
		public void ExitMSpace()
		{
			_animator.SetTrigger(EXIT_TRIGGER);

			if(_exitAudio != null)
			{
				_exitAudio.Play();
			}
		}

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
