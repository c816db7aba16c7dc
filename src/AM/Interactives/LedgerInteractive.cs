/*
 * Drives a ledger the player can open in the world. Interacting freezes the player, eases the
 * camera onto a fixed viewpoint, plays the open animation and then shows an option panel whose
 * entries depend on the current day, active quests and dialogue Lua variables. Options are built
 * once in Awake and handed to one shared InteractionPanelProxy through Prime, so UpdatePanelProxy
 * must run before ShowPanelProxy for the panel to hold the right set. A quest option marks its
 * quest as succeeded and shows a message, after which the panel is rebuilt and reopened. A day 2.4
 * check-in option closes the ledger and starts the matching NPC's dialogue, while closing the
 * panel runs Exit, which unfreezes the player.
 */
using System.Collections;
using UnityEngine;
using AM.DaySystem;
using AM.UI;
using PixelCrushers.DialogueSystem;
using System.Collections.Generic;
using AM.GameManagement.InputManagement;

namespace AM.Interactives{
    public class LedgerInteractive : Interactive_OneState, iInteractive {
        [Header("Ledger")]
        public Animator _animator;

        /// <summary>
        /// Camera end poses for the look-at. The reverse target is optional: when it is null,
        /// DoLookAt falls back to _cameraTarget even if the player approaches from behind.
        /// </summary>
        public Transform _cameraTarget, _cameraTargetReverse;

        /// <summary>
        /// Each emitter is null-checked before Play, so any of them can be left unassigned.
        /// _animator has no such check and must be set.
        /// </summary>
        public FMODUnity.StudioEventEmitter _ledgerOpenAudio, _ledgerCloseAudio, _ledgerAlterAudio;

        [Header("NPCs")]
        public DayItemNPC _harold, _betty, _bunk, _sylvia;

        /// <summary>
        /// Animator trigger names. They must match the trigger parameters in the ledger's animator
        /// controller, or SetTrigger has no effect.
        /// </summary>
        const string OPEN_TRIGGER = "Open";
        const string CLOSE_TRIGGER = "Close";
		const string ALTER_TRIGGER = "Alter";

        /// <summary>
        /// Camera pose captured once in LookAt, so every DoLookAt frame interpolates from the same
        /// origin rather than from the camera's already-moved pose.
        /// </summary>
        Vector3 m_cameraStartingPosition;
        Quaternion m_cameraStartingRotation;

		#region Strings

		// Options
		InteractionOption m_optionA3D2Daily;
		InteractionOption m_optionA3D3Daily;
		InteractionOption m_optionA3D4Daily;
		InteractionOption m_optionA3D5Daily;
		InteractionOption m_optionA4D1Daily;
		InteractionOption m_optionA4D3Daily;

		InteractionOption m_bunkPool1;
        InteractionOption m_bunkPool2;
        InteractionOption m_haroldSauna;
        InteractionOption m_sylviaKeycard;
        InteractionOption m_bunkLiquor;

		InteractionOption m_a2d4Betty1a;
		InteractionOption m_a2d4Betty1b;
		InteractionOption m_a2d4Betty1c;

		InteractionOption m_a2d4Betty2a;
		InteractionOption m_a2d4Betty2b;
		InteractionOption m_a2d4Betty2c;

		InteractionOption m_a2d4Betty3a;
		InteractionOption m_a2d4Betty3b;
		InteractionOption m_a2d4Betty3c;

		InteractionOption m_a2d4Betty4a;
		InteractionOption m_a2d4Betty4b;
		InteractionOption m_a2d4Betty4c;

		InteractionOption m_a2d4Betty5a;
		InteractionOption m_a2d4Betty5b;
		InteractionOption m_a2d4Betty5c;


		InteractionOption m_a2d4Harold1a;
		InteractionOption m_a2d4Harold1b;
		InteractionOption m_a2d4Harold1c;

		InteractionOption m_a2d4Harold2a;
		InteractionOption m_a2d4Harold2b;
		InteractionOption m_a2d4Harold2c;

		InteractionOption m_a2d4Harold3a;
		InteractionOption m_a2d4Harold3b;
		InteractionOption m_a2d4Harold3c;

		InteractionOption m_a2d4Harold4a;
		InteractionOption m_a2d4Harold4b;
		InteractionOption m_a2d4Harold4c;

		InteractionOption m_a2d4Harold5a;
		InteractionOption m_a2d4Harold5b;
		InteractionOption m_a2d4Harold5c;

		InteractionOption m_a2d4Harold6a;
		InteractionOption m_a2d4Harold6b;
		InteractionOption m_a2d4Harold6c;


		InteractionOption m_a2d4Bunk1a;
		InteractionOption m_a2d4Bunk1b;
		InteractionOption m_a2d4Bunk1c;

		InteractionOption m_a2d4Bunk2a;
		InteractionOption m_a2d4Bunk2b;
		InteractionOption m_a2d4Bunk2c;

		InteractionOption m_a2d4Bunk3a;
		InteractionOption m_a2d4Bunk3b;
		InteractionOption m_a2d4Bunk3c;

		InteractionOption m_a2d4Sylvia1a;
		InteractionOption m_a2d4Sylvia1b;
		InteractionOption m_a2d4Sylvia1c;

		InteractionOption m_a2d4Sylvia2a;
		InteractionOption m_a2d4Sylvia2b;
		InteractionOption m_a2d4Sylvia2c;

		InteractionOption m_a2d4Sylvia3a;
		InteractionOption m_a2d4Sylvia3b;
		InteractionOption m_a2d4Sylvia3c;



		[Multiline]
		public string _A3D2Daily;
		[Multiline]
		public string _A3D3Daily;
		[Multiline]
		public string _A3D4Daily;
		[Multiline]
		public string _A3D5Daily;
		[Multiline]
		public string _A4D1Daily;
		[Multiline]
		public string _A4D3Daily;

		#endregion Strings

		#region Quests

		/// <summary>
		/// Quest names passed to QuestLog. Each one must match a quest in the dialogue database, or
		/// GetQuestState never reports Active and that option never appears.
		/// </summary>
		const string BUNK_PARTY_1 = "A3/D2/BunkParty1";
        const string BUNK_PARTY_2 = "A3/D2/BunkParty2";
        const string HAROLD_SAUNA = "A3/D3/HaroldSauna";
        const string SYLVIA_KEYCARD = "A3/D4/SylviaKeycard";
        const string BUNK_LIQUOR_GET = "A3/D4/BunkLiquor";

        #endregion Quests

        #region Variables

        /// <summary>
        /// Lua variable names read through DialogueLua on day 2.4. The On* flags pick which guest's
        /// check-in is shown, and the *Count values pick which of that guest's option sets is used.
        /// </summary>
        const string ON_HAROLD = "A2/D4/OnHarold";
        const string ON_BETTY = "A2/D4/OnBetty";
        const string ON_BUNK = "A2/D4/OnBunk";
        const string ON_SYLVIA = "A2/D4/OnSylvia";

        const string HAROLD_COUNT = "A2/D4/HaroldCount";
        const string BETTY_COUNT = "A2/D4/BettyCount";
        const string BUNK_COUNT = "A2/D4/BunkCount";
        const string SYLVIA_COUNT = "A2/D4/SylviaCount";

        #endregion Variables

        #region iInteractive

        [Space]
        public InteractiveItem _interactiveItem;

        public bool isInteracting { get; set; }
        public MonoBehaviour monoBehaviour{
			get {
				return this;
			}
		}

		public InteractiveItem interactiveItem{
			get {
				return _interactiveItem;
			}
		}

		public void OnPanelIdle() {}

        /// <summary>
        /// Closing the panel is the only exit path here besides the day 2.4 handlers, which call
        /// Exit themselves.
        /// </summary>
        public void OnPanelClose(){
            Exit();
        }
        #endregion iInteractive

        /// <summary>
        /// Duration in seconds of the camera ease; OnLookAt advances t by deltaTime divided by this
        /// value.
        /// </summary>
        public float _lookAtTime = 0.25f;
        public string _ledgerMessage = "Use Ledger";

        /// <summary>
        /// The panel is primed here, before the camera move, but it is only shown later, after
        /// OnLookAt and WaitForAnimation finish. The open trigger fires now, so the animation plays
        /// while the camera is still moving.
        /// </summary>
        public override void Interact(){
            PlayerProxy.motor.freeze = true;
            LookAt();
            UpdatePanelProxy();
            _animator.SetTrigger(OPEN_TRIGGER);
            if(_ledgerOpenAudio != null){
                _ledgerOpenAudio.Play();
            }
        }

        void LookAt(){
            m_cameraStartingPosition = PlayerProxy.camera.transform.position;
            m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;
            StartCoroutine(OnLookAt());
        }

        /// <summary>
        /// Runs the camera ease frame by frame and then waits for the open animation. With
        /// _lookAtTime at 0.25 and 60 frames per second, t rises by about 0.067 each frame, so the
        /// loop runs about 15 frames. The last loop value of t is below 1, so DoLookAt(1) is called
        /// afterwards to land exactly on the target pose.
        /// </summary>
        IEnumerator OnLookAt(){
            PlayerProxy.cameraProxy.Whiteout();
            for(float t = 0; t < 1f; t += Time.deltaTime/_lookAtTime){
                DoLookAt(t);
                yield return null;
            }
            DoLookAt(1);
            OpenLedger();
        }

        private void DoLookAt(float t){
            // Picks the target again on every call by comparing world z positions of the player
            // and the ledger. The choice is only reversed when the reverse target exists.
            bool playerStartsBehind = PlayerProxy.motor.transform.position.z < transform.position.z;
            Transform target = playerStartsBehind && _cameraTargetReverse != null ? _cameraTargetReverse: _cameraTarget;
            // Eases the linear t with 3t² - 2t³. For example, t = 0.25 becomes 0.15625 and t = 0.5
            // stays 0.5, so the camera starts and ends slowly.
            t = Mathf.SmoothStep(0, 1, t);
            PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, target.position, t);
            PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, target.rotation, t);
        }

        void OpenLedger(){
            StartCoroutine(WaitForAnimation());
        }

        /// <summary>
        /// One proxy is reused for every priming. Each Prime call replaces what ShowPanelProxy will
        /// display.
        /// </summary>
        private readonly InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();

        void ShowPanelProxy(){
            m_panelProxy.Show();
        }

        /// <summary>
        /// Order: close sound, close animation, end of the inherited interaction, then the player
        /// is unfrozen so movement resumes only after the interaction has ended.
        /// </summary>
        void Exit(){
            if(_ledgerCloseAudio != null){
                _ledgerCloseAudio.Play();
            }
            _animator.SetTrigger(CLOSE_TRIGGER);
            m_interactive.EndInteract();
            PlayerProxy.motor.freeze = false;
        }

        void UpdateLedgerAnimation(){
            if(_ledgerAlterAudio != null){
                _ledgerAlterAudio.Play();
            }
			_animator.SetTrigger(ALTER_TRIGGER);
            StartCoroutine(WaitForAnimation());
        }

        /// <summary>
        /// The first yield lets the Animator process the trigger that was just set. Without it,
        /// GetCurrentAnimatorStateInfo could still report the previous state with a normalizedTime
        /// of 1 or more, and the panel would show before the animation plays. Only layer 0 is
        /// checked.
        /// </summary>
        IEnumerator WaitForAnimation(){
            yield return null;
            while(_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f){
                yield return null;
            }
            ShowPanelProxy();
        }

        /// <summary>
        /// Builds every option once with its label and callback. UpdatePanelProxy and the SetA2D4*
        /// methods only choose among these instances.
        /// </summary>
        public void Awake() {
            m_optionA3D2Daily       = new InteractionOption("Guest Activity", GotoA3D2Daily);
            m_optionA3D3Daily       = new InteractionOption("Guest Activity", GotoA3D3Daily);
            m_optionA3D4Daily       = new InteractionOption("Guest Activity", GotoA3D4Daily);
            m_optionA3D5Daily       = new InteractionOption("Guest Activity", GotoA3D5Daily);
            m_optionA4D1Daily       = new InteractionOption("Guest Activity", GotoA4D1Daily);
            m_optionA4D3Daily       = new InteractionOption("Guest Activity", GotoA4D3Daily);

            m_bunkPool1             = new InteractionOption("Party Guest List.", CompleteBunkParty1);
            m_bunkPool2             = new InteractionOption("Add Bunk to the Party Guest List.", CompleteBunkParty2);
            m_haroldSauna           = new InteractionOption("Book a sauna appointment for Betty.", CompleteHaroldSauna);
            m_sylviaKeycard         = new InteractionOption("Book a new keycard for Sylvia.", CompleteSylviaKeycard);
            m_bunkLiquor            = new InteractionOption("Order a liquor restock for the bar.", CompleteBunkLiquor);


            // On day 2.4, all three options in each set call the same handler, so the choice only
            // affects the label shown, not what happens next in this class.
            m_a2d4Betty1a = new InteractionOption("Write: Check in - Betty.", A2D4Betty);
            m_a2d4Betty1b = new InteractionOption("Write: Check in - Betty tt.", A2D4Betty);
            m_a2d4Betty1c = new InteractionOption("Write nothing.", A2D4Betty);

            m_a2d4Betty2a = new InteractionOption("Write: Check in - Betty.", A2D4Betty);
            m_a2d4Betty2b = new InteractionOption("Write:  Check in - One bag, with luggage.", A2D4Betty);
            m_a2d4Betty2c = new InteractionOption("Write nothing.", A2D4Betty);

            m_a2d4Betty3a = new InteractionOption("Write: Check in - Betty.", A2D4Betty);
            m_a2d4Betty3b = new InteractionOption("Write: Check in - Old hag.", A2D4Betty);
            m_a2d4Betty3c = new InteractionOption("Write nothing.", A2D4Betty);

            m_a2d4Betty4a = new InteractionOption("Write: Check in - Betty.", A2D4Betty);
            m_a2d4Betty4b = new InteractionOption("Write: Check in - Betty.  Check out - Me.", A2D4Betty);
            m_a2d4Betty4c = new InteractionOption("Write nothing.", A2D4Betty);

            m_a2d4Betty5a = new InteractionOption("Write: Check in - Betty.", A2D4Betty);
            m_a2d4Betty5b = new InteractionOption("Write: ...", A2D4Betty);
            m_a2d4Betty5c = new InteractionOption("Write nothing.", A2D4Betty);



            m_a2d4Harold1a = new InteractionOption("Write: Check in - Harold.", A2D4Harold);
            m_a2d4Harold1b = new InteractionOption("Write: Check in - Betty's Husband.", A2D4Harold);
            m_a2d4Harold1c = new InteractionOption("Write nothing.", A2D4Harold);

            m_a2d4Harold2a = new InteractionOption("Write: Check in - Harold.", A2D4Harold);
            m_a2d4Harold2b = new InteractionOption("Write: Check in - Harold. Again.", A2D4Harold);
            m_a2d4Harold2c = new InteractionOption("Write nothing.", A2D4Harold);

            m_a2d4Harold3a = new InteractionOption("Write: Check in - Harold.", A2D4Harold);
            m_a2d4Harold3b = new InteractionOption("Write: Check in - Harold.  Again.", A2D4Harold);
            m_a2d4Harold3c = new InteractionOption("Write nothing.", A2D4Harold);

            m_a2d4Harold4a = new InteractionOption("Write: Check in - Harold.", A2D4Harold);
            m_a2d4Harold4b = new InteractionOption("Write: Check in - A Man And, Inevitably, His Dog.", A2D4Harold);
            m_a2d4Harold4c = new InteractionOption("Write nothing.", A2D4Harold);

            m_a2d4Harold5a = new InteractionOption("Write: Check in - Harold.", A2D4Harold);
            m_a2d4Harold5b = new InteractionOption("Write: This is a farce.", A2D4Harold);
            m_a2d4Harold5c = new InteractionOption("Write nothing.", A2D4Harold);

            m_a2d4Harold6a = new InteractionOption("Write: Check in - Harold.", A2D4Harold);
            m_a2d4Harold6b = new InteractionOption("Write: I'm not doing this anymore.", A2D4Harold);
            m_a2d4Harold6c = new InteractionOption("Write nothing.", A2D4Harold);



            m_a2d4Bunk1a = new InteractionOption("Write: Check in - Bunk.", A2D4Bunk);
            m_a2d4Bunk1b = new InteractionOption("Write: Check in - Three time best-selling author Bunk.", A2D4Bunk);
            m_a2d4Bunk1c = new InteractionOption("Write nothing.", A2D4Bunk);
            
            m_a2d4Bunk2a = new InteractionOption("Write: Check in - Bunk.", A2D4Bunk);
            m_a2d4Bunk2b = new InteractionOption("Write: Check in - Bunkum.", A2D4Bunk);
            m_a2d4Bunk2c = new InteractionOption("Write nothing.", A2D4Bunk);
            
            m_a2d4Bunk3a = new InteractionOption("Write: Check in - Bunk.", A2D4Bunk);
            m_a2d4Bunk3b = new InteractionOption("Write: Check in - The best case for book burning I've ever met.", A2D4Bunk);
            m_a2d4Bunk3c = new InteractionOption("Write nothing.", A2D4Bunk);



            m_a2d4Sylvia1a = new InteractionOption("Write: Checking in - Sylvia.", A2D4Sylvia);
            m_a2d4Sylvia1b = new InteractionOption("Write: Checking in - Someone new for once.", A2D4Sylvia);
            m_a2d4Sylvia1c = new InteractionOption("Write nothing.", A2D4Sylvia);

            m_a2d4Sylvia2a = new InteractionOption("Write: Checking in - Sylvia.", A2D4Sylvia);
            m_a2d4Sylvia2b = new InteractionOption("Write: Checking in - Again.", A2D4Sylvia);
            m_a2d4Sylvia2c = new InteractionOption("Write nothing.", A2D4Sylvia);

            m_a2d4Sylvia3a = new InteractionOption("Write: Checking in - Sylvia.", A2D4Sylvia);
            m_a2d4Sylvia3b = new InteractionOption("Write: Checking in - Hat Trick.", A2D4Sylvia);
            m_a2d4Sylvia3c = new InteractionOption("Write nothing.", A2D4Sylvia);
        }
		
		/// <summary>
		/// Picks options from DayManager.currentDay, which must match one of these strings exactly.
		/// For an unlisted day, the error is logged and Prime is not called, so the panel keeps
		/// whatever it was primed with before.
		/// </summary>
		public void UpdatePanelProxy(){
			switch (DayManager.currentDay){
			case "2.4":
				SetA2D4();
				break;
			case "3.2":
				// Only one of the two party quest options is offered at a time, with BUNK_PARTY_1
				// checked first. If both quests are Active, BUNK_PARTY_2 appears only after the
				// first has succeeded and ShowDailyPanel re-primes the panel.
				if (QuestLog.GetQuestState(BUNK_PARTY_1) == QuestState.Active){
					m_panelProxy.Prime(this, m_bunkPool1, m_optionA3D2Daily);
				}
                else if (QuestLog.GetQuestState(BUNK_PARTY_2) == QuestState.Active){
                    m_panelProxy.Prime(this, m_bunkPool2, m_optionA3D2Daily);
                }
				else{
					m_panelProxy.Prime(this, m_optionA3D2Daily);
				}
				break;
			case "3.3":
					if (QuestLog.GetQuestState(HAROLD_SAUNA) == QuestState.Active) {
						m_panelProxy.Prime(this, m_haroldSauna, m_optionA3D3Daily);
					}
					else {
						m_panelProxy.Prime(this, m_optionA3D3Daily);
					}
				break;
			case "3.4":
				// Collects a variable number of options. When both quests are Active the order is
				// liquor, keycard, daily, and the daily option is always added last.
				List<InteractionOption> options3D4 = new List<InteractionOption>();

					if (QuestLog.GetQuestState(BUNK_LIQUOR_GET) == QuestState.Active) {
						options3D4.Add(m_bunkLiquor);
					}

                    if (QuestLog.GetQuestState(SYLVIA_KEYCARD) == QuestState.Active) {
                        options3D4.Add(m_sylviaKeycard);
                    }
							
					options3D4.Add(m_optionA3D4Daily);
					m_panelProxy.Prime(this, options3D4.ToArray());
					break;
			case "3.5":
					m_panelProxy.Prime(this, m_optionA3D5Daily);
					break;
			case "4.1":
					m_panelProxy.Prime(this, m_optionA4D1Daily);
					break;
			case "4.3":
					m_panelProxy.Prime(this, m_optionA4D3Daily);
					break;
			default:
				Debug.LogError("ERROR: " + DayManager.currentDay);
				break;
			}
		}

        /// <summary>
        /// Guests are checked in a fixed priority: Harold, Betty, Bunk, Sylvia, and only the first
        /// flag found true is used. When none is set, the panel is primed with the flag argument
        /// and no options.
        /// </summary>
        void SetA2D4() {
            if (DialogueLua.GetVariable(ON_HAROLD).asBool) {
                SetA2D4Harold();
            }
            else if (DialogueLua.GetVariable(ON_BETTY).asBool) {
                SetA2D4Betty();
            }
            else if (DialogueLua.GetVariable(ON_BUNK).asBool) {
                SetA2D4Bunk();
            }
            else if (DialogueLua.GetVariable(ON_SYLVIA).asBool) {
                SetA2D4Sylvia();
            }
            else {
                m_panelProxy.Prime(this, true);
            }
        }

        void SetA2D4Harold() {
            // Counts 1 to 6 pick an option set. Any other value, including 0 from an unset
            // variable, leaves the proxy primed as it was before. The Betty, Bunk and Sylvia
            // methods below follow the same rule with ranges 1 to 5, 1 to 3 and 1 to 3.
            switch (DialogueLua.GetVariable(HAROLD_COUNT).asInt) {
                case 1:
                    m_panelProxy.Prime(this, true, m_a2d4Harold1a, m_a2d4Harold1b, m_a2d4Harold1c);
                    break;
                case 2:
                    m_panelProxy.Prime(this, true, m_a2d4Harold2a, m_a2d4Harold2b, m_a2d4Harold2c);
                    break;
                case 3:
                    m_panelProxy.Prime(this, true, m_a2d4Harold3a, m_a2d4Harold3b, m_a2d4Harold3c);
                    break;
                case 4:
                    m_panelProxy.Prime(this, true, m_a2d4Harold4a, m_a2d4Harold4b, m_a2d4Harold4c);
                    break;
                case 5:
                    m_panelProxy.Prime(this, true, m_a2d4Harold5a, m_a2d4Harold5b, m_a2d4Harold5c);
                    break;
                case 6:
                    m_panelProxy.Prime(this, true, m_a2d4Harold6a, m_a2d4Harold6b, m_a2d4Harold6c);
                    break;
            }
        }

        void SetA2D4Betty() {
            switch (DialogueLua.GetVariable(BETTY_COUNT).asInt) {
                case 1:
                    m_panelProxy.Prime(this, true, m_a2d4Betty1a, m_a2d4Betty1b, m_a2d4Betty1c);
                    break;
                case 2:
                    m_panelProxy.Prime(this, true, m_a2d4Betty2a, m_a2d4Betty2b, m_a2d4Betty2c);
                    break;
                case 3:
                    m_panelProxy.Prime(this, true, m_a2d4Betty3a, m_a2d4Betty3b, m_a2d4Betty3c);
                    break;
                case 4:
                    m_panelProxy.Prime(this, true, m_a2d4Betty4a, m_a2d4Betty4b, m_a2d4Betty4c);
                    break;
                case 5:
                    m_panelProxy.Prime(this, true, m_a2d4Betty5a, m_a2d4Betty5b, m_a2d4Betty5c);
                    break;
            }
        }

        void SetA2D4Bunk() {
            switch (DialogueLua.GetVariable(BUNK_COUNT).asInt) {
                case 1:
                    m_panelProxy.Prime(this, true, m_a2d4Bunk1a, m_a2d4Bunk1b, m_a2d4Bunk1c);
                    break;
                case 2:
                    m_panelProxy.Prime(this, true, m_a2d4Bunk2a, m_a2d4Bunk2b, m_a2d4Bunk2c);
                    break;
                case 3:
                    m_panelProxy.Prime(this, true, m_a2d4Bunk3a, m_a2d4Bunk3b, m_a2d4Bunk3c);
                    break;
            }
        }

        void SetA2D4Sylvia() {
            switch (DialogueLua.GetVariable(SYLVIA_COUNT).asInt) {
                case 1:
                    m_panelProxy.Prime(this, true, m_a2d4Sylvia1a, m_a2d4Sylvia1b, m_a2d4Sylvia1c);
                    break;
                case 2:
                    m_panelProxy.Prime(this, true, m_a2d4Sylvia2a, m_a2d4Sylvia2b, m_a2d4Sylvia2c);
                    break;
                case 3:
                    m_panelProxy.Prime(this, true, m_a2d4Sylvia3a, m_a2d4Sylvia3b, m_a2d4Sylvia3c);
                    break;
            }
        }





        /// <summary>
        /// Exit runs first so the player is unfrozen and the ledger closed before the NPC's
        /// dialogue starts remotely. The three handlers below follow the same pattern.
        /// </summary>
        void A2D4Harold() {
            Exit();
            _harold._dialogueTrigger.RemoteInteract();
        }

        void A2D4Betty() {
            Exit();
            _betty._dialogueTrigger.RemoteInteract();
        }

        void A2D4Bunk() {
            Exit();
            _bunk._dialogueTrigger.RemoteInteract();
        }

        void A2D4Sylvia() {
            Exit();
            _sylvia._dialogueTrigger.RemoteInteract();
        }

        void GotoA3D2Daily() {
            // Selecting the day 3.2 daily entry also marks this quest as succeeded, by its literal
            // name, before the message is shown.
            QuestLog.SetQuestState("A3/D2/HaroldWantsBetty", QuestState.Success);
            StartCoroutine(ShowDailyPanel(_A3D2Daily));
        }

        void GotoA3D3Daily(){
            StartCoroutine(ShowDailyPanel(_A3D3Daily));
        }

        void GotoA3D4Daily(){
            StartCoroutine(ShowDailyPanel(_A3D4Daily));
        }

        void GotoA3D5Daily(){
            StartCoroutine(ShowDailyPanel(_A3D5Daily));
        }

        void GotoA4D1Daily(){
            StartCoroutine(ShowDailyPanel(_A4D1Daily));
        }

        void GotoA4D3Daily(){
            StartCoroutine(ShowDailyPanel(_A4D3Daily));
        }

		/// <summary>
		/// Shows a message and blocks until the interact input is pressed, then rebuilds and
		/// reopens the ledger panel.
		/// </summary>
		IEnumerator ShowDailyPanel(string panelText){
			MessagePanel.ShowMessage(panelText, true);
            // Resuming on the next frame keeps the same interact press that picked the option from
            // also dismissing the message in the frame it was shown.
            yield return null;
            while(true){
                if (GlobalInput.interactDown){
                    break;
                }
                yield return null;
            }
            // Two frames pass after the message closes before the panel is rebuilt.
            // UpdatePanelProxy then reads the quest states again, so an option whose quest was
            // just set to Success is dropped. For example, on day 3.2 after CompleteBunkParty1,
            // BUNK_PARTY_1 is no longer Active, so the panel shows m_bunkPool2 with the daily
            // option if BUNK_PARTY_2 is Active, or the daily option alone if it is not.
            MessagePanel.Exit();
            yield return null;
            yield return null;
            UpdatePanelProxy();
            ShowPanelProxy();
		}

        void CompleteBunkParty1(){
            // The quest state is set before ShowDailyPanel starts, so the re-prime at its end
            // already sees Success. Each of the following Complete methods relies on the same
            // order.
            PixelCrushers.DialogueSystem.QuestLog.SetQuestState(BUNK_PARTY_1, PixelCrushers.DialogueSystem.QuestState.Success);
            StartCoroutine(ShowDailyPanel("Bunk's name is conspicuously absent."));
        }

        void CompleteBunkParty2(){
            PixelCrushers.DialogueSystem.QuestLog.SetQuestState(BUNK_PARTY_2, PixelCrushers.DialogueSystem.QuestState.Success);
            StartCoroutine(ShowDailyPanel("The guest list has been amended."));
        }

        void CompleteHaroldSauna() {
            PixelCrushers.DialogueSystem.QuestLog.SetQuestState(HAROLD_SAUNA, PixelCrushers.DialogueSystem.QuestState.Success);
            StartCoroutine(ShowDailyPanel("Appointment booked. With a male masseur."));
        }

        void CompleteSylviaKeycard() {
            PixelCrushers.DialogueSystem.QuestLog.SetQuestState(SYLVIA_KEYCARD, PixelCrushers.DialogueSystem.QuestState.Success);
            StartCoroutine(ShowDailyPanel("A new keycard has been ordered for Sylvia."));
        }

        void CompleteBunkLiquor() {
            // Called before the quest is marked succeeded. Its effect is defined in DayA3D4.
            DayA3D4.DebugGetDrinks();
            PixelCrushers.DialogueSystem.QuestLog.SetQuestState(BUNK_LIQUOR_GET, PixelCrushers.DialogueSystem.QuestState.Success);
            StartCoroutine(ShowDailyPanel("A liquor delivery has been arranged."));
        }
    }
}
