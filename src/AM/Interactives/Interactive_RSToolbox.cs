/*
 * Runs a toolbox interaction whose path depends on m_itemTaken. On first use the camera glides to
 * _cameraTarget and "Open" plays the box's Open trigger. The hidden _item is then shown, moved
 * along _pickupAnim to _pickupTarget and spun until interact is pressed. After that it drifts
 * toward the camera, the box closes, and CompleteItem hides the item and sets m_itemTaken. Later
 * uses open the box, show _emptyMessage, wait for interact and close again. Callbacks passed into
 * coroutines chain the steps, so each starts only after the previous animation or input, and each
 * path ends in Exit.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using AM.UI;
using AM.GameManagement.InputManagement;
using AM.Audio;
using AM.DaySystem;

namespace AM.Interactives
{
	[DisallowMultipleComponent]
	public class Interactive_RSToolbox : Interactive_OneState, iInteractive
	{
		[Header("Toolbox")]
		public Animator _toolboxAnimator;
		public Transform _cameraTarget;
		public Transform _item;
		public string _emptyMessage;
		public FMODUnity.StudioEventEmitter _toolboxOpenAudio;
		public FMODUnity.StudioEventEmitter _toolboxCloseAudio;

		[Header("Pickup")]
		public float _pickupTime;
		public Transform _pickupTarget;
		public AnimationCurve _pickupAnim;
		public FMODUnity.StudioEventEmitter _pickupAudio;

		[Header("Observation")]
		public Vector3 _observeRotation;

		[Header("Collect")]
		public float _collectTime;
		public FMODUnity.StudioEventEmitter _collectAudio;

		[Header("Events")]
		public UnityEvent _collectEvent;
		public UnityEvent _completeEvent;

		/// <summary>
		/// Item pose before pickup; CompleteItem puts the item back here after collection.
		/// </summary>
		private Vector3 m_startingPosition;
		private Quaternion m_startingRotation;
		private Vector3 m_targetPosition;
		private Quaternion m_targetRotation;
		/// <summary>
		/// Camera pose when the interaction began, restored by Exit.
		/// </summary>
		private Vector3 m_cameraStartingPosition;
		private Quaternion m_cameraStartingRotation;
		/// <summary>
		/// Set only in CompleteItem, so closing the panel before choosing Open leaves the full path
		/// available next time.
		/// </summary>
		private bool m_itemTaken;

		[Space]
		public InteractiveItem _interactiveItem;
		public float _lookAtTime = 0.25f;
		public Vector3 _collectOffset = new Vector3(0f, -0.25f, 0f);
		public string _collectMessage = "Collected Item";
		InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();

		#region Interface Functions
		public override void Interact()
		{
			PrimePanel();
			LookAtToolbox();
		}
		#endregion

		#region Main Functions
		/// <summary>
		/// Unlike the door interactions, no whiteout is played on the way in.
		/// </summary>
		private void LookAtToolbox()
		{
			PlayerProxy.motor.freeze = true;

			m_cameraStartingPosition = PlayerProxy.camera.transform.position;
			m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;

			StartCoroutine(OnLookAt());
		}

		private System.Collections.IEnumerator OnLookAt()
		{
			for(float t = 0f; t < 1f; t += Time.deltaTime / _lookAtTime)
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

		private void OpenFull()
		{
			OpenToolbox(Pickup);
		}

		private void OpenEmpty()
		{
			OpenToolbox(ObserveEmpty);
		}

		/// <summary>
		/// Both open paths share this; the callback decides whether the item is picked up or the
		/// empty message is shown.
		/// </summary>
		private void OpenToolbox(System.Action callback)
		{
			_toolboxAnimator.SetTrigger("Open");

			if(_toolboxOpenAudio != null)
			{
				_toolboxOpenAudio.Play();
			}

			StartCoroutine(WaitForToolboxAnimation(callback));
		}

		private void CloseToolbox(System.Action callback)
		{
			_toolboxAnimator.SetTrigger("Close");

			if(_toolboxCloseAudio != null)
			{
				_toolboxCloseAudio.Play();
			}

			StartCoroutine(WaitForToolboxAnimation(callback));
		}

		private System.Collections.IEnumerator WaitForToolboxAnimation(System.Action callback)
		{
			// One frame passes so the Open or Close trigger is processed before layer 0's
			// normalizedTime is polled.
			yield return null;

			while(_toolboxAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
			{
				yield return null;
			}

			callback();
		}

		private void Pickup()
		{
			// The pose is read from the still hidden item before it is shown.
			m_startingPosition = _item.position;
			m_startingRotation = _item.rotation;
			m_targetPosition = _pickupTarget.position;
			m_targetRotation = _pickupTarget.rotation;

			_item.gameObject.SetActive(true);

			MessagePanel.ShowMessage(_collectMessage, true);

			if(_pickupAudio != null)
			{
				_pickupAudio.Play();
			}

			StartCoroutine(OnPickup());
		}

		private System.Collections.IEnumerator OnPickup()
		{
			// A _pickupTime of 0 makes the step infinite, so after one frame at t = 0 the loop
			// exits and DoPickup(1f) snaps the item to the target.
			for(float t = 0f; t < 1f; t += Time.deltaTime / _pickupTime)
			{
				DoPickup(t);

				yield return null;
			}

			DoPickup(1f);

			Observe();
		}

		private void DoPickup(float t)
		{
			// Vector3.Lerp and Quaternion.Slerp clamp their weight, so curve values outside 0..1
			// hold the item at the start or target.
			_item.transform.position = Vector3.Lerp(m_startingPosition, m_targetPosition, _pickupAnim.Evaluate(t));
			_item.transform.rotation = Quaternion.Slerp(m_startingRotation, m_targetRotation, _pickupAnim.Evaluate(t));
		}

		private void Observe()
		{
			StartCoroutine(OnObserve());
		}

		private System.Collections.IEnumerator OnObserve()
		{
			while(true)
			{
				// _observeRotation is in degrees per second, scaled by frame time; e.g. (0, 60, 0)
				// makes one full turn every 6 s.
				_item.transform.Rotate(_observeRotation * Time.deltaTime);

				// The loop ends on the first frame interactDown is true; that frame's rotation has
				// already been applied.
				if(GlobalInput.interactDown)
				{
					break;
				}

				yield return null;
			}

			MessagePanel.Exit();

			Collect();
		}

		private void ObserveEmpty()
		{
			MessagePanel.ShowMessage(_emptyMessage, true);

			StartCoroutine(OnObserveEmpty());
		}

		private System.Collections.IEnumerator OnObserveEmpty()
		{
			while(true)
			{
				if(GlobalInput.interactDown)
				{
					break;
				}

				yield return null;
			}

			MessagePanel.Exit();

			CloseToolbox(CompleteEmpty);
		}

		private void Collect()
		{
			if(_collectAudio != null)
			{
				_collectAudio.Play();
			}

			if(_collectEvent != null)
			{
				_collectEvent.Invoke();
			}

			// Listeners of _collectEvent run first. The flight toward the camera and the rest of
			// the chain continue only if the object is still active in the hierarchy and this
			// component enabled.
			if(gameObject.activeInHierarchy && enabled)
			{
				StartCoroutine(OnCollect());
			}
		}

		private System.Collections.IEnumerator OnCollect()
		{
			Vector3 startPos = _item.position;

			for(float t = 0f; t < 1f; t += Time.deltaTime / _collectTime)
			{
				DoCollect(startPos, t);

				yield return null;
			}

			yield return null;

			CloseToolbox(CompleteItem);
		}

		private void DoCollect(Vector3 startPos, float t)
		{
			// The target is re-read every frame, so the item follows a moving camera. At t = 1 it
			// reaches the camera position plus _collectOffset, 0.25 below by default.
			_item.position = Vector3.Lerp(startPos, PlayerProxy.camera.transform.position + _collectOffset, Mathf.SmoothStep(0f, 1f, t));
		}

		private void CompleteEmpty()
		{
			Complete();
		}

		private void CompleteItem()
		{
			Complete();

			// The item is put back where it was picked up and hidden, as it has been collected.
			_item.position = m_startingPosition;
			_item.rotation = m_startingRotation;
			_item.gameObject.SetActive(false);

			// From now on PrimePanel chooses the empty path for every interaction.
			m_itemTaken = true;

			if(_completeEvent != null)
			{
				_completeEvent.Invoke();
			}
		}

		private void Complete()
		{
			Exit();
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
			if(!m_itemTaken)
			{
				m_panelProxy.Prime(this, new InteractionOption("Open", OpenFull));
			}
			else
			{
				m_panelProxy.Prime(this, new InteractionOption("Open", OpenEmpty));
			}
		}

		public void OnPanelIdle()
		{
		}

		/// <summary>
		/// Closing the panel without choosing Open exits straight away and leaves the box
		/// untouched.
		/// </summary>
		public void OnPanelClose()
		{
			Exit();
		}
	}
}
