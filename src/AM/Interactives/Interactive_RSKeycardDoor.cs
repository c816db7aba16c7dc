/*
 * Runs a keycard door interaction. Interact primes an option panel, freezes the player and moves
 * the key card from its resting pose to _pickupTarget while the camera blends toward
 * _cameraTarget, then shows the panel. Picking Use hides the key and reads a dialogue Lua boolean
 * to choose the locked or unlocked outcome. It then plays the matching reader animation and sound,
 * waits for the animation, and either shows a locked message until interact is pressed or goes
 * straight on. FinalDoorInteraction sends control to the alternative event, back to the panel, or
 * to opening the door. Complete restores the camera, unfreezes the player and ends the
 * interaction, or first runs a delayed jump. The poses captured in Pickup are read later by
 * DoPickup, UseKey and Complete, so Pickup must run first.
 */
using UnityEngine;
using UnityEngine.Events;
using AM.UI;
using AM.GameManagement.InputManagement;
using PixelCrushers.DialogueSystem;
using System.Collections;
using AM.Utilities;
using AM.DaySystem;

namespace AM.Interactives
{
	public class Interactive_RSKeycardDoor : Interactive_OneState , iInteractive
	{
		/// <summary>
		/// Each entry is disabled while the door's open animation plays and enabled again once it
		/// is nearly done; an empty array leaves nothing to toggle.
		/// </summary>
		public Interactive_OneState[] _doorInteractives;
		public JumpTrigger _jumpTrigger;

		[Space]
		public Transform _cameraTarget;

		public Transform _pickupKey;
		public float _pickupTime;
		public Transform _pickupTarget;
		public AnimationCurve _pickupAnim;
		public FMODUnity.StudioEventEmitter _pickupAudio;

		[Space]
		public bool _permaLocked;
		public Animator _animator;
		public Animator _doorAnimator;
		public FMODUnity.StudioEventEmitter _keyLockedAudio;
		public FMODUnity.StudioEventEmitter _keyUnlockedAudio;


		[Space]
		public bool _useAlternativeEvent;
		public UnityEvent _alternativeEvent;
	
		//Private
		Vector3 m_startingPosition;
		Quaternion m_startingRotation;

		Vector3 m_targetPosition;
		Quaternion m_targetRotation;

		/// <summary>
		/// Camera pose captured in Pickup and written back in Complete when the interaction ends.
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
		/// Seconds between the open finishing and the jump trigger being called.
		/// </summary>
		const float DELAY_JUMP_TIME = 0.25f;


		public bool _hasScrewdriver;
		public GameObject _screwdriverDoor;
		public GameObject _parentDoor;

		public Interactive_OneState _screwdriverDoorInteractive;

		//iinteractive implementation
		[Space]
		public InteractiveItem _interactiveItem;
		public bool _noScrewdriver;
		[Space]
		public Vector3 _observeRotation = new Vector3(0f , 60f , 0f);
		[Space]
		public string _lockedMessage = "Locked...";
		public string _unlockedMessage = "Unlocked.";

		public bool _openInward = true;
		InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();

		/// <summary>
		/// The panel is primed before the pickup animation starts, and OnPickup shows it once the
		/// key arrives.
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
		/// t advances by deltaTime/_pickupTime, so the move takes about _pickupTime seconds: with
		/// 0.5 at 60 fps each step is about 0.033 and the loop runs about 30 frames. The loop exits
		/// once t reaches 1 without drawing that frame, so DoPickup(1f) snaps key and camera to
		/// their exact end poses.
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
		/// The key follows _pickupAnim while the camera blends linearly with raw t, so the two
		/// arrive at different rates unless the curve is linear.
		/// </summary>
		void DoPickup(float t)
		{
			_pickupKey.position = Vector3.Lerp(m_startingPosition, m_targetPosition, _pickupAnim.Evaluate(t));
			_pickupKey.rotation = Quaternion.Lerp(m_startingRotation, m_targetRotation, _pickupAnim.Evaluate(t));

			PlayerProxy.cameraProxy.transform.position = Vector3.Lerp(m_cameraStartingPosition, _cameraTarget.position, t) ;
			PlayerProxy.cameraProxy.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, _cameraTarget.rotation, t);
		}


		/// <summary>
		/// Runs when the panel's Use option is picked. The lock state is the negation of the
		/// dialogue Lua boolean, so true in the variable means unlocked, and _permaLocked overrides
		/// it to locked.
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
		/// The first yield gives the trigger a frame to enter its state; the loop then waits on
		/// layer 0 until normalizedTime reaches 1. The locked case shows the message and hands off
		/// to WaitForMessageResponse; the unlocked case goes straight on.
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
		/// Polls every frame until the interact input goes down, closes the message, waits one more
		/// frame, then finishes with the locked flag it was given.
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
		/// An enabled alternative event takes priority over the lock result, so with it set neither
		/// OnLocked nor OnUnlocked runs.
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
		/// WaitForOpenAnimation runs on its own while Complete(true) hands control back to the
		/// player at once; only the listed door interactives wait for the animation.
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
		/// Shows the panel again so the player can retry or close it; closing reaches Complete
		/// through OnPanelClose.
		/// </summary>
		void OnLocked()
		{
			m_panelProxy.Show();
		}

		/// <summary>
		/// onOpen is true only when called from OnUnlocked. The jump can therefore happen only
		/// after an opened door, on a jump day, with a trigger assigned; then the player is frozen
		/// again and EndInteract runs as the jump's callback. Every other path ends the interaction
		/// here.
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
		/// Adds up deltaTime until DELAY_JUMP_TIME seconds have passed before starting the jump.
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
		/// Waits on layer 0 of the door animator until normalizedTime reaches 0.99 rather than 1,
		/// then enables the door interactives again.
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

		/// <summary>
		/// Swaps the door for the setpiece: ends this interaction, hides the parent door, shows the
		/// setpiece and starts its interaction remotely.
		/// </summary>
		public void UseScrewdriver()
		{
			//disable its own intractable
			interactive.EndInteract();

			//hide door
			_parentDoor.SetActive(false);

			//show screwdriver door setpiece
			_screwdriverDoor.SetActive(true);

			//allow screwdriver door setpiece to be interactable after deactivation
			_screwdriverDoorInteractive.RemoteInteract();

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
		/// Offers the screwdriver option only when _noScrewdriver is false, the current day matches
		/// the given value and the named quest is at Success; every other case offers Use alone.
		/// </summary>
		void PrimePanel()
		{
			if (!_noScrewdriver)
			{
				if(DayManager.currentDay == "2.2" && QuestLog.GetQuestState("A2/D2/BunkScrewdriver") == QuestState.Success)
				{
	
					InteractionOption useOption = new InteractionOption("Use" , UseKey);
					InteractionOption screwdriverOption = new InteractionOption("Use Screwdriver" , UseScrewdriver);

					m_panelProxy.Prime(this , useOption , screwdriverOption);
				}
				else
				{
					InteractionOption useOption = new InteractionOption("Use" , UseKey);

					m_panelProxy.Prime(this , useOption);
				}

			}
			else
			{
					InteractionOption useOption = new InteractionOption("Use" , UseKey);

					m_panelProxy.Prime(this , useOption);
			}
		}

		public void OnPanelIdle()
		{
			_pickupKey.Rotate (_observeRotation * Time.deltaTime, Space.World);
		}

		/// <summary>
		/// Closing the panel goes through Complete with onOpen false, so no jump runs.
		/// </summary>
		public void OnPanelClose()
		{
			Complete();
		}

	}
}
