/*
 * Runs the carpark day as a timed sequence. Starting the day moves the player into the carpark
 * under a full blackout, fades it out with a smoothstep while unfreezing the player partway
 * through, waits 1.5 seconds and plays the light flicker. When the flicker animator finishes, the
 * player slides to a point near Kara while facing her, and after a delay her conversation opens
 * remotely. Each step has a public relay that forwards to s_instance, set during initialization,
 * plus a console command. Priming the carpark exit plays a sting and goes straight to the credits.
 */
using AM.UI;
using AM.Audio;
using AM.Utilities;
using AM.Interactives;

using System.Collections;

using UnityEngine;

using PixelCrushers.DialogueSystem;

namespace AM.DaySystem
{
	/// <summary>
	/// A5D2 - the carpark, final part of the game. Features the paradox/red door, kara and the wrap-up conversation.
	/// </summary>
	/// <remarks>
	/// It's worth noting that this day has an unusual progression from start to finish, with the "End Day" coming
	/// before the end of the game. Plan your amends accordingly...
	/// </remarks>
	public class DayA5D2 : Day
	{
		// self-reference needed to access the methods in subsidiary gameobject messages
		static DayA5D2 s_instance;

		[Header("Overheads")]
		public Day _nextDay;

		public InteractiveMap _map;

		[Header("NPCs - Kara")]
		public DayItemNPC _kara;
		public Transform _karaSpawn;
		public string _karaAnimation;
		public string _karaConversation;

		[Header("Carpark Overheads")]
		public Material _carparkSky;
		public DayItem _carpark;
		
		public Transform _playerCarparkRelocate;

		public Transform _karaCarparkLocation; // also the second carpark location

		public string _karaCarparkAnimation;
		public string _karaCarparkConversation;

		[Header("Carpark Sequences")]
		public float _enterFadeTime;
		/// <summary>
		/// Stays disabled until DoLightFlicker enables it; its layer 0 reaching 0.99 starts the
		/// jump to Kara.
		/// </summary>
		public Animator _lightFlickerAnimator;
		public Animator _lightFlickerAnimator2; // hmm...this isn't implemented

		/// <summary>
		/// Slide duration: at 0.25 seconds and 60 fps, t rises about 0.067 a frame, so the slide
		/// takes about 15 frames.
		/// </summary>
		public float _carparkJumpTime = 0.25f;
		/// <summary>
		/// How far back from the end point the slide starts.
		/// </summary>
		public float _carparkJumpDistance = 2.0f;
		public Transform _playerCarparkToKaraLocation;

		/// <summary>
		/// Seconds waited after the slide before Kara's conversation is opened.
		/// </summary>
		public float _carparkConversationDelay;

		public DayItem _carparkExitTrigger;

		public Transform _karaCarparkSecondLocation;

		public DayItem _oldLights;
		public DayItem _newLight;

		[Header("Ending Overheads")]
		public DayItem _flickerSign;
		public DayItem _endingEnvironment;

		[Header("Ending Part 1")]
		public Transform _playerRelocateEnd1;
		public Transform _playerRestrictionEnd1;

		public Transform _karaRelocateEnd1;
		
		public string _karaConversationEnd1;
		public string _karaAnimationEnd1;

		public DayItem _exitTriggerEnd1;
		public DayItem _restrictionTriggerEnd1;

		[Header("Ending Part 2")]
		public Transform _playerRelocateEnd2;
		public Transform _playerRestrictionEnd2;

		public Transform _karaRelocateEnd2;
		
		public string _karaConversationEnd2;
		public string _karaAnimationEnd2;

		public DayItem _exitTriggerEnd2;
		public DayItem _restrictionTriggerEnd2;

		[Header("Ending Part 3")]
		public Transform _playerRelocateEnd3;
		public Transform _playerRestrictionEnd3;
		
		public Transform _karaRelocateEnd3;
		
		public string _karaConversationEnd3;
		public string _karaAnimationEnd3;

		public DayItem _exitTriggerEnd3;
		public DayItem _restrictionTriggerEnd3;

		[Header("Ending Part 4")]
		public Transform _playerRelocateEnd4;
		public Transform _karaRelocateEnd4;

		public string _karaConversationEnd4;
		public string _karaAnimationEnd4;

		public DayItem _exitTriggerEnd4;
		
		const string FINAL_CONVERSATION = "A5/D2/Kara Streets";

		#region Initialize & Start
		/// <summary>
		/// Turns off the default effects container, records s_instance for the relays and places
		/// the player and Kara with her spawn conversation and animation; DoStartDay then moves
		/// both into the carpark.
		/// </summary>
		protected override void DoInitializeDay()
		{
			// Initialize is removed, we use DoInitiailze instead
			DefaultEffectsContainer.instance.gameObject.SetActive(false);

			s_instance = this;

			_map.Refresh();

			PlayerProxy.motor.SetLocation(_playerSpawn);

			_kara.Set(_karaSpawn, _karaConversation, _karaAnimation);
		}

		/// <summary>
		/// The carpark sequence begins as soon as the day starts.
		/// </summary>
		protected override void DoStartDay()
		{
			base.DoStartDay();

			EnterCarpark();
		}
		#endregion

		#region Enter Carpark Sequence
		public void EnterCarpark()
		{
			if(DayManager.showDebug)
			{
				Debug.Log("Calling: A5/D2/EnterCarpark");
			}
			s_instance.DoEnterCarpark();
		}

		static string DebugEnterCarpark(params string[] args)
		{
			s_instance.EnterCarpark();
			return "EnterCarpark";
		}

		/// <summary>
		/// Freezes the player and hides the crosshair until the fade releases them, and reassigns
		/// Kara's location, conversation and animation for the carpark.
		/// </summary>
		void DoEnterCarpark()
		{
			Crosshair.Hide();
			PlayerProxy.motor.freeze = true;

			PlayerProxy.motor.SetLocation(_playerCarparkRelocate);
			_carpark.SetActive(true);
			_oldLights.SetActive(true);

			RenderSettings.skybox = _carparkSky;

			_kara.Set(_karaCarparkLocation, _karaCarparkConversation, _karaCarparkAnimation);

			Stings.Play(Sting.A5D2EnterCarpark);

			StartCoroutine(EnterCarparkAnimation());
		}
		#endregion

		IEnumerator EnterCarparkAnimation()
		{
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = true;
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = 1.0f;

			// first wait for a second
			for(float t = 0.0f; t < 1.0f; t += Time.deltaTime)
				yield return null;

			// Makes the unfreeze happen once, on the first frame where t passes 0.66.
			bool frozen = true;

			// now fade back
			for(float t = 0.0f; t < 1.0f; t += Time.deltaTime / _enterFadeTime)
			{
				// Eased from 1 to 0: at t = 0.5 the weight is 0.5, and it changes slowly near both
				// ends.
				PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = Mathf.SmoothStep(1.0f, 0.0f, t);

				if(t > 0.66f && frozen)
				{
					frozen = false;
					PlayerProxy.motor.freeze = false;
					Crosshair.Show();
				}

				yield return null;
			}

			// now wait for a time...
			for(float t = 0.0f; t < 1.5f; t += Time.deltaTime)
				yield return null;

			// The flicker starts after the 1.5 second wait, not when the fade ends.
			LightFlicker();

			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = true;
		}

		#region Light Flicker
		public void LightFlicker()
		{
			if(DayManager.showDebug)
			{
				Debug.Log("Calling: A5/D2/LightFlicker");
			}
			s_instance.DoLightFlicker();
		}

		static string DebugLightFLicker(params string[] args)
		{
			s_instance.LightFlicker();
			return "LightFlicker";
		}

		/// <summary>
		/// Enabling the animator starts the flicker; WaitForAnimation then calls CarparkJumpToKara.
		/// </summary>
		void DoLightFlicker()
		{
			Stings.Play(Sting.A5D2LightFlicker);

			_lightFlickerAnimator.enabled = true;
			StartCoroutine(WaitForAnimation(_lightFlickerAnimator, CarparkJumpToKara));
		}
		#endregion

		#region Carpark Jump to Kara
		public void CarparkJumpToKara()
		{
			if(DayManager.showDebug)
			{
				Debug.Log("Calling: A5/D2/CarparkJumpToKara");
			}
			s_instance.DoCarparkJumpToKara();
		}

		static string DebugCarparkJumpToKara(params string[] args)
		{
			s_instance.CarparkJumpToKara();
			return "CarparkJumpToKara";
		}

		void DoCarparkJumpToKara()
		{
			Stings.Play(Sting.A5D2CarparkJump);
			StartCoroutine(CarparkJumpAnimation());
		}

		IEnumerator CarparkJumpAnimation()
		{
			// halt the player
			PlayerProxy.motor.freeze = true;

			Vector3 end = _playerCarparkToKaraLocation.position;
			// Start lies _carparkJumpDistance back from end, on the horizontal line from the
			// player to it: player at (0,y,0), end at (10,y,0) and distance 2 give start (8,y,0).
			// If the player stands directly above or below end, Normalize returns zero and start
			// equals end.
			Vector3 start = end - Vector3.Normalize(end - new Vector3(PlayerProxy.motor.transform.position.x, end.y, PlayerProxy.motor.transform.position.z)) * _carparkJumpDistance;

			// Direction to Kara flattened to her height, so the player turns only about the
			// vertical axis.
			var direction = _kara.transform.position - new Vector3(PlayerProxy.motor.transform.position.x, _kara.transform.position.y, PlayerProxy.motor.transform.position.z);
			PlayerProxy.motor.SetRotation(Quaternion.LookRotation(direction));
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = true;

			for(float t = 0.0f; t < 1.0f; t += Time.deltaTime / _carparkJumpTime)
			{
				PlayerProxy.motor.SetLocation(Vector3.Lerp(start, end, t));
				PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = Mathf.SmoothStep(1.0f, 0.0f, t);
				yield return null;
			}

			// snap into position
			PlayerProxy.motor.SetLocation(end);

			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = true;

			// The player is still frozen while this delay runs.
			for(float t = 0.0f; t < _carparkConversationDelay; t += Time.deltaTime)
				yield return null;

			_kara._dialogueTrigger.RemoteInteract();
		}
		#endregion

		#region Prime Carpark Exit
		public void PrimeCarparkExit()
		{
			if(DayManager.showDebug)
			{
				Debug.Log("Calling: A5/D2/PrimeCarparkExit");
			}
			s_instance.DoPrimeCarparkExit();
		}

		static string DebugPrimeCarparkExit(params string[] args)
		{
			s_instance.PrimeCarparkExit();
			return "PrimeCarparkExit";
		}

		/// <summary>
		/// Plays the after-conversation sting, then EndGame stops the carpark-entry sting and shows
		/// the credits.
		/// </summary>
		void DoPrimeCarparkExit()
		{
			Stings.Play(Sting.A5D2CarparkAfterConversation);
			EndGame(); // temporary glue, obviously
		}
		#endregion

		#region END GAME

		public void EndGame()
		{
			if(DayManager.showDebug)
			{
				Debug.Log("Calling: A5/D2/EndGame");
			}
			s_instance.DoEndGame();
		}

		public static string DebugEndGame(params string[] args)
		{
			s_instance.EndGame();
			return "EndGame";
		}

		void DoEndGame()
		{
			Stings.Stop(Sting.A5D2EnterCarpark);
			Credits.ShowCredits();
		}

		#endregion

		#region Utility
		/// <summary>
		/// Waits two frames before polling, then polls layer 0 until normalizedTime reaches 0.99
		/// and invokes the callback; the animator must already be enabled.
		/// </summary>
		IEnumerator WaitForAnimation(Animator animator, System.Action callback)
		{
			if(DayManager.showDebug)
			{
				Debug.Log("Calling: A5/D2/WaitForAnimation");
			}

			yield return null;
			yield return null;

			while(animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.99f)
				yield return null;

			callback();
		}
		#endregion

		#region _DEBUG
		// this needs to bind in all the _DEBUG calls from above
		[RuntimeInitializeOnLoadMethod]
		public static void RegisterDebug()
		{
			// The attribute makes Unity call this at load; each command goes through s_instance,
			// so the day must be initialized before one is used.
			var repo = ConsoleCommandsRepository.Instance;

			repo.RegisterCommand("Day.A5D2.EnterCarpark", DebugEnterCarpark);
			repo.RegisterCommand("Day.A5D2.LightFlicker", DebugLightFLicker);
			repo.RegisterCommand("Day.A5D2.CarparkJumpToKara", DebugCarparkJumpToKara);
			repo.RegisterCommand("Day.A5D2.PrimeCarparkExit", DebugPrimeCarparkExit);
			repo.RegisterCommand("Day.A5D2.EndGame", DebugEndGame);
		}
		#endregion
	}
}
