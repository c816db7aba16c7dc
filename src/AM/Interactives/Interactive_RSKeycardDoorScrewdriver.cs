/*
 * Runs a keycard door interaction whose panel offers only Use. Interact primes that panel and
 * starts Pickup, which freezes the player, records the key and camera poses and animates both
 * toward their targets before showing the panel. UseKey returns the key to its recorded pose and
 * decides locked or unlocked from a dialogue Lua boolean, with _permaLocked forcing locked. It
 * then waits for the reader animation and, when locked, for an interact press on the message
 * before FinalDoorInteraction picks the alternative event, the panel again, or the door opening.
 * Complete undoes the camera move, gives control back and ends the interaction, directly or after
 * a short delayed jump. The recorded poses are shared state, so Pickup must run before UseKey or
 * Complete.
 */
using UnityEngine;
using UnityEngine.Events;
using AM.UI;
using AM.GameManagement.InputManagement;
using PixelCrushers.DialogueSystem;
using System.Collections;
using AM.Utilities;
using AM.DaySystem;
using FMODUnity;

namespace AM.Interactives
{
	public class Interactive_RSKeycardDoorScrewdriver : Interactive_OneState , iInteractive
	{
		/// <summary>
		/// These are switched off while the door animator plays its open state and switched back on
		/// near its end.
		/// </summary>
		public Interactive_OneState[] _doorInteractives;
		public JumpTrigger _jumpTrigger;

		[Space]
		public Transform _cameraTarget;

		public Transform _pickupKey;
		public float _pickupTime;
		public Transform _pickupTarget;
		public AnimationCurve _pickupAnim;
		public StudioEventEmitter _pickupAudio;

		[Space]
		public bool _permaLocked;
		public Animator _animator;
		public Animator _doorAnimator;
		public StudioEventEmitter _keyLockedAudio;
		public StudioEventEmitter _keyUnlockedAudio;


		[Space]
		public bool _useAlternativeEvent;
		public UnityEvent _alternativeEvent;
	
		//Private
		Vector3 m_startingPosition;
		Quaternion m_startingRotation;

		Vector3 m_targetPosition;
		Quaternion m_targetRotation;

		/// <summary>
		/// Recorded in Pickup and written back to the camera in Complete.
		/// </summary>
		Vector3 m_cameraStartingPosition;
		Quaternion m_cameraStartingRotation;

		//Const
		const string KEY_UNLOCKED_ANIMATION = "Activate";
		const string KEY_LOCKED_ANIMATION 	= "Error";

		const string OPEN_INWARD_ANIMATION 	= "Open Inward";
		const string OPEN_OUTWARD_ANIMATION = "Open Outward";
		const string HANDLE_ANIMATION 		= "Handle";

		const string DOOR_LOCK_VAR = "Global/Doors";

		/// <summary>
		/// Seconds Complete waits, through DelayJump, before calling the jump trigger.
		/// </summary>
		const float DELAY_JUMP_TIME = 0.25f;

		[Header("Screwdriver Setpiece")]
		public StudioEventEmitter _useAudio;
		public StudioEventEmitter _useAudioSteam;
		public UnityEvent _useEvent;
		public MeshRenderer _useDeactivate;
		public GameObject _useActivate;
		public Animator _panelAnimator;
		public GameObject _useDeactivateComponents;

		[Header("Used")]
		public StudioEventEmitter _expiredAudio;
		public string _useMessage;
		public string _expiredMessage;
		public Transform _item;

		public bool _expired;


		//iinteractive implementation
		[Space]
		public InteractiveItem _interactiveItem;
		[Space]
		public Vector3 _observeRotation = new Vector3(0f , 60f , 0f);
		[Space]
		public string _lockedMessage = "Locked...";
		public string _unlockedMessage = "Unlocked.";

		public bool _openInward = true;
		InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();

		/// <summary>
		/// Priming comes before Pickup so the panel holds its option by the time OnPickup shows it.
		/// </summary>
		public override void Interact()
		{
			PrimePanel();
			Pickup();
		}

		void Pickup()
		{
			PlayerProxy.motor.freeze = true;
			_pickupKey.gameObject.SetActive(true);

			m_startingPosition 	= _pickupKey.position;
			m_startingRotation 	= _pickupKey.rotation;

			m_targetPosition 	= _pickupTarget.position;
			m_targetRotation 	= _pickupTarget.rotation;

			m_cameraStartingPosition 	= PlayerProxy.camera.transform.position;
			m_cameraStartingRotation 	= PlayerProxy.camera.transform.rotation;

			if(_pickupAudio != null)
			{
				_pickupAudio.Play();
			}

			StartCoroutine(OnPickup());
		}
		
		/// <summary>
		/// Each frame adds deltaTime/_pickupTime to t; with _pickupTime 2 at 50 fps the step is
		/// 0.01, so about 100 frames. The frame where t reaches 1 is never drawn inside the loop,
		/// so the closing DoPickup(1f) puts key and camera exactly on their targets.
		/// </summary>
		IEnumerator OnPickup()
		{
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
		/// The key's blend goes through _pickupAnim, but the camera uses t unshaped, so a
		/// non-linear curve makes them move at different rates.
		/// </summary>
		void DoPickup(float t)
		{
			_pickupKey.position = Vector3.Lerp(m_startingPosition, m_targetPosition, _pickupAnim.Evaluate(t));
			_pickupKey.rotation = Quaternion.Lerp(m_startingRotation, m_targetRotation, _pickupAnim.Evaluate(t));

			PlayerProxy.cameraProxy.transform.position = Vector3.Lerp(m_cameraStartingPosition, _cameraTarget.position, t) ;
			PlayerProxy.cameraProxy.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, _cameraTarget.rotation, t);
		}


		/// <summary>
		/// Triggered by the Use option. A true dialogue variable means unlocked, because its value
		/// is negated; _permaLocked replaces the result with locked.
		/// </summary>
		void UseKey()
		{
			PlayerProxy.cameraProxy.Whiteout();
			_pickupKey.gameObject.SetActive(false);

			_pickupKey.transform.position = m_startingPosition;
			_pickupKey.transform.rotation = m_startingRotation;

			//check if we are locked or unlocked.
			bool isLocked = !DialogueLua.GetVariable(DOOR_LOCK_VAR).asBool;

			//Backup
			if(_permaLocked)
				isLocked = _permaLocked;

			//set animation trigger accordingly depending on the lock status
			if(isLocked)
			{
				_animator.SetTrigger(KEY_LOCKED_ANIMATION);
			}
			else
			{
				_animator.SetTrigger(KEY_UNLOCKED_ANIMATION);
			}

			//audio
			if(isLocked && _keyLockedAudio != null)
			{
				_keyLockedAudio.Play();
			} 
			else if(!isLocked && _keyUnlockedAudio != null)
			{
				_keyUnlockedAudio.Play();
			}

			StartCoroutine(WaitForKeyAnimation(isLocked));
		}

		/// <summary>
		/// One frame is yielded so the trigger can take effect, then the loop waits until layer 0
		/// reaches normalizedTime 1. When locked, the message is shown and input handling moves to
		/// WaitForMessageResponse; when unlocked, FinalDoorInteraction runs at once.
		/// </summary>
		IEnumerator WaitForKeyAnimation(bool locked)
		{
			//wait for animation to start
			yield return null;

			//wait for animation to finish
			for(int i = 0; _animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f; i++)
			{
				yield return null;
			}

			//when locked, show the MessagePanel with this message: "Locked..." 
			if(locked)
			{
				MessagePanel.ShowMessage(_lockedMessage, true);
				yield return null;

				//and wait for key response ---> Go to WaitForMessageResponse()
				StartCoroutine(WaitForMessageResponse(locked));
			}
			else //when unlocked
			{
				FinalDoorInteraction(locked);
			}
		}

		/// <summary>
		/// Checks the interact input each frame and leaves the loop on the first press, then exits
		/// the message and waits a frame before finishing.
		/// </summary>
		IEnumerator WaitForMessageResponse(bool locked)
		{

			while(true)
			{
				if(GlobalInput.interactDown)
				{
					break;
				}
				yield return null;
			}

			//after, close the panel upon exiting..
			MessagePanel.Exit();
			yield return null;
			
			FinalDoorInteraction(locked);
	
		}

		/// <summary>
		/// The alternative event wins over both lock outcomes whenever it is enabled and assigned.
		/// </summary>
		void FinalDoorInteraction(bool locked)
		{
			if(_useAlternativeEvent && _alternativeEvent != null)
			{
				OnAlternativeEvent();
			} 
			else if(locked)
			{
				OnLocked();
			}
			else
			{
				OnUnlocked();
			}	
		}

		void OnAlternativeEvent()
		{
			_alternativeEvent.Invoke();
			Complete();
		}

		/// <summary>
		/// The door opens while Complete(true) ends the interaction straight away;
		/// WaitForOpenAnimation only holds the door interactives off until the animation is almost
		/// over.
		/// </summary>
		void OnUnlocked()
		{
			_doorAnimator.SetTrigger(_openInward ? OPEN_INWARD_ANIMATION : OPEN_OUTWARD_ANIMATION);
			_animator.SetTrigger(HANDLE_ANIMATION);

			StartCoroutine(WaitForOpenAnimation());

			//Unlocked will be the last step on this.
			Complete(true);
		}

		/// <summary>
		/// Re-showing the panel lets the player pick Use again or close it, and closing calls
		/// Complete.
		/// </summary>
		void OnLocked()
		{
			m_panelProxy.Show();
		}

		/// <summary>
		/// The jump branch needs onOpen, a jump day and an assigned trigger; only OnUnlocked passes
		/// onOpen true. In that branch the player is refrozen and the interaction ends through the
		/// jump's callback; otherwise it ends immediately.
		/// </summary>
		void Complete(bool onOpen = false)
		{
			PlayerProxy.cameraProxy.Whiteout();
			_pickupKey.gameObject.SetActive(false);

			//reset rotation
			PlayerProxy.camera.transform.rotation 	= m_cameraStartingRotation;
			PlayerProxy.camera.transform.position 	= m_cameraStartingPosition;

			//ReEnable player
			PlayerProxy.motor.freeze = false;
			ApplyControls();
			Activate();

			if(onOpen && DayManager.jumpDay && _jumpTrigger != null)
			{
				PlayerProxy.motor.freeze = true;
				StartCoroutine(DelayJump());
			}
			else
			{
				m_interactive.EndInteract();
			}
		}

		/// <summary>
		/// Accumulates frame time until DELAY_JUMP_TIME seconds have passed, then starts the jump
		/// with EndInteract as its completion callback.
		/// </summary>
		IEnumerator DelayJump()
		{
			for(float t = 0; t < DELAY_JUMP_TIME; t += Time.deltaTime)
			{
				yield return null;
			}

			_jumpTrigger.Jump(EndInteract);
		}

		void EndInteract()
		{
			m_interactive.EndInteract();
		}

		/// <summary>
		/// Uses a 0.99 threshold on layer 0 of the door animator as its finish point before
		/// enabling the door interactives again.
		/// </summary>
		IEnumerator WaitForOpenAnimation()
		{
			SetInteractivesEnabled(false);

			//Wait fo animation to play
			yield return null;

			//wait for it to finish (if only it has an animation)
			while(_doorAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.99f)
			{
				yield return null;
			}

			//enable other interactive
			SetInteractivesEnabled(true);
		}

		void SetInteractivesEnabled(bool isEnabled)
		{
			for(int i = 0; i < _doorInteractives.Length; i++)
			{
				_doorInteractives[i].enabled = isEnabled;
			}
		}

		void Use()
		{
			if(_useAudio != null)
			{
				_useAudio.Play();
			}

			if(_useAudioSteam != null)
			{
				_useAudioSteam.Play();
			}

			if(_useEvent != null)
				_useEvent.Invoke();

			//Show message
			if(_expiredMessage != string.Empty)
			{
				MessagePanel.ShowMessage(_useMessage);

				PlayerProxy.cameraProxy.Whiteout();
				_item.gameObject.SetActive(false);

				if(_useDeactivate)
				{
					_useDeactivate.enabled = false;
				}
				if(_useDeactivateComponents)
				{
					_useDeactivateComponents.SetActive(false);
				}
				if(_useActivate)
				{
					_useActivate.SetActive(true);
				}

				StartCoroutine(ObserveEmpty());
			}
		}

		void UseExpired()
		{
			if(_expiredAudio != null)
			{
				_expiredAudio.Play();
			}
			StartCoroutine(ObserveEmpty());
		}

		IEnumerator ObserveEmpty()
		{
			yield return null;

			if(_panelAnimator != null)
			{
				while(_panelAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
				{
					yield return null;
				}
			}


			MessagePanel.ShowMessage(_expiredMessage);

			while(true)
			{
				if(GlobalInput.interactDown)
				{
					break;
				}
				yield return null;
			}

			MessagePanel.ForceExit();
			yield return null;

			Complete();
			
			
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

		/// <summary>
		/// Offers a single Use option bound to UseKey.
		/// </summary>
		void PrimePanel()
		{
				InteractionOption useOption = new InteractionOption("Use" , UseKey);

				m_panelProxy.Prime(this , useOption);
		}

		public void OnPanelIdle()
		{
			_pickupKey.Rotate (_observeRotation * Time.deltaTime, Space.World);
		}

		/// <summary>
		/// Closing calls Complete with onOpen false, so the jump branch is never taken.
		/// </summary>
		public void OnPanelClose()
		{
			Complete();

		}
	}
}
