/*
 * Drives one scripted day as a chain of steps: each public method forwards through s_instance to a
 * private Do method, which often starts a coroutine that waits a frame or an animation before
 * acting. The Lua variable named by _karaConversationVar holds the stage, written as 1 through 5.
 * Initialization must run first because it sets s_instance. The pyre animation steps through
 * numbered triggers into the pre-doom dialogue, Doom waits on its animator and calls PostDoom, and
 * the lobby relocation opens the carpark doors and arms the end-day trigger. Every Debug method is
 * registered as a console command that replays one step.
 */
using AM.UI;
using AM.Audio;
using AM.Utilities;
using AM.Interactives;

using System.Collections;

using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

using PixelCrushers.DialogueSystem;

namespace AM.DaySystem
{
	/// <summary>
	/// A5D1 - one of the most important days of the game. Contains the core progression from the Pool to a post-doom state.
	/// </summary>
	/// <remarks>
	/// This is one of the days that is triggered by other days finishing, and not just the 'Next Day'.
	/// </remarks>
	public class DayA5D1 : Day
	{
		// self-reference needed to access the methods in subsidiary gameobject messages
		static DayA5D1 s_instance;

		[Header("Overheads")]
		public Day _nextDay; // we'll come back to how to get to this day next...

		/// <summary>
		/// Refreshed each time the day initializes.
		/// </summary>
		public InteractiveMap _map;

		[Space]
		public float _lobbyBlackoutTime = 5.0f;
		/// <summary>
		/// Fade length: the loop advances t by deltaTime divided by this value, so 0.25 ramps the
		/// weight from 1 to 0 in about a quarter second.
		/// </summary>
		public float _lobbyFadeTime = 0.25f;

		[Space]
		public DayItem _sunloungers;
		public DayItem _pool;
		public DayItem _pyre;
        public DayItem _villaCollision;

		[Header("NPCs - Kara")] // NPCs need to be handled carefully, because their 'mesh' needs to be turned back on at the conclusion
		public GameObject _karaMesh;
		public DayItemNPC _kara;
		public Transform _karaSpawn;
		public string _karaAnimation;
		public string _karaConversation;
		/// <summary>
		/// Name of the Lua variable carrying the day's stage: 1 at initialization, 2 when the pyre
		/// is primed, 3 before the pre-doom dialogue, 4 at doom, 5 at the lobby relocation.
		/// </summary>
		public string _karaConversationVar;

		public Transform _karaPyreLocation; // this is also the re-entry point at the 'start of part 5'

		public string _karaPyreAnimation;
		/// <summary>
		/// Only enabled when the pyre sequence starts, then advanced with the triggers "2" to "6".
		/// </summary>
		public Animator _pyreAnimator;
		/// <summary>
		/// Pose the camera is pinned to on every frame of the pyre sequence and again during Doom.
		/// </summary>
		public Transform _pyreCameraMount;

		public DayItem _karaPyreTrigger; // this enable and disable the Pyre conversation

		[Space]
		public DayItem _oldCarparkDoors;
		public DayItem _carparkDoorsOpen;
		public DayItem _endDayTrigger;
		public Transform _playerLobbyRelocate;
		public Transform _karaLobbyRelocate;

		[Header("TMPDoom")]
		public DayItem _tmpOldDoor;
		public DayItem _tmpConvoDoor;
		public DayItem _tmpDoomDoor;
		/// <summary>
		/// Camera pose applied once when the doom door opens.
		/// </summary>
		public Transform _tmpDoomCameraMount;
		public Animator _tmpDoomDoorAnimator;

		[Header("Doom")]
		public Transform _playerPostDoomLocation;
		public Transform _karaPostDoomLocation;
		/// <summary>
		/// Assigned as the skybox both when the day starts and again in DoDoom.
		/// </summary>
		public Material _doomSky;
		public DayItem _doomSetpiece;
		/// <summary>
		/// Doom is treated as finished once layer 0 of this animator reaches 0.99 normalized time.
		/// </summary>
		public Animator _doomAnimator;

		[Header("Post Doom")]
		public DayItem _postDoomLighting;

		#region Initialize & Start
		/// <summary>
		/// Variant setup that also hides the villa collision and the pool and shows the pyre; it
		/// does not override the base hook, so it runs only when called directly.
		/// </summary>
		protected void _DoInitializeDay()
		{
			_karaMesh.SetActive(false);
			// Dialogue avatars stay dimmed while Kara's mesh is hidden; DoPostDoom sets the alpha
			// back to 1.0.
			DialogueCharacterAvatar.alpha = 0.3f;

			// Initialize is removed, we use DoInitiailze instead
			s_instance = this;

			_map.Refresh();

			PlayerProxy.motor.SetLocation(_playerSpawn);

			_villaCollision.SetActive(false);

			_pool.SetActive(false);
			_pyre.SetActive(true);

			_kara.SetActive(true);
			_kara.SetLocation(_karaSpawn);

			_kara.SetConversation(_karaConversation);
			PixelCrushers.DialogueSystem.DialogueLua.SetVariable(_karaConversationVar, 1);

			_sunloungers.SetActive(true);
		}

		/// <summary>
		/// Base-class setup hook: records s_instance, which every relay below dereferences, places
		/// player and Kara, writes stage 1 and swaps the old TMP door for the conversation door.
		/// </summary>
		protected override void DoInitializeDay()
		{
			_karaMesh.SetActive(false);
			DialogueCharacterAvatar.alpha = 0.3f;

			// Initialize is removed, we use DoInitiailze instead
			s_instance = this;

			_map.Refresh();

			PlayerProxy.motor.SetLocation(_playerSpawn);

			_kara.SetActive(true);
			_kara.SetLocation(_karaSpawn);

			_kara.SetConversation(_karaConversation);
			PixelCrushers.DialogueSystem.DialogueLua.SetVariable(_karaConversationVar, 1);

			_sunloungers.SetActive(true);
			_tmpOldDoor.SetActive(false);
			_tmpConvoDoor.SetActive(true);
		}
		#endregion

		#region TMP Day
		/// <summary>
		/// Requires s_instance, which only the initialize methods assign.
		/// </summary>
		public void TMPDoorConversation() { s_instance.DoTMPDoorConversation(); }

		void DoTMPDoorConversation()
		{
			Stings.Play(Sting.TMPA5D1Conversation);
			// The conversation is opened a frame later by RemoteKaraInteract rather than here.
			StartCoroutine(RemoteKaraInteract());
		}
		
		public void TMPPrimeDoor() { s_instance.DoTMPPrimeDoor(); }

		void DoTMPPrimeDoor()
		{
			Stings.Play(Sting.TMPA5D1PostConversation);
			// Swapping the doors means only the doom door can be used after the conversation.
			_tmpConvoDoor.SetActive(false);
			_tmpDoomDoor.SetActive(true);
		}

		public void TMPDoomDoor() { s_instance.DoTMPDoomDoor(); }

		void DoTMPDoomDoor()
		{
			PlayerProxy.motor.freeze = true; // have to go here otherwise dialogue triggers break

			// The camera is set once here; unlike the pyre sequence it is not re-pinned every
			// frame.
			PlayerProxy.camera.transform.position = _tmpDoomCameraMount.position;
			PlayerProxy.camera.transform.rotation = _tmpDoomCameraMount.rotation;

			Stings.Stop(Sting.TMPA5D1PostConversation);
			_tmpDoomDoorAnimator.SetTrigger("Enter");

			Stings.Play(Sting.TMPA5D1DoorOpen);

			StartCoroutine(WaitForDoomAnim());
		}

		/// <summary>
		/// One frame passes after the Enter trigger before the animator state is read; the loop
		/// then runs until layer 0 reaches 1.0 normalized time, one full play of the current state,
		/// before the credits are shown.
		/// </summary>
		IEnumerator WaitForDoomAnim()
		{
			yield return null;

			// play the doom stab
			Stings.Play(Sting.A5D1DoomStab);

			while(_tmpDoomDoorAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
				yield return null;

			Stings.Play(Sting.A5D1Credits);
			Credits.ShowCredits();
		}

		protected override void DoStartDay()
		{
			Stings.Play(Sting.TMPA5D1DayStart);

			// The doom sky is applied from the start of the day.
			RenderSettings.skybox = _doomSky;
		}
		#endregion

		IEnumerator RemoteKaraInteract()
		{
			yield return null; // wait for the close
			// Set before RemoteInteract so the trigger's animation is skipped for this
			// interaction.
			_kara._dialogueTrigger.skipAnimation = true;
			_kara._dialogueTrigger.RemoteInteract();
		}

		protected override Day DoNextDay() { return _nextDay; }

		#region Opening Conversation
		/// <summary>
		/// Public relay with optional debug logging; the same pattern repeats for each step below.
		/// </summary>
		public void OpeningConversation() {
			if(DayManager.showDebug)
			{
				Debug.Log("Calling: A5/D1/OpeningConversation");
			}

			s_instance.DoOpeningConversation();
		}

		/// <summary>
		/// Console entry: args are ignored, and it returns the step name.
		/// </summary>
		public static string DebugOpeningConversation(params string[] args)
		{
			s_instance.OpeningConversation();

			return "OpeningConversation";
		}

		void DoOpeningConversation()
		{
			StartCoroutine(DelayOpeningConversation());
		}

		IEnumerator DelayOpeningConversation()
		{
			// Counts 0.25 seconds of unscaled time, so the delay still elapses when the time scale
			// is 0.
			for(float t = 0.0f; t < 0.25f; t += Time.unscaledDeltaTime)
				yield return null;

			_kara._dialogueTrigger.skipAnimation = true;
			_kara._dialogueTrigger.RemoteInteract();
		}
		#endregion

		#region Prime Pyre
		public void PrimePyre()
		{
			if(DayManager.showDebug)
			{
				Debug.Log("Calling: A5/D1/PrimePyre");
			}
			s_instance.DoPrimePyre();
		}

		public static string DebugPrimePyre(params string[] args)
		{
			s_instance.PrimePyre();

			return "PrimePyre";
		}

		void DoPrimePyre()
		{
			StartCoroutine(DelayedPrimePyre());
		}

		/// <summary>
		/// Waits a frame, then whites out the screen while Kara is moved to the pyre, writes stage
		/// 2 and enables the pyre conversation trigger.
		/// </summary>
		IEnumerator DelayedPrimePyre()
		{
			yield return null;

			PlayerProxy.cameraProxy.Whiteout();

			_kara.SetLocation(_karaPyreLocation);
			PixelCrushers.DialogueSystem.DialogueLua.SetVariable(_karaConversationVar, 2);

			_karaPyreTrigger.SetActive(true);
		}
		#endregion

		public void PyreConversation() { s_instance.DoPyreConversation(); }

		void DoPyreConversation()
		{
			_kara._dialogueTrigger.skipAnimation = true;
			_kara._dialogueTrigger.RemoteInteract();
		}

		#region The Animation!
		public void PyreAnimation() { s_instance.DoPyreAnimation(); }

		void DoPyreAnimation()
		{
			StartCoroutine(StartPyreAnimation());
		}

		/// <summary>
		/// Hides the crosshair and Kara, freezes the player and enables the pyre animator; each
		/// WaitForPyreAnimation callback fires the next numbered trigger, 2 through 6, and PyreEnd
		/// hands over to the pre-doom dialogue.
		/// </summary>
		IEnumerator StartPyreAnimation()
		{
			yield return null;
			Crosshair.Hide();
			_kara.SetActive(false);

			PlayerProxy.cameraProxy.Whiteout();

			PlayerProxy.motor.freeze = true;
			_pyreAnimator.enabled = true;
			StartCoroutine(WaitForPyreAnimation(Pyre2));
		}

		void Pyre2()
		{
			_pyreAnimator.SetTrigger("2");
			StartCoroutine(WaitForPyreAnimation(Pyre3));
		}

		void Pyre3()
		{
			_pyreAnimator.SetTrigger("3");
			StartCoroutine(WaitForPyreAnimation(Pyre4));
		}

		void Pyre4()
		{
			_pyreAnimator.SetTrigger("4");
			StartCoroutine(WaitForPyreAnimation(Pyre5));
		}

		void Pyre5()
		{
			_pyreAnimator.SetTrigger("5");
			StartCoroutine(WaitForPyreAnimation(Pyre6));
		}

		void Pyre6()
		{
			_pyreAnimator.SetTrigger("6");
			StartCoroutine(WaitForPyreAnimation(PyreEnd));
		}

		/// <summary>
		/// Pins the camera one last time before the dialogue begins.
		/// </summary>
		void PyreEnd()
		{
			AttachPyreCamera();
			PreDoomDialogue();
		}

		/// <summary>
		/// Pins the camera to the mount before, during and after the wait, so it stays on the mount
		/// every frame; after one frame it polls layer 0 until normalizedTime reaches 1.0, then
		/// invokes the callback.
		/// </summary>
		IEnumerator WaitForPyreAnimation(System.Action callback)
		{
			AttachPyreCamera();
			yield return null;

			AttachPyreCamera();
			while(_pyreAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) {
				AttachPyreCamera();
				yield return null;
			}

			AttachPyreCamera();

			callback();
		}

		/// <summary>
		/// Copies the mount's world position and rotation onto the player camera.
		/// </summary>
		void AttachPyreCamera()
		{
			PlayerProxy.camera.transform.position = _pyreCameraMount.transform.position;
			PlayerProxy.camera.transform.rotation = _pyreCameraMount.transform.rotation;
		}
		#endregion

		#region Pre Doom Dialogue
		/// <summary>
		/// Reached both from PyreEnd and from the console.
		/// </summary>
		public void PreDoomDialogue()
		{
			if(DayManager.showDebug)
			{
				Debug.Log("Calling: A5/D1/PreDoomDialogue");
			}
			s_instance.DoPreDoomDialogue();
		}

		public static string DebugPreDoomDialogue(params string[] args)
		{
			s_instance.PreDoomDialogue();

			return "PreDoomDialogue";
		}

		void DoPreDoomDialogue()
		{
			PlayerProxy.cameraProxy.Whiteout();
			StartCoroutine(DelayPreDoomDialogue());
		}

		/// <summary>
		/// Kara is re-enabled before the one-frame wait; the player is then frozen and one more
		/// second of scaled time passes before stage 3 is written and the conversation opens.
		/// </summary>
		IEnumerator DelayPreDoomDialogue()
		{
			_kara.SetActive(true);
			yield return null;

			PlayerProxy.motor.freeze = true;

			for(float t = 0.0f; t < 1.0f; t += Time.deltaTime)
				yield return null;

			// The stage is written before the conversation is started.
			PixelCrushers.DialogueSystem.DialogueLua.SetVariable(_karaConversationVar, 3);
			_kara._dialogueTrigger.skipAnimation = true;
			_kara._dialogueTrigger.RemoteInteract();
		}
		#endregion

		#region Doom!
		public void Doom()
		{
			if(DayManager.showDebug)
			{
				Debug.Log("Calling: A5/D1/Doom");
			}
			s_instance.DoDoom();
		}

		public static string DebugDoom(params string[] args)
		{
			s_instance.Doom();

			return "Doom";
		}

		/// <summary>
		/// Switches to the doom state in one call: stage 4, camera on the pyre mount, aura and
		/// default effects container off, doom sky and setpiece on, then the doom sting;
		/// WaitForDoom finishes the sequence.
		/// </summary>
		void DoDoom()
		{
			PlayerProxy.cameraProxy.Whiteout();
			PixelCrushers.DialogueSystem.DialogueLua.SetVariable(_karaConversationVar, 4);

			AttachPyreCamera();

			PlayerProxy.motor.freeze = true;

			PlayerProxy.cameraProxy._aura.enabled = false;
			DefaultEffectsContainer.instance.gameObject.SetActive(false);

			RenderSettings.skybox = _doomSky;

			_doomSetpiece.SetActive(true);

			Stings.Play(Sting.A5D1Doom);

			StartCoroutine(WaitForDoom());
		}

		/// <summary>
		/// After a frame it hides the crosshair and Kara, re-pins the camera once, then polls the
		/// doom animator until layer 0 reaches 0.99 and calls PostDoom.
		/// </summary>
		IEnumerator WaitForDoom()
		{
			yield return null;
			Crosshair.Hide();

			AttachPyreCamera();
			PlayerProxy.motor.freeze = true;
			_kara.SetActive(false);

			while(_doomAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.99f)
				yield return null;

			PostDoom();
		}
		#endregion

		#region Post Doom
		public void PostDoom()
		{
			if(DayManager.showDebug)
			{
				Debug.Log("Calling: A5/D1/PostDoom");
			}
			s_instance.DoPostDoom();
		}

		static string DebugPostDoom(params string[] args)
		{
			s_instance.PostDoom();
			return "PostDoom";
		}

		/// <summary>
		/// Reverses the pre-doom hiding (mesh, avatar alpha, crosshair), unfreezes the player and
		/// moves player and Kara to their post-doom spots.
		/// </summary>
		void DoPostDoom()
		{
			_karaMesh.SetActive(true);
			DialogueCharacterAvatar.alpha = 1.0f;
			Crosshair.Show();

			PlayerProxy.cameraProxy.Whiteout();

			Stings.Play(Sting.A5D1PostDoom);

			// A solid colour clear means the skybox set earlier is no longer drawn.
			PlayerProxy.camera.clearFlags = CameraClearFlags.Color;
			PlayerProxy.camera.backgroundColor = Color.black;
			PlayerProxy.cameraProxy._aura.enabled = false;
			RenderSettings.ambientLight = Color.black;

			_doomSetpiece.SetActive(false);
			_postDoomLighting.SetActive(true);

			PlayerProxy.motor.freeze = false;
			PlayerProxy.motor.SetLocation(_playerPostDoomLocation);

			_kara.SetActive(true);
			_kara.SetLocation(_karaPostDoomLocation);

			PlayerProxy.cameraProxy._endingLight.enabled = true;
		}

		/// <summary>
		/// Writes stage 4, the same value DoDoom writes.
		/// </summary>
		void PostDoomDialogue()
		{
			PixelCrushers.DialogueSystem.DialogueLua.SetVariable(_karaConversationVar, 4);
		}
		#endregion

		#region Lobby Part II
		public void EndPostDoomConversation()
		{
			if (DayManager.showDebug)
			{
				Debug.Log("Calling: A5/D1/EndPostDoomConversation");
			}
			s_instance.DoEndPostDoomConversation();
		}

		public static string DebugEndPostDoomConversation(params string[] args)
		{
			s_instance.EndPostDoomConversation();

			return "EndPostDoomConversation";
		}
		
		/// <summary>
		/// Goes straight to LobbyRelocate, which logs its own call as well.
		/// </summary>
		void DoEndPostDoomConversation()
		{
			LobbyRelocate();
        }

		public void LobbyRelocate()
		{
			if (DayManager.showDebug)
			{
				Debug.Log("Calling: A5/D1/LobbyRelocate");
			}
			s_instance.DoLobbyRelocate();
		}

		public static string DebugLobbyRelocate(params string[] args)
		{
			s_instance.LobbyRelocate();

			return "LobbyRelocate";
		}

		/// <summary>
		/// Only Kara is moved; the whiteout covers the change, stage 5 is written, the carpark
		/// doors are swapped to open and the end-day trigger is armed.
		/// </summary>
		void DoLobbyRelocate()
		{
			_kara.SetLocation(_karaLobbyRelocate);

			PlayerProxy.cameraProxy.Whiteout();
			PixelCrushers.DialogueSystem.DialogueLua.SetVariable(_karaConversationVar, 5);

			_oldCarparkDoors.SetActive(false);
			_carparkDoorsOpen.SetActive(true);
			_endDayTrigger.SetActive(true);
		}

		/// <summary>
		/// Holds the blackout at full weight for _lobbyBlackoutTime seconds, then ramps the weight
		/// from 1 to 0; at 60 fps with a fade time of 0.25, t grows about 0.067 a frame, so the
		/// fade lasts about 15 frames before Kara's conversation opens.
		/// </summary>
		IEnumerator DelayLobbyConversation()
		{
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = true;
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = 1.0f;

			// wait...
			for(float t = 0.0f; t < _lobbyBlackoutTime; t += Time.deltaTime)
				yield return null;

			// fade back in
			for(float t = 0.0f; t < 1.0f; t += Time.deltaTime / _lobbyFadeTime)
			{
				PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = 1.0f - t;
				yield return null;
			}

			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = false;
			_kara._dialogueTrigger.RemoteInteract();
		}
		#endregion

		#region End Day
		public void EndDay()
		{
			if (DayManager.showDebug)
			{
				Debug.Log("Calling: A5/D1/EndDay");
			}
			s_instance.DoEndDay();
		}

		public static string DebugEndDay(params string[] args)
		{
			s_instance.EndDay();

			return "EndDay";
		}

		/// <summary>
		/// Stops the post-doom sting before control passes to DayManager.
		/// </summary>
		void DoEndDay()
		{
			Stings.Stop(Sting.A5D1PostDoom);
			DayManager.EndDay();
		}
		#endregion

        /// <summary>
        /// Runs base cleanup, then shows Kara's mesh again so it is not left hidden if the day
        /// closes before DoPostDoom.
        /// </summary>
        public override void CloseDay()
        {
			base.CloseDay();
			_karaMesh.SetActive(true);
        }

		#region _DEBUG
		// this needs to bind in all the _DEBUG calls from above
		[RuntimeInitializeOnLoadMethod]
		public static void RegisterDebug()
		{
			// The attribute makes Unity call this at load without any instance; the registered
			// commands use s_instance, so they need the day initialized first.
			var repo = ConsoleCommandsRepository.Instance;

			repo.RegisterCommand("Day.A5D1.OpeningConversation", DebugOpeningConversation);
			repo.RegisterCommand("Day.A5D1.PrimePyre", DebugPrimePyre);
			repo.RegisterCommand("Day.A5D1.PreDoomDialogue", DebugPreDoomDialogue);
			repo.RegisterCommand("Day.A5D1.Doom", DebugDoom);
			repo.RegisterCommand("Day.A5D1.PostDoom", DebugPostDoom);
			repo.RegisterCommand("Day.A5D1.EndPostDoomConversation", DebugEndPostDoomConversation);
			repo.RegisterCommand("Day.A5D1.LobbyRelocate", DebugLobbyRelocate);
			repo.RegisterCommand("Day.A5D1.EndDay", DebugEndDay);
		}
		#endregion
	}
}
