/*
 * Scripts one game day as a chain of story beats: initialization places the NPCs, items, sounds
 * and lights, and the wake-up camera animation starts _kara's first conversation. Each later beat
 * goes in through a public method that forwards to a private Do method on the static s_instance.
 * The static Debug methods, registered as console commands, take the same path. Steps that must
 * wait for a frame, a few seconds or a camera animation go through coroutines or callbacks. The
 * day ends by EnterGovernorAnimation calling EndDay or by GoToParty, and the m_goToParty flag
 * written in DoEndDay decides which Day DoNextDay returns.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using AM.Audio;
using AM.Bespoke;
using System.Collections;

namespace AM.DaySystem {
	public class DayA4D1 : Day {

		/// <summary>
		/// Set in DoInitializeDay. Every public entry and console command dereferences it, so none
		/// of them may run before this day has initialized.
		/// </summary>
		static DayA4D1 s_instance;

		// ----- Day ----- //
		[Header("Overheads")]
		public Day _nextDay;
		public DayItem _ledger;			// Important piece - Ledger
		public DayItem _lobbyJumps;		// Kara jumps (Ladder -> Globe)
		public DayItem _lobbyTentacles; // Tentacles in lobby
		public Interactives.InteractiveMap _map;
		public Transform _wakeupMount;
		[Space]
		public Day _partyDay;

		// ----- NPCs - Kara ----- //
		[Header("NPCs - Kara")]
		public DayItemNPC _kara;                // Kara
		public Transform _karaSpawn;            // Location to when entering the room
		public string _karaVillaConversation;   // Talk about the huge villa
		public string _karaVillaAnimation;		// Animation to talk about the huge villa
		[Space]
		public Transform _karaMSpaceLocation;   // Location to meet Kara in M-Space
		public string _karaMSpaceAnimation;     // Animation - pondering
		public string _karaMSpaceDialogue;      // Pondering dialogue
		[Space]
		public Transform _karaConciergeLocation;   // Location to meet Kara at the concierge
		public string _karaConciergeAnimation;     // Animation at the concierge
		public string _karaConciergeConversation;      // Conversation at the concierge

		// ----- NPCs - Betty ----- //
		[Header("NPCs - Betty")]
		public DayItemNPC _betty;           // Betty
		public Transform _bettySpawn;       // Spawn to tell the player 'doors are closed, AM looks weird'
		public string _bettyAnimation;		// Animation - Shrug + AM looks weird
		public string _bettyConversation;   // Dialogue - AM Weird
		[Header("Conversation Fade")]
		public float _conversationFadeTime;		// How long to fade from black before a conversation?

		// ----- Governor Door ----- //
		[Header("Governor Door")]
		public DayItem _ritual;                 // Ritual machine running in the basement
		public Transform _governorRelocation;   // Location for the player to arrive at when outside the Governor's room
		public DayItem _governorDoor;           // The opening door to the Governor's room
		public DayItem _oldGovernorDoor;        // The original Governor's door
		public DayItem _oldGovernorJumpTrigger; // Second trigger field to Governor's jump
		public DayItem _governorJumpTrigger;    // Trigger field to Governor's jump
		public DayItem _karaGovernorConversationTrigger;  // Trigger the conversation regarding the Governor
		public float _karaGovernorConversationDelay = 1f; // How long should we wait after entering the room to trigger the conversation?

		// ----- Enter Governor ----- //
		[Header("Enter Governor")]
		public Transform _karaGovernorRelocate;         // Location for Kara to wait within the Governor's room
		public Transform _karaGovernorRelocate2;        // Location for Kara to wait within the Governor's room
		public string _karaGovernorAnimation;           // Animation to inspect Governor
		public string _karaGovernorConversation;        // Conversation inspect Governor

		// ----- Governor Room ----- //
		[Header("Governor Room")]
		public DayItem _governor;						// The Governor statue itself
		public Animator _governorAnimator;				// Governor's animation controller
		public PostProcessingPassthrough _governorPostFXPassthrough; // Post-FX controller
		public DayItem _mercuryDroplets;				// Mercury droplet particles
		public DayItem _mercuryOrbit;					// Mercury orbit shudder
		public Transform _playerGovernorShudderRelocate;    // Relocation for player after approaching Governor

		public DayItem _governorApproachTrigger;        // Approach Governor room trigger
		public DayItem _governorShudderTrigger;         // Begin Shudder trigger
		public DayItem _governorEnterTrigger;           // Enter Governor trigger

		// ----- Governor Enter Animation ----- //
		[Header("Governor Enter Animation")]
		public float _enterTime;                    // mspace/wspace -> end
		/// <summary>
		/// How far short of _enterTarget the slide stops, measured along the line from the player's
		/// starting point.
		/// </summary>
		public float _enterDistance;                // How close to the Governor's transform?
		public Transform _enterTarget;				// Target the player moves towards

		// ----- Private vars ----- //
		const string KARA_GOV_STATE = "A4/D1/EnterGovernor";
		const string DOOR_VAR = "Global/Doors";
		/// <summary>
		/// Route out of the day. DoEndDay writes it and DoNextDay reads it, and false sends play to
		/// _nextDay.
		/// </summary>
		bool m_goToParty = false;

		// ----- Dead Harold ----- //
		[Header("Dead Harold")]
		public DayItem _deadHarold;
		public DayItem _acknowledgeHaroldTrigger;
		public DayItem _spotlightTriggers;
		public DayItem _additionalSpotlightTrigger;
		public DayItem _spotlight;
		public DynamicLight _spotlightLight;
		public DayItem _haroldBook;
		[Space]
		public Transform _bettyRelocateSeat;
		public string _bettySeatAnimation;
		public string _bettySeatConversation;
		[Space]
		public string _karaDeadHaroldConversation;
		[Space]
		public DayItem _sequenceTrigger;
		public DayItem _flits;
		public A4D1Flits _flitSetpiece;
		public DayItem _deadBunk;
		public DayItem _deadSylvia;
		public DayItem _bodiesMotif;
		public DayItem _poolBlood;
		public DayItem _lobbyBlood;
		public Transform _karaBunkSpawn;
		public Transform _karaSylviaSpawn;
		public string _karaPoolConversation;
		public string _karaPoolAnimation;
		public DynamicLight _stageTruss;

		// ----- Daybase ----- //
		protected override void DoInitializeDay() {
			// Override jump to previous day?
			DayManager.jumpDay = true;
			// Must be assigned before anything calls the static entry points, which all go through
			// s_instance.
			s_instance = this;

			// The map needs garbage ID removal, so just refresh
			_map.Refresh();

			// Set the player's position to our original spawn position
			PlayerProxy.motor.SetLocation(_playerSpawn);

			// Enable any overheads
			_lobbyJumps.SetActive(true);
			// _kara starts at _karaSpawn holding the villa conversation, which KaraOPConversation
			// fires after the wake-up animation.
			_kara.Set(_karaSpawn, _karaVillaConversation, _karaVillaAnimation);
			// Sets the Dialogue System Lua variable named by DOOR_VAR to true, where conversations
			// can read it.
			DialogueLua.SetVariable(DOOR_VAR, true);
			_governorDoor.SetActive(true);
			_ledger.SetActive(true);
			_lobbyTentacles.SetActive(true);

			// Sound
			Stings.Play(Sting.A4D1TentacleBoomers);

			// Set the lights correctly
			ConciergeLights.instance.SetActive(true);

			// Do not move the player
			PlayerProxy.motor.freeze = true;
		}

		protected override void DoStartDay() {
			base.DoStartDay();
			// Freeze is set again after base.DoStartDay so the player stays held during the
			// wake-up animation, whatever the base call changed.
			PlayerProxy.motor.freeze = true;

			// Set camera location
			PlayerProxy.camera.transform.position = _wakeupMount.position;
			PlayerProxy.camera.transform.rotation = _wakeupMount.rotation;

			// KaraOPConversation is passed as the callback, so the first conversation starts only
			// when the wake-up animation calls back.
			PlayerProxy.cameraProxy.WakeupAnim(KaraOPConversation);
		}

		/// <summary>
		/// Starts whatever conversation _kara currently holds, setting skipAnimation on her trigger
		/// before the remote interaction.
		/// </summary>
		void KaraOPConversation() {
			_kara._dialogueTrigger.skipAnimation = true;
			_kara._dialogueTrigger.RemoteInteract();
		}

		/// <summary>
		/// Returns _partyDay only when the day ended through GoToParty. In every other case it
		/// returns _nextDay.
		/// </summary>
		protected override Day DoNextDay() {
			if (m_goToParty) {
				return _partyDay;
			}
			return _nextDay;
		}

		/// <summary>
		/// Calls through s_instance rather than this, so the initialized day does the work
		/// whichever instance receives the call.
		/// </summary>
		public void FadeToConversation() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A4/D1/FadeToConversation");
			}

			s_instance.DoFadeToConversation();
		}

		/// <summary>
		/// Console handler. The args are ignored, and the returned string is what the handler gives
		/// back to the console.
		/// </summary>
		static string DebugFadeToConversation(params string[] args) {
			s_instance.FadeToConversation();
			return "FadeToConversation";
		}

		void DoFadeToConversation() {
			PlayerProxy.motor.freeze = true;
			StartCoroutine(AnimateConversationFade());
		}

		/// <summary>
		/// Fades the blackout weight from 1 to 0 over _conversationFadeTime seconds. With a fade
		/// time of 2 at 60 frames per second, t grows by about 0.0083 a frame and reaches 1 after
		/// about 120 frames.
		/// </summary>
		IEnumerator AnimateConversationFade() {
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = true;

			float t = 0f;
			while (t < 1f) {
				PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = 1f - t;
				yield return null;

				t += Time.deltaTime / _conversationFadeTime;
			}
			// The blackout is disabled only after the loop, so the conversation starts once the
			// fade has finished.
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = false;
			_kara._dialogueTrigger.RemoteInteract();
		}

		public void KaraToMSpace() {
			s_instance.DoKaraToMSpace();
		}

		static string DebugKaraToMSpace(params string[] args) {
			s_instance.KaraToMSpace();
			return "Kara to MSpace";
		}

		void DoKaraToMSpace() {
			StartCoroutine(DelayKaraToMSpace());
		}

		/// <summary>
		/// Waits one frame before moving _kara, so the change happens after the frame in which
		/// KaraToMSpace was called.
		/// </summary>
		IEnumerator DelayKaraToMSpace() {
			yield return null;
			_kara.Set(_karaMSpaceLocation, _karaMSpaceDialogue, _karaMSpaceAnimation);
		}

		public void JumpToLobby() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A4/D1/JumpToLobby");
			}
			s_instance.DoJumpToLobby();
		}

		static string DebugJumpToLobby(params string[] args) {
			s_instance.JumpToLobby();
			return "JumpToLobby";
		}

		void DoJumpToLobby() {
			StartCoroutine(DelayJumpToLobby());
		}

		/// <summary>
		/// Deferred by one frame like the other Delay coroutines, then moves both NPCs, flips the
		/// camera and starts the Harold search in the same step.
		/// </summary>
		IEnumerator DelayJumpToLobby() {
			yield return null;

			// Set Kara down and spawn Betty
			_kara.Set(_karaConciergeLocation, _karaConciergeConversation, _karaConciergeAnimation);
			_betty.Set(_bettySpawn, _bettyConversation, _bettyAnimation);

			// Animate/Flip the camera down to Betty
			PlayerProxy.cameraProxy.AnimateGeneric();

			// Harold
			BeginLookForHarold();
		}

		public void BeginLookForHarold() {
			s_instance.DoBeginLookForHarold();
		}

		static string DebugBeginLookForHarold(params string[] args) {
			s_instance.BeginLookForHarold();
			return "BeginLookForHarold";
		}

		/// <summary>
		/// Activates the Harold search set: body, acknowledgement trigger, spotlight triggers, book
		/// and flits. DoShowSpotlight and DoFindDeadHarold later switch some of these triggers off.
		/// </summary>
		void DoBeginLookForHarold() {
			_deadHarold.SetActive(true);
			_acknowledgeHaroldTrigger.SetActive(true);
			_spotlightTriggers.SetActive(true);
			_haroldBook.SetActive(true);
			_flits.SetActive(true);
		}

		public void ShowSpotlight() {
			s_instance.DoShowSpotlight();
		}

		/// <summary>
		/// Shows the spotlight and its light, and disables both the main spotlight triggers and the
		/// extra trigger armed by PrimeAdditionalSpotlightTrigger.
		/// </summary>
		void DoShowSpotlight() {
			_spotlight.SetActive(true);
			_spotlightLight.SetActive(true, true);
			_spotlightTriggers.SetActive(false);
			_additionalSpotlightTrigger.SetActive(false);
		}

		public void PrimeAdditionalSpotlightTrigger() {
			s_instance.DoPrimeAdditionalSpotlightTrigger();
		}

		void DoPrimeAdditionalSpotlightTrigger() {
			_additionalSpotlightTrigger.SetActive(true);
		}

		public void FindDeadHarold() {
			s_instance.DoFindDeadHarold();
		}

		void DoFindDeadHarold() {
			// Sound
			Stings.Play(Sting.A4D1FindHarold);
			
			// The acknowledgement trigger is switched off, _betty is moved to the seat, and only
			// _kara's conversation is swapped, leaving her where she stands.
			_acknowledgeHaroldTrigger.SetActive(false);
			_betty.Set(_bettyRelocateSeat, _bettySeatConversation, _bettySeatAnimation);
			_kara.SetConversation(_karaDeadHaroldConversation);
		}

		public void PrimeSequencedFlits() {
			s_instance.DoPrimeSequencedFlits();
		}

		void DoPrimeSequencedFlits() {
			_sequenceTrigger.SetActive(true);
		}

		public void BeginFlitSequence() {
			s_instance.DoBeginFlitSequence();
		}

		static string DebugBeginFlitSequence(params string[] args) {
			s_instance.BeginFlitSequence();
			return "Begin Flits";
		}

		/// <summary>
		/// BeginPool runs first, so the bodies and blood are active before the sting plays and the
		/// flit setpiece's onSequence flag is set.
		/// </summary>
		void DoBeginFlitSequence() {
			BeginPool();

			// Sound
			Stings.Play(Sting.A4D1PoolFlitStart);

			_flitSetpiece.onSequence = true;
		}

		public void GoToParty() {
			s_instance.DoGoToParty();
		}

		void DoGoToParty() {
			StartCoroutine(DelayGoToParty());
		}

		/// <summary>
		/// One frame later it ends the day with party set to true, so DoNextDay returns _partyDay.
		/// </summary>
		IEnumerator DelayGoToParty() {
			yield return null;
			DoEndDay(true);
		}

		public void BeginPool() {
			s_instance.DoBeginPool();
		}

		void DoBeginPool() {
			// _stageTruss is switched on here and switched off again by DoMoveToGovernor and
			// CloseDay.
			_stageTruss.SetActive(true, false);
			_deadBunk.SetActive(true);
			_deadSylvia.SetActive(true);
			_bodiesMotif.SetActive(true);
			_poolBlood.SetActive(true);
			_lobbyBlood.SetActive(true);
		}

		public void BunkInteract() {
			s_instance.DoBunkInteract();
		}

		/// <summary>
		/// Both body interactions play the same sting and give _kara the pool conversation. They
		/// differ only in the spawn point she is moved to.
		/// </summary>
		void DoBunkInteract() {
			// Sound
			Stings.Play(Sting.A4D1KaraBodyAppear);

			// Set
			_kara.Set(_karaSylviaSpawn, _karaPoolConversation, _karaPoolAnimation);

			// Kara conversation
			StartCoroutine(DelayKaraConversationPool());
		}

		public void SylviaInteract() {
			s_instance.DoSylviaInteract();
		}

		void DoSylviaInteract() {
			// Sound
			Stings.Play(Sting.A4D1KaraBodyAppear);

			// Set
			_kara.Set(_karaBunkSpawn, _karaPoolConversation, _karaPoolAnimation);

			// Kara conversation
			StartCoroutine(DelayKaraConversationPool());
		}

		/// <summary>
		/// Waits two frames after _kara.Set before starting the conversation remotely, so it begins
		/// two frames after the new conversation was assigned.
		/// </summary>
		IEnumerator DelayKaraConversationPool() {
			yield return null;
			yield return null;
			_kara._dialogueTrigger.RemoteInteract();
		}

		public void MoveToGovernor() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A4/D1/MoveToGovernor");
			}
			s_instance.DoMoveToGovernor();
		}

		static string DebugMoveToGovernor(params string[] args) {
			s_instance.MoveToGovernor();
			return "MoveToGovernor";
		}

		void DoMoveToGovernor() {
			_stageTruss.SetActive(false, false);

			// Sound
			Stings.Play(Sting.A4D1RitualThrob);
			_ritual.SetActive(true);

			// DelayMoveToGovernor is the camera animation's callback, so the player and _kara are
			// moved only when the animation calls back.
			PlayerProxy.cameraProxy.AnimateGeneric(DelayMoveToGovernor);
		}

		void DelayMoveToGovernor() {
			_kara.Set(_karaGovernorRelocate, _karaGovernorConversation, _karaGovernorAnimation);
			PlayerProxy.motor.SetLocation(_governorRelocation);
			
			// Arms the trigger for the Governor conversation, then shows the Governor statue.
			_karaGovernorConversationTrigger.SetActive(true);
			
			_governor.SetActive(true);
		}

		public void KaraGovernorConversation() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A4/D1/KaraGovernorConversation");
			}
			s_instance.DoKaraGovernorConversation();
		}

		static string DebugKaraGovernorConversation(params string[] args) {
			s_instance.KaraGovernorConversation();
			return "KaraGovernorConversation";
		}

		void DoKaraGovernorConversation() {
			_kara._dialogueTrigger.RemoteInteract();
		}

		public void OnOpenGovernorDoor() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A4/D1/OnOpenGovernorDoor");
			}
			s_instance.DoOnOpenGovernorDoor();
		}

		static string DebugOnOpenGovernorDoor(params string[] args) {
			s_instance.DoOnOpenGovernorDoor();
			return "OnOpenGovernorDoor";
		}

		/// <summary>
		/// Enables the Governor animator, replaces the old jump trigger with the new one, and marks
		/// KARA_GOV_STATE active.
		/// </summary>
		void DoOnOpenGovernorDoor() {
			_governorAnimator.enabled = true;
			_oldGovernorJumpTrigger.SetActive(false);
			_governorJumpTrigger.SetActive(true);
			
			QuestLog.SetQuestState(KARA_GOV_STATE, QuestState.Active);
			
			// Sound
			Stings.Play(Sting.A4D1GovOpenDoor);
		}

		public void JumpToGovernorRoom() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A4/D1/JumpToGovernorRoom");
			}
			s_instance.DoJumpToGovernorRoom();
		}

		static string DebugJumpToGovernorRoom(params string[] args) {
			s_instance.JumpToGovernorRoom();
			return "JumpToGovernorRoom";
		}

		/// <summary>
		/// Stops the ritual, restores the old door over the opening one, completes the quest, moves
		/// _kara to her second spot and arms the approach trigger before the delayed conversation.
		/// </summary>
		void DoJumpToGovernorRoom() {
			// Sound
			Stings.Stop(Sting.A4D1RitualThrob);
			_ritual.SetActive(false);
			
			_oldGovernorDoor.SetActive(true);
			_governorDoor.SetActive(false);
			_governorJumpTrigger.SetActive(false);
			QuestLog.SetQuestState(KARA_GOV_STATE, QuestState.Success);
			
			_kara.Set(_karaGovernorRelocate2, _karaGovernorConversation, _karaGovernorAnimation);
			
			_governorApproachTrigger.SetActive(true);

			// Sound
			Stings.Play(Sting.A4D1GovEnterRoom);

			// Fire conversation
			StartCoroutine(DelayKaraGovernorConversation());
		}

		/// <summary>
		/// The player is unfrozen first, then the coroutine waits _karaGovernorConversationDelay
		/// seconds. The default of 1 at 60 frames per second is about 60 frames, and a delay of
		/// zero or less skips the wait.
		/// </summary>
		IEnumerator DelayKaraGovernorConversation() {
			PlayerProxy.motor.freeze = false;

			float t = 0f;
			while (t < _karaGovernorConversationDelay) {
				yield return null;
				t += Time.deltaTime;
			}

			_kara._dialogueTrigger.RemoteInteract();
		}

		public void ApproachGovernor() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A4/D1/ApproachGovernor");
			}
			s_instance.DoApproachGovernor();
		}

		static string DebugApproachGovernor(params string[] args) {
			s_instance.ApproachGovernor();
			return "ApproachGovernor";
		}

		/// <summary>
		/// Hides _kara, swaps the approach trigger for the shudder trigger, starts the mercury
		/// droplets and plays the approach sting, which DoEndDay stops.
		/// </summary>
		void DoApproachGovernor() {
			_governorApproachTrigger.SetActive(false);
			_mercuryDroplets.SetActive(true);
			_kara.SetActive(false);
			_governorShudderTrigger.SetActive(true);

			// Sound
			Stings.Play(Sting.A4D1GovApproach);
		}

		public void Shudder() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A4/D1/Shudder");
			}
			s_instance.DoShudder();
		}

		static string DebugShudder(params string[] args) {
			s_instance.Shudder();
			return "Shudder";
		}

		void DoShudder() {
			// The shudder itself runs in ShudderCallback, once the camera animation calls back.
			PlayerProxy.cameraProxy.AnimateGeneric(ShudderCallback);
		}

		public void ShudderCallback() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A4/D1/ShudderCallback");
			}
			s_instance.DoShudderCallback();
		}

		static string DebugShudderCallback(params string[] args) {
			s_instance.ShudderCallback();
			return "ShudderCallback";
		}

		/// <summary>
		/// Starts the mercury orbit, moves the player to the shudder spot, sets the GoFast trigger
		/// and enables the post-FX passthrough before the enter trigger is armed.
		/// </summary>
		void DoShudderCallback() {
			_mercuryOrbit.SetActive(true);
			PlayerProxy.motor.SetLocation(_playerGovernorShudderRelocate);
			_governorAnimator.SetTrigger("GoFast");
			_governorPostFXPassthrough.enabled = true;

			// Sound
			Stings.Play(Sting.A4D1GovShudder);

			StartCoroutine(DelayedShudderTriggerSpawn());
		}

		/// <summary>
		/// Waits at least a quarter second before arming the enter trigger. The counter adds
		/// deltaTime after each frame, so at 60 frames per second this is about 15 frames.
		/// </summary>
		IEnumerator DelayedShudderTriggerSpawn() {
			float t = 0f;
			while (t < 0.25f) {
				yield return null;
				t += Time.deltaTime;
			}
			_governorEnterTrigger.SetActive(true);
		}

		public void EnterGovernor() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A4/D1/EnterGovernor");
			}
			s_instance.DoEnterGovernor();
		}

		static string DebugEnterGovernor(params string[] args) {
			s_instance.EnterGovernor();
			return "EnterGovernor";
		}

		void DoEnterGovernor() {
			// Animate
			StartCoroutine(EnterGovernorAnimation());
		}

		IEnumerator EnterGovernorAnimation() {
			PlayerProxy.motor.freeze = true;

			// The start is read once, so the slide is a straight line from where the player stood
			// when the coroutine began. If start equals the target, Vector3.Normalize returns zero
			// and the end point is the target itself.
			Vector3 start = PlayerProxy.motor.transform.position;
			// The end point is _enterDistance short of _enterTarget on the line from the start. E.g.
			// start (0,0,0), target (0,0,5) and distance 1 give end (0,0,4).
			Vector3 end = _enterTarget.position - Vector3.Normalize(_enterTarget.position - start) * _enterDistance;

			// Sound
			Stings.Play(Sting.A4D1GovEnterGovernor);

			// t grows by deltaTime / _enterTime each frame. With _enterTime 2 it reaches 1 after
			// about 2 seconds. The position is set before each yield, and EndDay runs as soon as t
			// reaches 1.
			float t = 0f;
			while (t < 1f) {
				PlayerProxy.motor.transform.position = Vector3.Lerp(start, end, t);
				yield return null;

				t += Time.deltaTime / _enterTime;
			}

			// Ends the day without the party flag, so DoNextDay returns _nextDay.
			EndDay();
		}

		public void EndDay() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A4/D1/EndDay");
			}
			s_instance.DoEndDay();
		}

		static string DebugEndDay(params string[] args) {
			s_instance.EndDay();
			return "EndDay";
		}

		/// <summary>
		/// party defaults to false, so EndDay leads to _nextDay and only DelayGoToParty passes
		/// true. The flag and the sting stops come before DayManager.EndDay is called.
		/// </summary>
		void DoEndDay(bool party = false) {
			m_goToParty = party;

			Stings.Stop(Sting.A4D1TentacleBoomers);
			Stings.Stop(Sting.A4D1GovApproach);
			Stings.Stop(Sting.A4D1GovShudder);
			DayManager.EndDay();
		}

		public override void CloseDay() {
			base.CloseDay();
			// Switches the truss off when the day closes, whichever route ended it.
			_stageTruss.SetActive(false, false);
		}

		/// <summary>
		/// Runs once at load, before any day has initialized. The registered commands call through
		/// s_instance, so they only work after this day's DoInitializeDay has run.
		/// </summary>
		[RuntimeInitializeOnLoadMethod]
		public static void RegisterDebug() {
			var instance = ConsoleCommandsRepository.Instance;

			instance.RegisterCommand("Day.A4D1.FadeToConversation", DebugFadeToConversation);
			instance.RegisterCommand("Day.A4D1.KaraToMSpace", DebugKaraToMSpace);
			instance.RegisterCommand("Day.A4D1.JumpToLobby", DebugJumpToLobby);
			instance.RegisterCommand("Day.A4D1.BeginFlits", DebugBeginFlitSequence);
			instance.RegisterCommand("Day.A4D1.MoveToGovernor", DebugMoveToGovernor);
			instance.RegisterCommand("Day.A4D1.KaraGovernorConversation", DebugKaraGovernorConversation);
			instance.RegisterCommand("Day.A4D1.BeginLookForHarold", DebugBeginLookForHarold);
			instance.RegisterCommand("Day.A4D1.OnOpenGovernorDoor", DebugOnOpenGovernorDoor);
			instance.RegisterCommand("Day.A4D1.JumpToGovernorRoom", DebugJumpToGovernorRoom);
			instance.RegisterCommand("Day.A4D1.ApproachGovernor", DebugApproachGovernor);
			instance.RegisterCommand("Day.A4D1.Shudder", DebugShudder);
			instance.RegisterCommand("Day.A4D1.ShudderCallback", DebugShudderCallback);
			instance.RegisterCommand("Day.A4D1.EnterGovernor", DebugEnterGovernor);
			instance.RegisterCommand("Day.A4D1.EndDay", DebugEndDay);
		}
	}
}
