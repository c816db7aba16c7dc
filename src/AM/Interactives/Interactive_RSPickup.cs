/*
 * Lets the player pick up, inspect and collect this object. Interact primes a panel with a Collect
 * option, freezes the player and moves the object itself to _pickupTarget, and the camera to
 * _cameraTarget when one is set, then shows the panel. Collect plays audio, fires _collectEvent
 * and flies the object toward the camera, then whites out and calls Complete. Complete activates
 * the object, disables it, fires _completeEvent and calls Exit. Exit restores the camera, gives
 * back control, ends the interaction and returns the object to its recorded pose. Closing the
 * panel calls only Exit, so the object stays active and is not activated.
 */
using UnityEngine;
using UnityEngine.Events;
using AM.UI;
using AM.GameManagement.InputManagement;
using System.Collections;

namespace AM.Interactives
{

	[DisallowMultipleComponent]
	public class Interactive_RSPickup : Interactive_OneState , iInteractive
	{
		public Transform _cameraTarget;

		public float _pickupTime;
		public Transform _pickupTarget;
		public AnimationCurve _pickupAnim;
		public FMODUnity.StudioEventEmitter _pickupAudio;

		[Space]
		public float _collectTime;

		public FMODUnity.StudioEventEmitter _collectAudio;

		[Space]
		public UnityEvent _collectEvent;
		public UnityEvent _completeEvent;

		//Private
		Vector3 m_startingPosition;
		Quaternion m_startingRotation;

		Vector3 m_targetPosition;
		Quaternion m_targetRotation;

		Vector3 m_cameraStartingPosition;
		Quaternion m_cameraStartingRotation;

		/// <summary>
		/// Read in Pickup only when _cameraTarget is set; DoPickup returns before using them
		/// otherwise.
		/// </summary>
		Vector3 m_cameraTargetPosition;
		Quaternion m_cameraTargetRotation;

		//iinteractive implementation

		[Space]
		public InteractiveItem _interactiveItem;
		[Space]
		public Vector3 _observeRotation = new Vector3(0f , 60f , 0f);
		public Vector3 _collectOffset = new Vector3(0f , -0.25f , 0f);
		public string _collectMessage = "Collected Item";

		InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();

		public bool noPanelExit { get; set;}

		public override void Interact()
		{
			PrimePanel();
			Pickup();
		}

		void Pickup()
		{
			PlayerProxy.motor.freeze = true;
			
			m_startingPosition 	= this.transform.position;
			m_startingRotation 	= this.transform.rotation;

			m_targetPosition 	= _pickupTarget.position;
			m_targetRotation 	= _pickupTarget.rotation;

			m_cameraStartingPosition 	= PlayerProxy.camera.transform.position;
			m_cameraStartingRotation 	= PlayerProxy.camera.transform.rotation;

			if(_cameraTarget != null)
			{
				m_cameraTargetPosition 	= _cameraTarget.position;
				m_cameraTargetRotation	= _cameraTarget.rotation;
			}

			
			if(_pickupAudio != null)
			{
				_pickupAudio.Play();
			}


			StartCoroutine(OnPickup());
		}
		
		IEnumerator OnPickup()
		{
			// t grows by deltaTime/_pickupTime, so the move lasts about _pickupTime seconds, and
			// DoPickup(1f) lands the object exactly on its target after the loop.
			for(float t = 0; t < 1f; t += Time.deltaTime / _pickupTime)
			{
				DoPickup(t);
				yield return null;
			}

			DoPickup(1f);

			//display it now on the panel
			m_panelProxy.Show();
		}

		/// <summary>
		/// The camera reads the curve at twice t, so at t = 0.5 it is already at the curve's value
		/// for 1; past that the result follows the curve's wrap mode.
		/// </summary>
		void DoPickup(float t)
		{
			this.transform.position = Vector3.Lerp(m_startingPosition, m_targetPosition, _pickupAnim.Evaluate(t));
			this.transform.rotation = Quaternion.Lerp(m_startingRotation, m_targetRotation, _pickupAnim.Evaluate(t));

			if(_cameraTarget == null)
				return;

			PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, m_cameraTargetPosition, _pickupAnim.Evaluate(t*2)) ;
			PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, m_cameraTargetRotation, _pickupAnim.Evaluate(t*2));
		}

		void Collect()
		{

			if(_collectAudio != null)
			{
				_collectAudio.Play();
			}

			if(_collectEvent != null)
			{
				_collectEvent.Invoke();
			}

			StartCoroutine(OnCollect());
		}
		
		/// <summary>
		/// Moves over _collectTime seconds, then waits one frame after Whiteout before Complete.
		/// </summary>
		IEnumerator OnCollect()
		{
			Vector3 startPos = this.transform.position;

			for(float t = 0; t < 1f; t += Time.deltaTime / _collectTime)
			{
				DoCollect (startPos, t);
				yield return null;
			}

			//Show a white screen for the transition effect.
			PlayerProxy.cameraProxy.Whiteout();

			//A frame to process the Whiteout
			yield return null;

			Complete();
		}

		/// <summary>
		/// The end point is read from the camera each frame, so the object follows camera movement.
		/// SmoothStep eases the blend: t = 0.25 gives 0.15625 and t = 0.5 gives 0.5.
		/// </summary>
		void DoCollect(Vector3 startPos , float t)
		{
			this.transform.position = Vector3.Lerp(startPos, PlayerProxy.camera.transform.position + _collectOffset, Mathf.SmoothStep(0f, 1f, t));
		}

		void Complete()
		{
			Activate();
			this.gameObject.SetActive(false);

			if(_completeEvent != null)
			{
				_completeEvent.Invoke();
			}

			Exit();
		}

		/// <summary>
		/// The object is moved back to its starting pose after it is deactivated, so it reappears
		/// there if enabled again.
		/// </summary>
		void Exit()
		{
			PlayerProxy.cameraProxy.Whiteout();

			//reset rotation
			PlayerProxy.camera.transform.rotation 	= m_cameraStartingRotation;
			PlayerProxy.camera.transform.position 	= m_cameraStartingPosition;

			//ReEnable player
			PlayerProxy.motor.freeze = false;
			ApplyControls();

			m_interactive.EndInteract();

			this.transform.position = m_startingPosition;
			this.transform.rotation = m_startingRotation;
		}

		//iinteracive implementation

		public MonoBehaviour monoBehaviour
		{
			get{ return this;}
		}

		public InteractiveItem interactiveItem
		{
			get{ return _interactiveItem; }
		}

		void PrimePanel()
		{
			InteractionOption collectOption = new InteractionOption("Collect" , Collect);

			m_panelProxy.Prime(this , noPanelExit, collectOption);
		}

		public void OnPanelIdle()
		{
			this.transform.Rotate (_observeRotation * Time.deltaTime, Space.World);
		}

		public void OnPanelClose()
		{
			Exit();
		}
	}
}
