/*
 * Scripts one day of play as a chain of scene steps. It opens with a handbag, moves to Sylvia's
 * timed elevator entrance among salt piles, then a concierge scene where four characters' ledgers
 * and luggage build up, then an aftermath with a revolver and keycard, and ends with a carpark
 * door and tentacles that call DayManager.EndDay. Each step is a public method that logs when
 * DayManager.showDebug is set and forwards to a private Do method on the static s_instance, and
 * each also has a static console command registered at load. Steps hand control to each other
 * through camera animation callbacks and coroutines, freezing and unfreezing the player's motor
 * along the way. The state shared between steps is the current LedgerInteractive, four
 * per-character luggage counters and a once-only music flag.
 */
using UnityEngine;

using System.Collections;

using AM.Audio;

using AM.Bespoke;

using AM.Interactives;

using PixelCrushers.DialogueSystem;

namespace AM.DaySystem {

	/// <summary>
	/// Its scene objects are public fields filled in the Unity inspector, and the methods below use
	/// them without null checks, so every field a step touches must be assigned.
	/// </summary>
	public class DayA2D4 : Day {

		// Singleton instance.
		private static DayA2D4 s_instance;

		// Overheads.
		[Header("Overheads")]
		public Day _nextDay =null;
		/// <summary>
		/// Activated once at initialisation; nothing below turns it off again.
		/// </summary>
		public DayItem _lobbyJumps =null;
		public InteractiveMap _map =null;
		/// <summary>
		/// Seconds OnLedger waits before starting a character's ledger dialogue when the ledger is
		/// reached through a trigger; the ledger that follows Sylvia's entrance uses a computed
		/// delay instead.
		/// </summary>
		public float _ledgerDelayTime = 0.75f;

		// NPCs.
		[Header("Harold")]
		public DayItemNPC _harold =null;
		/// <summary>
		/// Animation and conversation names passed to DayItemNPC.Set whenever the character is
		/// placed at its concierge spot; the other three characters' pairs below work the same way.
		/// </summary>
		public string _haroldAnimation =null;
		public string _haroldConversation =null;
		[Header("Betty")]
		public DayItemNPC _betty =null;
		public string _bettyAnimation =null;
		public string _bettyConversation =null;
		[Header("Bunk")]
		public DayItemNPC _bunk =null;
		public string _bunkAnimation =null;
		public string _bunkConversation =null;
		/// <summary>
		/// Animation Bunk switches to in DoConciergeArgument, which runs when Sylvia's fourth
		/// luggage item appears.
		/// </summary>
		public string _bunkArgumentAnim = "Idle A";
		[Header("Sylvia")]
		public DayItemNPC _sylvia =null;
		public string _sylviaAnimation =null;
		public string _sylviaConversation =null;

		// Saltscape.
		[Header("Salt")]
		public DayItem _salt1;
		public DayItem _salt2;
		public DayItem _salt3;
		public DayItem _salt4;
		/// <summary>
		/// Shown by SpawnSaltTentacles, then hidden with its sting stopped when Sylvia's entrance
		/// ends.
		/// </summary>
		public DayItem _saltTentacles;
		public DayItem _tentacleTrigger;
		/// <summary>
		/// The four spots Sylvia jumps between during the entrance, one per timed stage, each
		/// paired with the light and salt item of the same number.
		/// </summary>
		public Transform _sylviaSalt1;
		public Transform _sylviaSalt2;
		public Transform _sylviaSalt3;
		public Transform _sylviaSalt4;
		/// <summary>
		/// Seconds the carpark door push takes in DoorSetpiece; a value of zero ends the push after
		/// its first frame.
		/// </summary>
		public float _doorPushTime = 0.25f;
		private Material _saltTentacleMaterial;

		// Lights.
		[Space]
		public DayItem _lightsHolder;
		/// <summary>
		/// Lit one at a time during the entrance: each stage lights its own light and turns the
		/// previous one off.
		/// </summary>
		public DynamicLight _sylviaLight1;
		public DynamicLight _sylviaLight2;
		public DynamicLight _sylviaLight3;
		public DynamicLight _sylviaLight4;

		// Elevator sequence.
		[Space]
		public DayItem _elevatorDoorL;
		/// <summary>
		/// The elevator door items are hidden and the elevator light shown for the entrance, then
		/// both are restored when it ends.
		/// </summary>
		public DayItem _elevatorDoorR;
		public DayItem _elevatorLight;

		// Concierge start.
		[Header("Concierge Sequence")]
		public DayItem _bodyColumn;
		public Transform _sylviaElevatorSpawn;
		/// <summary>
		/// Stage times in seconds, measured from the start of WaitForSylviaEnter: stages two to
		/// four and the end each wait until Time.time passes the start plus their value. With the
		/// defaults the stages fall at 1.866, 3.826 and 5.748 seconds and the scene ends at 8.076.
		/// Stage one runs as soon as the coroutine starts.
		/// </summary>
		public float _sylvia1;
		public float _sylvia2 = 1.866f;
		public float _sylvia3 = 3.826f;
		public float _sylvia4 = 5.748f;
		public float _sylvia5 = 8.076f;
		/// <summary>
		/// Seconds each SylviaBlackout takes to raise the blackout weight; zero makes each blackout
		/// last a single frame.
		/// </summary>
		public float _sylviaElevatorWait;

		// Conciege locations and triggers.
		[Space]
		public DayItem _conciergeCollision;
		[Space]
		public Transform _haroldConciergeSpawn;
		public Transform _bettyConciergeSpawn;
		public Transform _bunkConciergeSpawn;
		public Transform _sylviaConciergeSpawn;
		/// <summary>
		/// Spots Bunk and Sylvia move to for their argument.
		/// </summary>
		public Transform _bunkArgumentRelocate;
		public Transform _sylviaArgumentRelocate;
		[Space]
		public DayItem _haroldConciergeTrigger;
		public DayItem _bettyConciergeTrigger;
		public DayItem _bunkConciergeTrigger;
		public DayItem _sylviaConciergeTrigger;

		// Ledger items and their interactives.
		[Space]
		public DayItem _haroldLedger;
		public DayItem _bettyLedger;
		public DayItem _bunkLedger;
		public DayItem _sylviaLedger;
		public LedgerInteractive _haroldLedgerInteractive =null;
		public LedgerInteractive _bettyLedgerInteractive =null;
		public LedgerInteractive _bunkLedgerInteractive =null;
		public LedgerInteractive _sylviaLedgerInteractive =null;
		/// <summary>
		/// Interactive of the ledger DoLedger chose most recently, later driven by
		/// DelayLedgerInteract; it is null until the first ledger runs, in which case Sylvia's is
		/// used.
		/// </summary>
		private LedgerInteractive m_currentLedger =null;

		// Ledger and relocations.
		[Space]
		public Transform _playerHaroldRelocate;
		public Transform _playerBettyRelocate;
		public Transform _playerBunkRelocate;
		public Transform _playerSylviaRelocate;

		// First pile of luggage spawning.
		[Space]
		public DayItem _haroldLuggage1;
		public DayItem _haroldLuggage2;
		public DayItem _haroldLuggage3;
		public DayItem _bettyLuggage1;
		public DayItem _bettyLuggage2;
		public DayItem _bettyLuggage3;
		public DayItem _bunkLuggage1;
		public DayItem _bunkLuggage2;
		public DayItem _bunkLuggage3;
		public DayItem _bunkLuggage4;
		public DayItem _sylviaLuggage1;
		public DayItem _sylviaLuggage2;
		public DayItem _sylviaLuggage3;
		public DayItem _sylviaLuggage4;
		/// <summary>
		/// Count of luggage calls for each character. The first call reveals item one, and calls
		/// past the last item change nothing; nothing in this class resets the counts, not even
		/// DoInitializeDay.
		/// </summary>
		private int m_haroldLuggageCount = 0;
		private int m_bettyLuggageCount = 0;
		private int m_bunkLuggageCount = 0;
		private int m_sylviaLuggageCount = 0;
		/// <summary>
		/// Guards the music switch in DoTrigger.
		/// </summary>
		private bool m_doneConciergeMotif =false;	// Music track switch.

		// Crow pickup.
		[Space]
		[Header("Handbag 1")]
		public DynamicLight _handbagLight;
		/// <summary>
		/// Shown at initialisation with its component disabled. CanHandbag and CantHandbag toggle
		/// the component, and the shudder relocation hides the whole object.
		/// </summary>
		public Interactive_OneState _handbag1 = null;
		public DayItem _handbagTrigger;

		// Aftermath.
		[Space]
		[Header("Concierge Aftermath")]
		public DayItem _handbag2;
		public DayItem _revolver;
		/// <summary>
		/// Activated by DoPickupRevolver and interacted with remotely one frame later.
		/// </summary>
		public Interactive_OneState _keycard;
		[Space]
		public string _sylviaRevolverConversation;
		public string _sylviaRevolverAnimation;
		[Space]
		public Transform _haroldAftermathSpawn;
		public string _haroldAftermathConversation;
		public string _haroldAftermathAnimation;
		[Space]
		public Transform _bettyAftermathSpawn;
		public string _bettyAftermathConversatino;
		public string _bettyAftermathAnimation;
		[Space]
		public Transform _bunkAftermathSpawn;
		public string _bunkAftermathConversation;
		public string _bunkAftermathAnimation;
		[Space]
		public Transform _sylviaAftermathSpawn;
		public string _sylviaAftermathConversation;
		public string _sylviaAftermathAnimation;
		[Space]
		public DayItem _carparkDoors;
		public DayItem _carparkDoorsSetpiece;
		/// <summary>
		/// Both animators receive the "A2D4 Open" trigger in DoorSetpiece.
		/// </summary>
		public Animator _carparkDoorAnimator1;
		public Animator _carparkDoorAnimator2;
		public DayItem _sylviaLuggageAftermath;
		public DayItem _sunlamp;
		public DayItem _haroldBlueBook;

		// At the carpark door revolver sequence.
		[Space]
		[Header("Tentacle Sequence")]
		public Interactive_RSKeycardDoor[] _carparkSetpieceInteractives;
		/// <summary>
		/// When the carpark door opens, _oldTrigger is switched off and _trapTrigger on;
		/// _carparkTentacleTrigger comes on only after the door push ends.
		/// </summary>
		public DayItem _oldTrigger;
		public DayItem _trapTrigger;
		public DayItem _carparkTentacleTrigger;
		public Transform _carparkDoorReposition;
		public string _tentacleSting;
		/// <summary>
		/// Player teleport targets for the left and right tentacle variants.
		/// </summary>
		public Transform _tentacleTeleportL;
		public Transform _tentacleTeleportR;
		public DayItem _tentacleSequence;
		/// <summary>
		/// Seconds of game time WaitForEndOfTentacles waits before ending the day.
		/// </summary>
		public float _tentacleLength;

		// Door lock.
		private const string DOOR_LOCK_VAR = "Global/Doors";

		// Overridden Day methods: ----------------------------------------------

		// Initialise the day.
		protected override void DoInitializeDay() {
			// Turn off the jump day protection variable.
			DayManager.jumpDay = false;
			// Do the base method.
			base.DoInitializeDay();
			// Reset the map icon to its default settings.
			_map.Refresh();
			// Set the singleton instance.
			s_instance = this;
			// Spawn the lobby jumps.
			_lobbyJumps.SetActive(true);
			// Move the player to the first spawn position.
			PlayerProxy.motor.SetLocation(_playerSpawn);
			// Turn off the crow handbag and its interactive.
			_handbag1.gameObject.SetActive(true);
			_handbagTrigger.SetActive(true);
			_tentacleTrigger.SetActive(true);
			_salt1.SetActive(true);
			// The handbag object is visible but its component stays off, so it can't be used until
			// CanHandbag runs.
			_handbag1.enabled = false;
			// Turn off the concierge lights and reset their colours.
			ConciergeLights.instance.SetActive(false);
			// The handbag light starts on and all four of Sylvia's lights start off, so the
			// entrance can light them one by one.
			_handbagLight.SetActive(true, false);
			_lightsHolder.SetActive(true);
			_sylviaLight1.SetActive(false, false);
			_sylviaLight2.SetActive(false, false);
			_sylviaLight3.SetActive(false, false);
			_sylviaLight4.SetActive(false, false);
			// Freeze the player.
			PlayerProxy.motor.freeze = true;
		}

		// Start the day.
		protected override void DoStartDay() {
			// Do the base method.
			base.DoStartDay();
			// Unfreeze the player.
			PlayerProxy.motor.freeze = false;
		}

		// Accessors: -----------------------------------------------------------

		// Load the next state.
		protected override Day DoNextDay() {
			return this._nextDay;
		}

		// Console commands: ----------------------------------------------------

		// Spawn the salt tentacles.
		public void SpawnSaltTentacles() {
			// Every public step has this shape: it logs the call when DayManager.showDebug is on,
			// then runs the Do method on s_instance rather than on this. A call made on any
			// component therefore acts on the one initialised last; before DoInitializeDay has
			// run, s_instance is null and the call throws.
			if (DayManager.showDebug) {
				Debug.Log("Calling A2/D4/SpawnSaltTentacles");
			}
			DayA2D4.s_instance.DoSpawnSaltTentacles();
		}
		/// <summary>
		/// Console handlers are static and reach the day through s_instance; each one returns a
		/// fixed string naming its command.
		/// </summary>
		private static string DebugSpawnSaltTentacles(params string[] args) {
			DayA2D4.s_instance.SpawnSaltTentacles();
			return "SpawnSaltTentacles";
		}
		private void DoSpawnSaltTentacles() {
			_saltTentacles.SetActive(true);
			// The sting started here is stopped at the end of Sylvia's entrance, together with the
			// tentacles.
			Stings.Play(AM.Audio.Sting.A2D4SaltTentaclesAppear);
		}

		// Let the player use the crow handbag.
		public void CanHandbag() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/CanHandbag");
			}
			DayA2D4.s_instance.DoCanHandbag();
		}
		private static string DebugCanHandbag(params string[] args) {
			DayA2D4.s_instance.CanHandbag();
			return "CanHandbag";
		}
		private void DoCanHandbag() {
			// Only the component is toggled; the handbag object stays visible either way.
			_handbag1.enabled = true;
		}

		// Don't let the player use the crow handbag.
		public void CantHandbag() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/CantHandbag");
			}
			DayA2D4.s_instance.DoCantHandbag();
		}
		private static string DebugCantHandbag(params string[] args) {
			DayA2D4.s_instance.CantHandbag();
			return "CantHandbag";
		}
		private void DoCantHandbag() {
			_handbag1.enabled = false;
		}

		// Do the first transition.
		public void FirstHandbagShudder() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/FirstHandbagShudder");
			}
			DayA2D4.s_instance.DoFirstHandbagShudder();
		}
		private static string DebugFirstHandbagShudder(params string[] args) {
			DayA2D4.s_instance.FirstHandbagShudder();
			return "FirstHandbagShudder";
		}
		private void DoFirstHandbagShudder() {
			// Freezes the player and hands the relocation step to the camera's generic animation
			// as its callback, so the scene change runs when that animation calls back.
			PlayerProxy.motor.freeze = true;
			PlayerProxy.cameraProxy.AnimateGeneric(DoFirstHandbagShudderRelocate);
		}

		// Relocate after first camera animation is done.
		public void FirstHandbagShudderRelocate() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/FirstHandbagShudderRelocate");
			}
			DayA2D4.s_instance.DoFirstHandbagShudderRelocate();
		}
		private static string DebugFirstHandbagShudderRelocate(params string[] args) {
			DayA2D4.s_instance.FirstHandbagShudderRelocate();
			return "FirstHandbagShudderRelocate";
		}
		private void DoFirstHandbagShudderRelocate() {
			// Deactivate the crow handbag.
			_handbag1.gameObject.SetActive(false);
			// Activate the concierge collision.
			_conciergeCollision.SetActive(true);
			// Spawn the NPCs in.
			_harold.Set(_haroldConciergeSpawn, _haroldConversation, _haroldAnimation);
			// WaitForSylviaEnter, started just below, moves Sylvia on to the salt spots and then
			// places all four characters again when it ends.
			_betty.Set(_bettyConciergeSpawn, _bettyConversation, _bettyAnimation);
			_bunk.Set(_bunkConciergeSpawn, _bunkConversation, _bunkAnimation);
			_sylvia.Set(_sylviaConciergeSpawn, _sylviaConversation, _sylviaAnimation);
			// Relocate the player.
			PlayerProxy.motor.SetLocation(_playerSylviaRelocate);
			// Sylvia's transition starts.
			SylviaElevatorEnter();
		}

		// Start Sylvia's entrance cutscene.
		public void SylviaElevatorEnter() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/SylviaElevatorEnter");
			}
			DayA2D4.s_instance.DoSylviaElevatorEnter();
		}
		private static string DebugSylviaElevatorEnter(params string[] args) {
			DayA2D4.s_instance.SylviaElevatorEnter();
			return "SylviaElevatorEnter";
		}
		private void DoSylviaElevatorEnter() {
			StartCoroutine(WaitForSylviaEnter());
		}
		private IEnumerator WaitForSylviaEnter() {
			// Record start time.
			float startTime = Time.time;
			// Setup time triggers.
			float time1 = startTime + this._sylvia1;
			// Deadlines are absolute from one start time, so a long frame delays a stage but does
			// not push back the stages after it.
			float time2 = startTime + this._sylvia2;
			float time3 = startTime + this._sylvia3;
			float time4 = startTime + this._sylvia4;
			float time5 = startTime + this._sylvia5;
			// Deactivate NPCs and setup the camera.
			_bodyColumn.SetActive(false);
			PlayerProxy.cameraProxy.Whiteout();
			// Relocate the player.
			PlayerProxy.motor.SetLocation(_playerSylviaRelocate);
			PlayerProxy.motor.freeze = true;
			// Dim the sky.
			_handbagLight.SetActive(false, true);
			// Activate the dim elevator lights.
			_elevatorDoorL.SetActive(false);
			_elevatorDoorR.SetActive(false);
			_elevatorLight.SetActive(true);
			// The blackout effect is switched on here and its weight is driven by each
			// SylviaBlackout; it is switched off again just before the ledger starts.
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = true;
			// Spawn Sylvia at the first spawn location.
			_sylvia.Set(_sylviaSalt1, _sylviaConversation, _sylviaAnimation);
			// Turn on the first light.
			_sylviaLight1.SetActive(true, true);
			// Stage one runs at once: Sylvia stands at the first salt spot under the first light,
			// and the muted concierge prelude starts, which DoTrigger later stops.
			Stings.Play(Sting.A2D4Sylvia1);
			Stings.Play(Sting.A2D4ConciergePreludeMute);
			// Do the first blackout.
			StartCoroutine(SylviaBlackout());
			// Wait on Sylvia 2.
			while (Time.time < time2) { yield return null; }
			// Relocate Sylvia.
			_sylvia.SetLocation(_sylviaSalt2);
			// Turn on the second light.
			_sylviaLight2.SetActive(true, true);
			// Turn off the first light.
			_sylviaLight1.SetActive(false, false);
			// Spawn the middle tentacles.
			_salt1.SetActive(false);
			// Each later stage swaps the previous salt pile for the next, moves Sylvia and her
			// light along, plays its own sting and starts another blackout.
			_salt2.SetActive(true);
			Stings.Play(Sting.A2D4Sylvia2);
			// Do the second blackout.
			StartCoroutine(SylviaBlackout());
			// Wait on Sylvia 3.
			while (Time.time < time3) { yield return null; }
			// Relocate Sylvia.
			_sylvia.SetLocation(_sylviaSalt3);
			// Turn on the third light.
			_sylviaLight3.SetActive(true, true);
			// Turn off the second light.
			_sylviaLight2.SetActive(false, false);
			// Spawn the middle tentacles.
			_salt2.SetActive(false);
			_salt3.SetActive(true);
			Stings.Play(Sting.A2D4Sylvia3);
			// Do the thirs blackout.
			StartCoroutine(SylviaBlackout());
			// Wait on Sylvia 4.
			while (Time.time < time4) { yield return null; }
			// Relocate Sylvia.
			_sylvia.SetLocation(_sylviaSalt4);
			// Turn on the fourth light.
			_sylviaLight4.SetActive(true, true);
			// Turn off the third light.
			_sylviaLight3.SetActive(false, false);
			// Spawn the middle tentacles.
			_salt3.SetActive(false);
			_salt4.SetActive(true);
			Stings.Play(Sting.A2D4Sylvia4);
			// Do the fourth blackout.
			StartCoroutine(SylviaBlackout());
			// Wait on Elevator End.
			while (Time.time < time5) { yield return null; }
			// Keep the player frozen.
			PlayerProxy.motor.freeze = true;
			// Deactivate Sylvia's salt.
			_conciergeCollision.SetActive(true);
			// When the entrance ends, the body column, concierge lights and elevator come back,
			// the last salt pile and the tentacles go away, and the four NPCs are placed at their
			// concierge spots.
			_bodyColumn.SetActive(true);
			_salt4.SetActive(false);
			_saltTentacles.SetActive(false);
			Stings.Stop(Sting.A2D4SaltTentaclesAppear);
			_sylviaLight4.SetActive(false, false);
			// Turn on the concierge lights.
			ConciergeLights.instance.SetActive(true);
			// Reset the elevator lights.
			_elevatorDoorL.SetActive(true);
			_elevatorDoorR.SetActive(true);
			_elevatorLight.SetActive(false);
			// Spawn the NPCs in.
			_harold.Set(_haroldConciergeSpawn, _haroldConversation, _haroldAnimation);
			_betty.Set(_bettyConciergeSpawn, _bettyConversation, _bettyAnimation);
			_bunk.Set(_bunkConciergeSpawn, _bunkConversation, _bunkAnimation);
			_sylvia.Set(_sylviaConciergeSpawn, _sylviaConversation, _sylviaAnimation);
			// Turn off the blackout post fx.
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = false;
			// Wait to do ledger.
			DoSylviaLedgerDelayed(time5 - Time.time);
		}
		/// <summary>
		/// Raises the blackout weight from 0 to 0.1 along a smoothstep over _sylviaElevatorWait
		/// seconds; halfway, t = 0.5 gives 0.05. The loop stops with t just under 1, so the last
		/// weight written is slightly below 0.1. One of these starts per stage, so if
		/// _sylviaElevatorWait is longer than the gap between stages, two run at once and both
		/// write the weight each frame.
		/// </summary>
		private IEnumerator SylviaBlackout() {
			// Reduce the blackout post fx source weight.
			for (float t=0.0f; t<1.0f; t+=Time.deltaTime/this._sylviaElevatorWait) {
				PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = Mathf.SmoothStep(0.0f, 0.1f, t);
				yield return null;
			}
		}

		// Do concierge motif.
		private void DoTrigger(DayItem trigger, System.Action ledger) {
			// Check for music trigger.
			if (!m_doneConciergeMotif) {
				// Only the first trigger of the day swaps the muted prelude for the concierge
				// start sting. Every call then hides its trigger so it fires once, freezes the
				// player, and passes the character's ledger method to the camera animation as the
				// callback that leads to DoLedger.
				Stings.Stop(AM.Audio.Sting.A2D4ConciergePreludeMute);
				Stings.Play(AM.Audio.Sting.A2D4ConciergeStart);
				m_doneConciergeMotif = true;
			}
			// Deactivate the trigger.
			trigger.SetActive(false);
			// Freeze the player.
			PlayerProxy.motor.freeze = true;
			// Run the camera animation for the others.
			PlayerProxy.cameraProxy.AnimateGeneric(ledger);
		}

		// Do Betty's ledger.
		public void BettyTrigger() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/BettyTrigger");
			}
			DayA2D4.s_instance.DoBettyTrigger();
		}
		private static string DebugBettyTrigger(params string[] args) {
			DayA2D4.s_instance.BettyTrigger();
			return "BettyTrigger";
		}
		private void DoBettyTrigger() {
			// Pairs Betty's concierge trigger with BettyLedger; the other three trigger steps
			// differ only in the character.
			DoTrigger(_bettyConciergeTrigger, BettyLedger);
		}

		// Do Harold's ledger.
		public void HaroldTrigger() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/HaroldTrigger");
			}
			DayA2D4.s_instance.DoHaroldTrigger();
		}
		private static string DebugHaroldTrigger(params string[] args) {
			DayA2D4.s_instance.HaroldTrigger();
			return "HaroldTrigger";
		}
		private void DoHaroldTrigger() {
			DoTrigger(_haroldConciergeTrigger, HaroldLedger);
		}

		// Do Bunk's ledger.
		public void BunkTrigger() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/BunkTrigger");
			}
			DayA2D4.s_instance.DoBunkTrigger();
		}
		private static string DebugBunkTrigger(params string[] args) {
			DayA2D4.s_instance.BunkTrigger();
			return "BunkTrigger";
		}
		private void DoBunkTrigger() {
			DoTrigger(_bunkConciergeTrigger, BunkLedger);
		}

		// Do Sylvia's ledger.
		public void SylviaTrigger() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/SylviaTrigger");
			}
			DayA2D4.s_instance.DoSylviaTrigger();
		}
		private static string DebugSylviaTrigger(params string[] args) {
			DayA2D4.s_instance.SylviaTrigger();
			return "SylviaTrigger";
		}
		private void DoSylviaTrigger() {
			DoTrigger(_sylviaConciergeTrigger, SylviaLedger);
		}

		// Do the ledger.
		private void DoLedger(
			Transform relocation,
			DayItem ledger, DayItemNPC character,
			System.Action luggageUpdate, float delay) {
			// Do the ledger transition.
			PlayerProxy.cameraProxy.Whiteout();
			// Set the current LedgerInteractive.
			if (ledger == _haroldLedger) {
				// The item passed in picks the interactive that LedgerInteract will drive and the
				// character's sting. An item that matches none of the four leaves m_currentLedger
				// as it was and plays nothing, and the SetActive calls that follow then hide all
				// four ledgers instead of showing one.
				m_currentLedger = _haroldLedgerInteractive;
				Stings.Play(Sting.A2D4LedgerHarold);
			} else if (ledger == _bettyLedger) {
				m_currentLedger = _bettyLedgerInteractive;
				Stings.Play(Sting.A2D4LedgerBetty);
			} else if (ledger == _bunkLedger) {
				m_currentLedger = _bunkLedgerInteractive;
				Stings.Play(Sting.A2D4LedgerBunk);
			} else if (ledger == _sylviaLedger) {
				m_currentLedger = _sylviaLedgerInteractive;
				Stings.Play(Sting.A2D4LedgerSylvia);
			}
			// Activate the character ledger.
			_haroldLedger.SetActive((_haroldLedger == ledger));
			_bettyLedger.SetActive((_bettyLedger == ledger));
			_bunkLedger.SetActive((_bunkLedger == ledger));
			_sylviaLedger.SetActive((_sylviaLedger == ledger));
			// Spawn some luggage.
			luggageUpdate();
			// Relocate.
			PlayerProxy.motor.SetLocation(relocation);
			// Activate the ledger.
			StartCoroutine(OnLedger(character, delay));
		}
		/// <summary>
		/// Waits delay seconds of game time, then starts the character's dialogue remotely with its
		/// animation skipped. A delay of zero or less skips the loop, and because a coroutine runs
		/// up to its first yield inside StartCoroutine, the dialogue then starts before DoLedger
		/// returns.
		/// </summary>
		private IEnumerator OnLedger(DayItemNPC character, float delay) {
			for (float t=0.0f; t<delay; t+=Time.deltaTime) {
				yield return null;
			}
			character._dialogueTrigger.skipAnimation = true;
			character._dialogueTrigger.RemoteInteract();
		}

		// Do Betty's ledger.
		public void BettyLedger() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/BettyLedger");
			}
			DayA2D4.s_instance.DoBettyLedger();
		}
		private static string DebugBettyLedger(params string[] args) {
			DayA2D4.s_instance.BettyLedger();
			return "BettyLedger";
		}
		private void DoBettyLedger() {
			// Each ledger step passes its character's player spot, ledger item, NPC and luggage
			// method, together with the inspector delay.
			DoLedger(_playerBettyRelocate, _bettyLedger, _betty, BettyLuggage, this._ledgerDelayTime);
		}

		// Do Harold's ledger.
		public void HaroldLedger() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/HaroldLedger");
			}
			DayA2D4.s_instance.DoHaroldLedger();
		}
		private static string DebugHaroldLedger(params string[] args) {
			DayA2D4.s_instance.HaroldLedger();
			return "HaroldLedger";
		}
		private void DoHaroldLedger() {
			DoLedger(_playerHaroldRelocate, _haroldLedger, _harold, HaroldLuggage, this._ledgerDelayTime);
		}

		// Do Bunk's ledger.
		public void BunkLedger() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/BunkLedger");
			}
			DayA2D4.s_instance.DoBunkLedger();
		}
		private static string DebugBunkLedger(params string[] args) {
			DayA2D4.s_instance.BunkLedger();
			return "BunkLedger";
		}
		private void DoBunkLedger() {
			DoLedger(_playerBunkRelocate, _bunkLedger, _bunk, BunkLuggage, this._ledgerDelayTime);
		}

		// Do Sylvia's ledger.
		public void SylviaLedger() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/SylviaLedger");
			}
			DayA2D4.s_instance.DoSylviaLedger();
		}
		private static string DebugSylviaLedger(params string[] args) {
			DayA2D4.s_instance.SylviaLedger();
			return "SylviaLedger";
		}
		private void DoSylviaLedger() {
			DoLedger(_playerSylviaRelocate, _sylviaLedger, _sylvia, SylviaLuggage, this._ledgerDelayTime);
		}
		/// <summary>
		/// Used only at the end of Sylvia's entrance, with time5 minus the current time. The wait
		/// loop exits only once Time.time has reached time5, so this value is zero or negative and
		/// OnLedger starts her dialogue at once.
		/// </summary>
		private void DoSylviaLedgerDelayed(float delay) {
			DoLedger(_playerSylviaRelocate, _sylviaLedger, _sylvia, SylviaLuggage, delay);
		}

		// Enable all the ledger triggers except Bunk's.
		public void BunkGoesIdle() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/BunkGoesIdle");
			}
			DayA2D4.s_instance.DoBunkGoesIdle();
		}
		private static string DebugBunkGoesIdle(params string[] args) {
			DayA2D4.s_instance.BunkGoesIdle();
			return "BunkGoesIdle";
		}
		private void DoBunkGoesIdle() {
			// Opens three triggers at once and leaves Bunk's own trigger as it was.
			_haroldConciergeTrigger.SetActive(true);
			_bettyConciergeTrigger.SetActive(true);
			_sylviaConciergeTrigger.SetActive(true);
		}

		// Enable all the ledger triggers except Sylvia's.
		public void SylviaGoesIdle() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/SylviaGoesIdle");
			}
			DayA2D4.s_instance.DoSylviaGoesIdle();
		}
		private static string DebugSylviaGoesIdle(params string[] args) {
			DayA2D4.s_instance.SylviaGoesIdle();
			return "SylviaGoesIdle";
		}
		private void DoSylviaGoesIdle() {
			// Does the same as DoBunkGoesIdle but leaves Sylvia's trigger alone and opens Bunk's.
			_haroldConciergeTrigger.SetActive(true);
			_bettyConciergeTrigger.SetActive(true);
			_bunkConciergeTrigger.SetActive(true);
		}

		// Run the current ledger interaction.
		public void LedgerInteract() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/LedgerInteract");
			}
			DayA2D4.s_instance.DoLedgerInteract();
		}
		private static string DebugLedgerInteract(params string[] args) {
			DayA2D4.s_instance.LedgerInteract();
			return "Ledger Interact";
		}
		private void DoLedgerInteract() {
			StartCoroutine(DelayLedgerInteract());
		}
		/// <summary>
		/// Waits one frame and then about 0.125 seconds, and falls back to Sylvia's interactive if
		/// no ledger has run yet. It then enables the interactive for the remote interaction and
		/// disables it again a frame later.
		/// </summary>
		private IEnumerator DelayLedgerInteract() {
			// Wait one loop.
			yield return null;
			// Wait some seconds to remove glitches.
			for (float t=0.0f; t<0.125f; t+=Time.deltaTime) yield return null;
			// Now do interaction.
			if (m_currentLedger == null) {
				m_currentLedger = _sylviaLedgerInteractive;
			}
			m_currentLedger.enabled = true;
			m_currentLedger.RemoteInteract();
			yield return null;
			m_currentLedger.enabled = false;
		}

		// Spawn Harold's luggage.
		public void HaroldLuggage() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/HaroldLuggage");
			}
			DayA2D4.s_instance.DoHaroldLuggage();
		}
		private static string DebugHaroldLuggage(params string[] args) {
			DayA2D4.s_instance.HaroldLuggage();
			return "HaroldLuggage";
		}
		/// <summary>
		/// The counter goes up before the switch, so the first call shows item 1 and the fourth and
		/// later calls match no case and show nothing; Betty's method works the same way.
		/// </summary>
		private void DoHaroldLuggage() {
			m_haroldLuggageCount++;
			switch (m_haroldLuggageCount) {
			case 1:
				_haroldLuggage1.SetActive(true);
				break;
			case 2:
				_haroldLuggage2.SetActive(true);
				break;
			case 3:
				_haroldLuggage3.SetActive(true);
				break;
			}
		}

		// Spawn Betty's luggage.
		public void BettyLuggage() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/BettyLuggage");
			}
			DayA2D4.s_instance.DoBettyLuggage();
		}
		private static string DebugBettyLuggage(params string[] args) {
			DayA2D4.s_instance.BettyLuggage();
			return "BettyLuggage";
		}
		private void DoBettyLuggage() {
			m_bettyLuggageCount++;
			switch (m_bettyLuggageCount) {
			case 1:
				_bettyLuggage1.SetActive(true);
				break;
			case 2:
				_bettyLuggage2.SetActive(true);
				break;
			case 3:
				_bettyLuggage3.SetActive(true);
				break;
			}
		}

		// Spawn Bunk's luggage.
		public void BunkLuggage() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/BunkLuggage");
			}
			DayA2D4.s_instance.DoBunkLuggage();
		}
		private static string DebugBunkLuggage(params string[] args) {
			DayA2D4.s_instance.BunkLuggage();
			return "BunkLuggage";
		}
		private void DoBunkLuggage() {
			// Bunk has four items, so from the fifth call onward nothing is shown.
			m_bunkLuggageCount++;
			switch (m_bunkLuggageCount) {
			case 1:
				_bunkLuggage1.SetActive(true);
				break;
			case 2:
				_bunkLuggage2.SetActive(true);
				break;
			case 3:
				_bunkLuggage3.SetActive(true);
				break;
			case 4:
				_bunkLuggage4.SetActive(true);
				break;
			}
		}

		// Spawn Sylvia's luggage.
		public void SylviaLuggage() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/SylviaLuggage");
			}
			DayA2D4.s_instance.DoSylviaLuggage();
		}
		private static string DebugSylviaLuggage(params string[] args) {
			DayA2D4.s_instance.SylviaLuggage();
			return "SylviaLuggage";
		}
		private void DoSylviaLuggage() {
			// Works like the other luggage methods, but the fourth call also starts the argument.
			// DoLedger calls this once per Sylvia ledger, and the ledger right after her entrance
			// counts.
			m_sylviaLuggageCount++;
			switch (m_sylviaLuggageCount) {
			case 1:
				_sylviaLuggage1.SetActive(true);
				break;
			case 2:
				_sylviaLuggage2.SetActive(true);
				break;
			case 3:
				_sylviaLuggage3.SetActive(true);
				break;
			case 4:
				_sylviaLuggage4.SetActive(true);
				ConciergeArgument();
				break;
			}
		}

		// Do an argument between the women.
		public void ConciergeArgument() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/ConciergeArgument");
			}
			DayA2D4.s_instance.DoConciergeArgument();
		}
		private static string DebugConciergeArgument(params string[] args) {
			DayA2D4.s_instance.ConciergeArgument();
			return "ConciergeArgument";
		}
		private void DoConciergeArgument() {
			// Move both women closer.
			_bunk.SetLocation(_bunkArgumentRelocate);
			_bunk.SetAnimation(_bunkArgumentAnim);
			_sylvia.SetLocation(_sylviaArgumentRelocate);
		}

		// End the concierge sequence.
		public void ConciergeSequenceEnds() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/ConciergeSequenceEnds");
			}
			DayA2D4.s_instance.DoConciergeSequenceEnds();
		}
		private static string DebugConciergeSequenceEnds(params string[] args) {
			DayA2D4.s_instance.ConciergeSequenceEnds();
			return "ConciergeSequenceEnds";
		}
		private void DoConciergeSequenceEnds() {
			StartCoroutine(DelayConciergeEnd());
		}
		private IEnumerator DelayConciergeEnd() {
			// Waits one frame, then freezes the player and starts the camera animation whose
			// callback is AfterConcierge.
			yield return null;
			PlayerProxy.motor.freeze = true;
			PlayerProxy.cameraProxy.AnimateGeneric(AfterConcierge);
		}

		// After-concierge update.
		public void AfterConcierge() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/AfterConcierge");
			}
			DayA2D4.s_instance.DoAfterConcierge();
		}
		private static string DebugAfterConcierge(params string[] args) {
			DayA2D4.s_instance.AfterConcierge();
			return "AfterConcierge";
		}
		private void DoAfterConcierge() {
			// Unfreeze the player.
			PlayerProxy.motor.freeze = false;
			// Turn off concierge items.
			_conciergeCollision.SetActive(false);
			// Clears every concierge object: the four NPCs, ledgers and triggers, and all fourteen
			// luggage items, whatever the counters reached.
			_harold.SetActive(false);
			_betty.SetActive(false);
			_bunk.SetActive(false);
			_sylvia.SetActive(false);
			_haroldLedger.SetActive(false);
			_bettyLedger.SetActive(false);
			_bunkLedger.SetActive(false);
			_sylviaLedger.SetActive(false);
			_haroldConciergeTrigger.SetActive(false);
			_bettyConciergeTrigger.SetActive(false);
			_bunkConciergeTrigger.SetActive(false);
			_sylviaConciergeTrigger.SetActive(false);
			_haroldLuggage1.SetActive(false);
			_haroldLuggage2.SetActive(false);
			_haroldLuggage3.SetActive(false);
			_bettyLuggage1.SetActive(false);
			_bettyLuggage2.SetActive(false);
			_bettyLuggage3.SetActive(false);
			_bunkLuggage1.SetActive(false);
			_bunkLuggage2.SetActive(false);
			_bunkLuggage3.SetActive(false);
			_bunkLuggage4.SetActive(false);
			_sylviaLuggage1.SetActive(false);
			_sylviaLuggage2.SetActive(false);
			_sylviaLuggage3.SetActive(false);
			_sylviaLuggage4.SetActive(false);
			// Spawn the big handbag.
			_handbag2.SetActive(true);
			// After the revolver and the big handbag appear, the Dialogue System Lua variable
			// named by DOOR_LOCK_VAR is set to true.
			_revolver.SetActive(true);
			// Lock the fourth door.
			DialogueLua.SetVariable(DOOR_LOCK_VAR, true);
		}

		// Pickup the revolver.
		public void PickupRevolver() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/PickupRevolver");
			}
			DayA2D4.s_instance.DoPickupRevolver();
		}
		private static string DebugPickupRevolver(params string[] args) {
			DayA2D4.s_instance.PickupRevolver();
			return "PickupRevolver";
		}
		private void DoPickupRevolver() {
			// Swaps the revolver for the keycard under a whiteout, freezes the player and
			// interacts with the keycard one frame after its object is activated.
			PlayerProxy.cameraProxy.Whiteout();
			_revolver.SetActive(false);
			_keycard.gameObject.SetActive(true);
			PlayerProxy.motor.freeze = true;
			StartCoroutine(DelayKeycardInteract());
		}
		private IEnumerator DelayKeycardInteract() {
			yield return null;
			_keycard.RemoteInteract();
		}

		// Pick up the keycard.
		public void PickupKeycard() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/PickupKeycard");
			}
			DayA2D4.s_instance.DoPickupKeycard();
		}
		private static string DebugPickupKeycard(params string[] args) {
			DayA2D4.s_instance.PickupKeycard();
			return "PickupKeycard";
		}
		private void DoPickupKeycard() {
			// Places Sylvia at her concierge spot with the revolver conversation and animation,
			// sets that conversation once more, and starts it remotely a frame later with the
			// animation skipped.
			PlayerProxy.motor.freeze = true;
			_sylvia.Set(_sylviaConciergeSpawn, _sylviaRevolverConversation, _sylviaRevolverAnimation);
			_sylvia.SetConversation(_sylviaRevolverConversation);
			StartCoroutine(DoKeycardConversation());
		}
		private IEnumerator DoKeycardConversation() {
			yield return null;
			_sylvia._dialogueTrigger.skipAnimation = true;
			_sylvia._dialogueTrigger.RemoteInteract();
		}

		// End Sylvia's conversation.
		public void EndSylviaConversation() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/EndSylviaConversation");
			}
			DayA2D4.s_instance.DoEndSylviaConversation();
		}
		private static string DebugEndSylviaConversation(params string[] args) {
			DayA2D4.s_instance.EndSylviaConversation();
			return "EndSylviaConversation";
		}
		private void DoEndSylviaConversation() {
			// Keeps the player frozen, then after one frame starts the camera animation that calls
			// Aftermath.
			PlayerProxy.motor.freeze = true;
			StartCoroutine(DelayEndSylviaConversation());
		}
		private IEnumerator DelayEndSylviaConversation() {
			yield return null;
			PlayerProxy.cameraProxy.AnimateGeneric(Aftermath);
		}

		// Do aftermath.
		public void Aftermath() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/Aftermath");
			}
			DayA2D4.s_instance.DoAftermath();
		}
		private static string DebugAftermath(params string[] args) {
			DayA2D4.s_instance.Aftermath();
			return "Aftermath";
		}
		private void DoAftermath() {
			// Moves all four characters to their aftermath spots with new conversations and
			// animations, swaps the carpark doors for their setpiece and shows the aftermath
			// props.
			_harold.Set(_haroldAftermathSpawn, _haroldAftermathConversation, _haroldAftermathAnimation);
			_betty.Set(_bettyAftermathSpawn, _bettyAftermathConversatino, _bettyAftermathAnimation);
			_bunk.Set(_bunkAftermathSpawn, _bunkAftermathConversation, _bunkAftermathAnimation);
			_sylvia.Set(_sylviaAftermathSpawn, _sylviaAftermathConversation, _sylviaAftermathAnimation);
			_carparkDoors.SetActive(false);
			_carparkDoorsSetpiece.SetActive(true);
			_sylviaLuggageAftermath.SetActive(true);
			_sunlamp.SetActive(true);
			_haroldBlueBook.SetActive(true);
			Stings.Play(Sting.A2D4ConciergeAftermath);
		}

		// Open the carpark door.
		public void OpenCarparkDoor() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/OpenCarparkDoor");
			}
			DayA2D4.s_instance.DoOpenCarparkDoor();
		}
		private static string DebugOpenCarparkDoor(params string[] args) {
			DayA2D4.s_instance.OpenCarparkDoor();
			return "OpenCarparkDoor";
		}
		private void DoOpenCarparkDoor() {
			// Replaces the old trigger with the trap trigger, removes Sylvia and her aftermath
			// props, then runs the door push.
			_oldTrigger.SetActive(false);
			_trapTrigger.SetActive(true);
			_sylviaLuggageAftermath.SetActive(false);
			_sunlamp.SetActive(false);
			_sylvia.SetActive(false);
			StartCoroutine(DoorSetpiece());
		}
		private IEnumerator DoorSetpiece() {
			// Reposition the player.
			PlayerProxy.motor.SetLocation(_carparkDoorReposition);
			// Calculate movement values.
			Vector3 start = _carparkDoorReposition.position + (_carparkDoorReposition.forward * 2.0f);
			// The push starts two units along the spot's forward direction and ends on the spot
			// itself. With _doorPushTime at 0.25 and 60 frames a second, t rises by about 0.067 a
			// frame, so the push lasts about 15 frames while the lens distortion fades from 1 to
			// 0.
			Vector3 end = _carparkDoorReposition.position;
			// Put lens on.
			PlayerProxy.cameraProxy._shudderLensDistortion.enabled = true;
			// Reposition again.
			PlayerProxy.motor.SetLocation(start);
			PlayerProxy.motor.freeze = true;
			// Play sting.
			Stings.Play(Sting.A2D4CarparkDoor);
			// Animate the doors.
			_carparkDoorAnimator1.SetTrigger("A2D4 Open");
			_carparkDoorAnimator2.SetTrigger("A2D4 Open");
			// Turn off door colliders.
			for (int a=0; a<_carparkSetpieceInteractives.Length; a++) {
				// Disables every keycard door interactive in the setpiece; nothing in this class
				// enables them again.
				_carparkSetpieceInteractives[a].enabled = false;
			}
			// Shudder lens and perform motion.
			for (float t=0.0f; t<1.0f; t+=Time.deltaTime/_doorPushTime) {
				// Lerping by t moves the player from start to end. The loop stops with t below 1,
				// which is why the weight and position are set to their final values after it.
				PlayerProxy.motor.SetLocation(Vector3.Lerp(start, end, t));
				PlayerProxy.cameraProxy._shudderLensDistortion.weight = 1.0f - t;
				yield return null;
			}
			// Take off lens.
			PlayerProxy.cameraProxy._shudderLensDistortion.weight = 0.0f;
			PlayerProxy.cameraProxy._shudderLensDistortion.enabled = false;
			// Reposition again.
			PlayerProxy.motor.SetLocation(end);
			// The player is free again, and the tentacle trigger takes over from here.
			PlayerProxy.motor.freeze = false;
			// Switch to tentacle trigger.
			_carparkTentacleTrigger.SetActive(true);
		}

		// Play the tentacle sequence.
		public void CarparkTentacles(bool isLeft) {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/CarparkTentacles");
			}
			DayA2D4.s_instance.DoCarparkTentacles(isLeft);
		}
		private static string DebugCarparkTentacles(params string[] args) {
			// The console version always uses the left teleport.
			DayA2D4.s_instance.CarparkTentacles(true);
			return "CarparkTentacles";
		}
		private void DoCarparkTentacles(bool isLeft) {
			// Teleports the player to the chosen side, plays the tentacle sting and starts the
			// camera animation whose callback activates the sequence and starts the countdown to
			// EndDay.
			PlayerProxy.motor.SetLocation(isLeft ? _tentacleTeleportL : _tentacleTeleportR);
			PlayerProxy.cameraProxy.AnimateGeneric(DoStartCarparkTentacles);
			Stings.Play(AM.Audio.Sting.A2D4Tentacles);
		}
		private void DoStartCarparkTentacles() {
			_tentacleSequence.SetActive(true);
			StartCoroutine(WaitForEndOfTentacles());
		}
		private IEnumerator WaitForEndOfTentacles() {
			// A length of zero or less ends the day on the same frame the sequence starts, because
			// the loop never yields.
			for (float t=0.0f; t<_tentacleLength; t+=Time.deltaTime) yield return null;
			EndDay();
		}

		// End the day.
		public void EndDay() {
			if (DayManager.showDebug) {
				Debug.Log("Calling: A2/D4/EndDay");
			}
			DayManager.EndDay();
		}
		private static string DebugEndDay(params string[] args) {
			// Unlike the public EndDay, the console version first calls UI.MessagePanel.ForceExit.
			UI.MessagePanel.ForceExit();
			DayA2D4.s_instance.EndDay();
			return "EndDay";
		}

		// Register debug functionality.
		[RuntimeInitializeOnLoadMethod]
		public static void RegisterDebug() {
			// RuntimeInitializeOnLoadMethod makes Unity run this once when the game starts, so
			// these thirty-one commands exist even before any DayA2D4 has initialised; each
			// handler then needs s_instance to be set.
			ConsoleCommandsRepository repository = ConsoleCommandsRepository.Instance;
			repository.RegisterCommand("Day.A2D4.SpawnSaltTentacles", DebugSpawnSaltTentacles);
			repository.RegisterCommand("Day.A2D4.CanHandbag", DebugCanHandbag);
			repository.RegisterCommand("Day.A2D4.CantHandbag", DebugCantHandbag);
			repository.RegisterCommand("Day.A2D4.FirstHandbagShudder", DebugFirstHandbagShudder);
			repository.RegisterCommand("Day.A2D4.FirstHandbagShudderRelocate", DebugFirstHandbagShudderRelocate);
			repository.RegisterCommand("Day.A2D4.SylviaElevatorEnter", DebugSylviaElevatorEnter);
			repository.RegisterCommand("Day.A2D4.HaroldTrigger", DebugHaroldTrigger);
			repository.RegisterCommand("Day.A2D4.BettyTrigger", DebugBettyTrigger);
			repository.RegisterCommand("Day.A2D4.BunkTrigger", DebugBunkTrigger);
			repository.RegisterCommand("Day.A2D4.SylviaTrigger", DebugSylviaTrigger);
			repository.RegisterCommand("Day.A2D4.HaroldLedger", DebugHaroldLedger);
			repository.RegisterCommand("Day.A2D4.BettyLedger", DebugBettyLedger);
			repository.RegisterCommand("Day.A2D4.BunkLedger", DebugBunkLedger);
			repository.RegisterCommand("Day.A2D4.SylviaLedger", DebugSylviaLedger);
			repository.RegisterCommand("Day.A2D4.BunkGoesIdle", DebugBunkGoesIdle);
			repository.RegisterCommand("Day.A2D4.SylviaGoesIdle", DebugSylviaGoesIdle);
			repository.RegisterCommand("Day.A2D4.LedgerInteract", DebugLedgerInteract);
			repository.RegisterCommand("Day.A2D4.HaroldLuggage", DebugHaroldLuggage);
			repository.RegisterCommand("Day.A2D4.BettyLuggage", DebugBettyLuggage);
			repository.RegisterCommand("Day.A2D4.BunkLuggage", DebugBunkLuggage);
			repository.RegisterCommand("Day.A2D4.SylviaLuggage", DebugSylviaLuggage);
			repository.RegisterCommand("Day.A2D4.ConciergeArgument", DebugConciergeArgument);
			repository.RegisterCommand("Day.A2D4.ConciergeSequenceEnds", DebugConciergeSequenceEnds);
			repository.RegisterCommand("Day.A2D4.AfterConcierge", DebugAfterConcierge);
			repository.RegisterCommand("Day.A2D4.PickupRevolver", DebugPickupRevolver);
			repository.RegisterCommand("Day.A2D4.PickupKeycard", DebugPickupKeycard);
			repository.RegisterCommand("Day.A2D4.EndSylviaConversation", DebugEndSylviaConversation);
			repository.RegisterCommand("Day.A2D4.Aftermath", DebugAftermath);
			repository.RegisterCommand("Day.A2D4.OpenCarparkDoor", DebugOpenCarparkDoor);
			repository.RegisterCommand("Day.A2D4.CarparkTentacles", DebugCarparkTentacles);
			repository.RegisterCommand("Day.A2D4.EndDay", DebugEndDay);
		}
	}
}
