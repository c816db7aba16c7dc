/*
 * Drives one scripted day: it places the player and five NPCs, then moves the day's story through
 * Kara's lobby moves, Sylvia's package count, Bunk's luggage run, Betty's boiler quests, a
 * courtyard gathering and the day's end. Most beats have a public method that logs when
 * DayManager.showDebug is on and forwards to a private Do method on the static s_instance, plus a
 * static Debug wrapper that is registered as a console command at load. s_instance is assigned
 * only in DoInitializeDay, so every entry point depends on that having run first. State is shared
 * through Dialogue System Lua variables and quest states, and through scene objects toggled by
 * SetActive or enabled. DoStartDay plays the wake-up camera animation and passes it a callback
 * that opens Kara's first conversation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using AM.Audio;
using AM.Interactives;
using AM.Bespoke;

using PixelCrushers.DialogueSystem;

namespace AM.DaySystem
{
    public class DayA3D3 : Day
    {
        /// <summary>
        /// The instance that the static debug commands and the public beat methods act on. It is
        /// set in DoInitializeDay and replaced each time a day of this type initializes.
        /// </summary>
        static DayA3D3 s_instance;

        //==============================

        [Header("Overheads")]

        public Day _nextDay;
        public DayItem _lobbyJumps;
        public DayItem _head;
        public DayItem _ledger;
        public DayItem _conciergeJump;
        public InteractiveMap _map;
        public Transform _wakeupMount;

        //==============================
        
        [Header("NPCs - Harold")]

        public DayItemNPC _harold;
        public Transform _haroldSpawn;
        public string _haroldAnimation;
        public string _haroldConversation;
        
        [Header("NPCs - Betty")]

        public DayItemNPC _betty;
        public Transform _bettySpawn;
        public string _bettyAnimation;
        public string _bettyConversation;
        
        [Header("NPCs - Bunk")]

        public DayItemNPC _bunk;
        public Transform _bunkSpawn;
        public string _bunkAnimation;
        public string _bunkConversation;
        
        [Header("NPCs - Sylvia")]

        public DayItemNPC _sylvia;
        public Transform _sylviaSpawn;
        public string _sylviaAnimation;
        public string _sylviaConversation;
        
        [Header("NPCs - Kara")]

        public DayItemNPC _kara;
        public Transform _karaSpawn;
        public string _karaAnimation;
        public string _karaConversation;
        public DayItem _karaLobbyRelocateTrigger;
        public Transform _karaLobbyRelocate;
        public string _karaLobbyRelocateAnimation;
        /// <summary>
        /// Second lobby spot for Kara, used with _karaLobby2RelocateAnimation once the heat quest
        /// is fixed.
        /// </summary>
        public Transform _karaLobbyRelocate2;
        public string _karaLobby2RelocateAnimation;
        public string _karaLobbyConversation;
        public DayItem _arm;

        //==============================

        const string DOOR_VAR = "Global/Doors";
        
        //==============================
        
        [Header("Sylvia Package")]

        public DayItem _oldPackages;
        public DayItem _sylviaPackages;
        /// <summary>
        /// Name of a Lua integer that DoSylviaPackageInteract raises by one for each package
        /// interaction.
        /// </summary>
        public string _luggageCheckCountVariable;
        public Interactive_OneState[] _sylviaIndividualPackages;

        //==============================
        
        [Header("Bunk Luggage")]

        public DayItem _standardLuggageDump;
        public DayItem _bunkLuggageDump;
        public DayItem _bunkLuggageHolder;
        public Interactive_OneState[] _luggageInteractives;
        /// <summary>
        /// Name of the Lua boolean that records whether the luggage last picked up was the right
        /// one. GetRightLuggage sets it true and GetWrongLuggage sets it false.
        /// </summary>
        public string _rightLugaggeVariable;
        /// <summary>
        /// Name of the Lua boolean that is true while luggage is carried. GetLuggage sets it and
        /// DoDeliverWrongLuggage clears it.
        /// </summary>
        public string _hasLuggageVariable;
        public DayItem _wrongLuggageProp1;
        public DayItem _wrongLuggageProp2;
        public DayItem _rightLuggageProp;
        /// <summary>
        /// Counts wrong deliveries so far. Only the first two change the scene, each showing one
        /// more wrong-luggage prop.
        /// </summary>
        int m_wrongLuggageCount;
        
        //==============================
        
        [Header("Betty Boiler")]

        public DayItem _boiler;
        public Interactive_BoilerPanel _boilerInteractive;
        public string _fixPressureQuest;
        public string _fixHeatQuest;
        
        //==============================
        
        [Header("Courtyard")]

        public Transform _karaRelocateCourtyard;
        public string _karaCourtyardAnimation;
        public Transform _haroldRelocateCourtyard;
        public string _haroldCourtyardAnimation;
        public Transform _bettyRelocateCourtyard;
        public string _bettyCourtyardAnimation;
        public Transform _bunkRelocateCourtyard;
        public string _bunkCourtyardAnimation;
        public Transform _sylviaRelocateCourtyard;
        public string _sylviaCourtyardAnimation;
        public string _karaConversationCourtyard;
        public DayItem _courtyardConversationTrigger;
        public string _courtyardQuest;
        public DayItem _courtyardStingTrigger;

        [Space]
        
        public Transform _boomerCourtyardFocus;
        /// <summary>
        /// Courtyard arrival point. The jump starts two units behind it, and the player ends on it
        /// facing its rotation.
        /// </summary>
        public Transform _boomerCourtyardJumpTarget;

        //==============================

        public DayA3D3() 
        {
            
        }
        /// <summary>
        /// Moves the player to _playerSpawn, opens the doors Lua variable, places every NPC at its
        /// spawn with its conversation and animation, and shows Bunk's luggage dump in place of the
        /// standard one. The motor is left frozen here, and DoStartDay freezes it again.
        /// </summary>
        protected override void DoInitializeDay()
        {
            DayManager.jumpDay = true;

            // Assigned first, so every beat and console command that runs afterwards reaches this
            // day.
            s_instance = this;
            
            _lobbyJumps.SetActive(true);
            
            PlayerProxy.motor.SetLocation(_playerSpawn);
            DialogueLua.SetVariable(DOOR_VAR, true);
            
            _map.Refresh();

            _harold.Set(_haroldSpawn, _haroldConversation, _haroldAnimation);
            // Only Harold and Betty have head-look toward the player turned off.
            _harold._headLook._canPlayerLook = false;
            _betty.Set(_bettySpawn, _bettyConversation, _bettyAnimation);
            _betty._headLook._canPlayerLook = false;
            _bunk.Set(_bunkSpawn, _bunkConversation, _bunkAnimation);
            _sylvia.Set(_sylviaSpawn, _sylviaConversation, _sylviaAnimation);
            _kara.Set(_karaSpawn, _karaConversation, _karaAnimation);

            _standardLuggageDump.SetActive(false);
            _bunkLuggageDump.SetActive(true);
            _head.SetActive(true);
            _ledger.SetActive(true);
            _karaLobbyRelocateTrigger.SetActive(true);
            _conciergeJump.SetActive(true);

            // The stage is reset to Idle before SetA3D3Default runs. The pressure and heat beats
            // later set it to Pressure1 and Heat1.
            _boilerInteractive.boilerStage = Interactive_BoilerPanel.BoilerStage.Idle;
            _boilerInteractive.SetA3D3Default();

            ConciergeLights.instance.SetActive(true);

            PlayerProxy.motor.freeze = true;
        }
        /// <summary>
        /// Runs the base start, then places the camera at _wakeupMount and plays the wake-up
        /// animation. KaraOPConversation is passed as its callback, so Kara's opening conversation
        /// starts from there.
        /// </summary>
        protected override void DoStartDay()
        {
            base.DoStartDay();
            
            PlayerProxy.motor.freeze = true;
            
            PlayerProxy.camera.transform.position = _wakeupMount.position;
            PlayerProxy.camera.transform.rotation = _wakeupMount.rotation;
            PlayerProxy.cameraProxy.WakeupAnim(KaraOPConversation);
        }
        void KaraOPConversation()
        {
            // Set before RemoteInteract so the trigger skips its animation for this opening
            // conversation. The courtyard jump later calls RemoteInteract without setting it.
            _kara._dialogueTrigger.skipAnimation = true;
            _kara._dialogueTrigger.RemoteInteract();
        }
        protected override Day DoNextDay()
        {
            return _nextDay;
        }
        //==============================
        
        public void PostVillas()
        {
            // Like every beat below, this logs only when DayManager.showDebug is on, then acts on
            // s_instance rather than this. A call on any DayA3D3 therefore reaches the initialized
            // day.
            if (DayManager.showDebug)
            {
                Debug.Log("Calling A3/D3/PostVillas");
            }

            s_instance.DoPostVillas();
        }
        
        /// <summary>
        /// Ignores its arguments and calls DoPostVillas directly, so unlike most commands here it
        /// skips the public method and its debug log.
        /// </summary>
        static string DebugPostVillas(params string[] args)
        {
            s_instance.DoPostVillas();
            return "PostVillas";
        }
        
        void DoPostVillas()
        {
            // Kara moves to the lobby spot with her lobby conversation and lobby animation.
            _kara.Set(_karaLobbyRelocate, _karaLobbyConversation, _karaLobbyRelocateAnimation);
        }
        
        //==============================
        
        void KaraLobbyRelocate()
        {
            // This method is private, so within this class only the registered console command
            // reaches it.
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/KaraLobbyRelocate");
            }
            
            s_instance.DoKaraLobbyRelocate();
        }
        
        static string DebugKaraLobbyRelocate(params string[] args)
        {
            s_instance.KaraLobbyRelocate();
            return "KaraLobbyRelocate";
        }
        
        public void DoKaraLobbyRelocate()
        {
            /* no op */
        }

        //==============================
        
        public void PrimeSylviaPackage()
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/PrimeSylviaPackage");
            }
            
            s_instance.DoPrimeSylviaPackage();
        }
        
        static string DebugPrimeSylviaPackage(params string[] args)
        {
            s_instance.PrimeSylviaPackage();
            return "PrimeSylviaPackage";
        }
        
        /// <summary>
        /// Hides the old package set and shows Sylvia's. Her individual packages then feed
        /// SylviaPackageInteract.
        /// </summary>
        void DoPrimeSylviaPackage()
        {
            _oldPackages.SetActive(false);
            _sylviaPackages.SetActive(true);
        }

        //==============================
        
        public void SylviaPackageInteract(int packageID)
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/SylviaPackageInteract");
            }
            
            s_instance.DoSylviaPackageInteract(packageID);
        }

        static string DebugSylviaPackageInteract(params string[] args)
        {
            int i = 0;
            // Returns a failure message when no argument is given or the first one is not an
            // integer, and ignores any extra arguments. For example, "2" forwards packageID 2.
            if (args == null || args.Length == 0 || !int.TryParse(args[0], out i))
            {
                return "Failed: Please specify a valid integer";
            }

            s_instance.SylviaPackageInteract(i);
            return "SylviaPackageInteract";
        }
        
        /// <summary>
        /// Reads the Lua counter, adds one and writes it back, so a counter at 2 becomes 3. It then
        /// disables the package at packageID, which must be a valid index into
        /// _sylviaIndividualPackages.
        /// </summary>
        void DoSylviaPackageInteract(int packageID)
        {
            int check = DialogueLua.GetVariable(_luggageCheckCountVariable).asInt;
            check++;
            DialogueLua.SetVariable(_luggageCheckCountVariable, check);
            
            _sylviaIndividualPackages[packageID].enabled = false;
        }

        //==============================
        
        public void PrimeLuggage()
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/PrimeLuggage");
            }
            
            s_instance.DoPrimeLuggage();
        }
        
        static string DebugPrimeLuggage(params string[] args)
        {
            s_instance.PrimeLuggage();
            return "PrimeLuggage";
        }
        
        /// <summary>
        /// Showing the holder is the whole priming step. Pickups then come through GetWrongLuggage
        /// or GetRightLuggage.
        /// </summary>
        void DoPrimeLuggage()
        {
            _bunkLuggageHolder.SetActive(true);
        }
        
        public void GetWrongLuggage()
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/GetWrongLuggage");
            }
            
            s_instance.DoGetWrongLuggage();
        }
        
        static string DebugGetWrongLuggage(params string[] args)
        {
            s_instance.GetWrongLuggage();
            return "GetWrongLuggage";
        }
        
        /// <summary>
        /// Records which luggage was taken before GetLuggage runs, so both Lua flags are written in
        /// the same call.
        /// </summary>
        void DoGetWrongLuggage()
        {
            DialogueLua.SetVariable(_rightLugaggeVariable, false);
            GetLuggage();
        }
        
        public void GetRightLuggage()
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/GetRightLuggage");
            }
            
            s_instance.DoGetRightLuggage();
        }
        
        static string DebugGetRightLuggage(params string[] args)
        {
            s_instance.GetRightLuggage();
            return "GetRightLuggage";
        }
        
        void DoGetRightLuggage()
        {
            DialogueLua.SetVariable(_rightLugaggeVariable, true);
            GetLuggage();
        }
        
        /// <summary>
        /// Shared tail of both pickups. It marks luggage as carried and disables every luggage
        /// interactive, which stay off until DoDeliverWrongLuggage enables them again. An empty
        /// array simply skips the loop.
        /// </summary>
        void GetLuggage()
        {
            DialogueLua.SetVariable(_hasLuggageVariable, true);
            for (int i = 0; i < _luggageInteractives.Length; ++i)
            {
                _luggageInteractives[i].enabled = false; 
            }
        }
        
        public void DeliverWrongLuggage()
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/DeliverWrongLuggage");
            }
            
            s_instance.DoDeliverWrongLuggage();
        }
        
        static string DebugDeliverWrongLuggage(params string[] args)
        {
            s_instance.DeliverWrongLuggage();
            return "DeliverWrongLuggage";
        }
        
        /// <summary>
        /// Undoes GetLuggage by clearing the carried flag and re-enabling every luggage interactive
        /// for another pick.
        /// </summary>
        void DoDeliverWrongLuggage()
        {
            DialogueLua.SetVariable(_hasLuggageVariable, false);
            for (int i = 0; i < _luggageInteractives.Length; ++i)
            {
                _luggageInteractives[i].enabled = true; 
            }

            // Shows one prop per wrong delivery: count 0 shows prop 1 and count 1 shows prop 2.
            // From the third delivery on, only the counter and the sting change.
            if (m_wrongLuggageCount == 0)
            {
                _wrongLuggageProp1.SetActive(true);
            }
            else if (m_wrongLuggageCount == 1)
            {
                _wrongLuggageProp2.SetActive(true);
            }

            // Incremented after the check, so the first delivery is seen as count 0.
            m_wrongLuggageCount++;
            
            Stings.Play(Sting.A3D3DeliverLuggage);
        }
        
        public void CompleteBunkLuggage()
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/CompleteBunkLuggage");
            }
            
            s_instance.DoCompleteBunkLuggage();
        }
        
        static string DebugCompleteBunkLuggage(params string[] args)
        {
            s_instance.CompleteBunkLuggage();
            return "CompleteBunkLuggage";
        }
        
        /// <summary>
        /// Shows the right prop and plays the same sting as a wrong delivery. The luggage
        /// interactives and the carried flag stay as GetLuggage left them.
        /// </summary>
        void DoCompleteBunkLuggage()
        {
            _rightLuggageProp.SetActive(true);
            
            Stings.Play(Sting.A3D3DeliverLuggage);
        }

        //==============================
        
        public void PrimePressureQuest()
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/PrimePressureQuest");
            }
            
            s_instance.DoPrimePressureQuest();
        }
        
        static string DebugPrimePressureQuest(params string[] args)
        {
            s_instance.PrimePressureQuest();
            return "PrimePressureQuest";
        }
        
        void DoPrimePressureQuest()
        {
            // Only the panel stage changes here. FixPressure later sets the quest named by
            // _fixPressureQuest to Success.
            _boilerInteractive.boilerStage = Interactive_BoilerPanel.BoilerStage.Pressure1;
        }
        
        public void FixPressure()
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/FixPressure");
            }
            
            s_instance.DoFixPressure();
        }
        
        static string DebugFixPressure(params string[] args)
        {
            s_instance.FixPressure();
            return "FixPressure";
        }
        
        void DoFixPressure()
        {
            // Marks the pressure quest successful but leaves the boiler stage unchanged. PrimeHeat
            // is what sets the next stage.
            QuestLog.SetQuestState(_fixPressureQuest, QuestState.Success);
        }
        
         public void PrimeHeat()
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/PrimeHeat");
            }
            
            s_instance.DoPrimeHeat();
        }
        
        static string DebugPrimeHeat(params string[] args)
        {
            s_instance.PrimeHeat();
            return "PrimeHeat";
        }
        
        void DoPrimeHeat()
        {
            // The heat stage is assigned outright, just like the pressure stage, without checking
            // the panel's current stage.
            _boilerInteractive.boilerStage = Interactive_BoilerPanel.BoilerStage.Heat1;
        }
        
        public void FixHeat()
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/FixHeat");
            }
            
            s_instance.DoFixHeat();
        }
        
        static string DebugFixHeat(params string[] args)
        {
            s_instance.FixHeat();
            return "FixHeat";
        }
        
        /// <summary>
        /// Besides marking the heat quest successful, this moves Kara to the second lobby spot with
        /// its animation. Her conversation is left unchanged.
        /// </summary>
        void DoFixHeat()
        {
            QuestLog.SetQuestState(_fixHeatQuest, QuestState.Success);
            
            _kara.SetLocation(_karaLobbyRelocate2);
            _kara.SetAnimation(_karaLobby2RelocateAnimation);
        }

        //==============================

        public void InitializeCourtyardConversation()
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/InitializeCourtyardConversation");
            }
            
            s_instance.DoInitializeCourtyardConversation();
        }
        
        static string DebugInitializeCourtyardConversation(params string[] args)
        {
            s_instance.InitializeCourtyardConversation();
            return "InitializeCourtyardConversation";
        }

        void DoInitializeCourtyardConversation()
        {
            // Runs the courtyard setup in a coroutine on s_instance, so it proceeds only while
            // that component stays active.
            StartCoroutine(DelayInitializeCourtyardConversation());
        }

        IEnumerator DelayInitializeCourtyardConversation()
        {
            // Waits two frames before changing anything.
            yield return null;
            yield return null;
            
            _kara.SetLocation(_karaRelocateCourtyard);
            _kara.SetAnimation(_karaCourtyardAnimation);
            // Every NPC gets Kara's courtyard conversation, so talking to any of the five starts
            // the same one.
            _kara.SetConversation(_karaConversationCourtyard);
            _harold.SetConversation(_karaConversationCourtyard);
            _betty.SetConversation(_karaConversationCourtyard);
            _bunk.SetConversation(_karaConversationCourtyard);
            _sylvia.SetConversation(_karaConversationCourtyard);

            // Kara keeps her own courtyard animation, while the other four share the "Idle A"
            // animation name.
            _bunk.SetAnimation("Idle A");
            _betty.SetAnimation("Idle A");
            _harold.SetAnimation("Idle A");
            _sylvia.SetAnimation("Idle A");
            
            _harold.SetLocation(_haroldRelocateCourtyard);
            _betty.SetLocation(_bettyRelocateCourtyard);
            _bunk.SetLocation(_bunkRelocateCourtyard);
            _sylvia.SetLocation(_sylviaRelocateCourtyard);
            
            // The head prop is swapped for the arm, and the conversation and sting triggers are
            // switched on. DoStartCourtyardConversation later turns the conversation trigger off
            // again.
            _courtyardConversationTrigger.SetActive(true);
            _head.SetActive(false);
            _arm.SetActive(true);
            
            _courtyardStingTrigger.SetActive(true);
        }
        
        public void StartCourtyardConversation()
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/StartCourtyardConversation");
            }
            
            s_instance.DoStartCourtyardConversation();
        }
        
        static string DebugStartCourtyardConversation(params string[] args)
        {
            s_instance.StartCourtyardConversation();
            return "StartCourtyardConversation";
        }

        void DoStartCourtyardConversation()
        {
            // Hides the conversation trigger and sets the courtyard quest Active before starting
            // the jump coroutine.
            _courtyardConversationTrigger.SetActive(false);
            QuestLog.SetQuestState(_courtyardQuest, QuestState.Active);
            
            StartCoroutine(JumpToCourtyardConversation());
        }
        
        IEnumerator JumpToCourtyardConversation()
        {
            // Starts two units behind the target along its forward axis, so the player slides
            // forward into place. For example, a target at (0,0,10) facing +z gives a start of
            // (0,0,8).
            var startPoint = _boomerCourtyardJumpTarget.position + _boomerCourtyardJumpTarget.transform.forward * -2.0f;
            
            // The whiteout, the lens distortion and the target facing are each set once before the
            // slide.
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.cameraProxy._shudderLensDistortion.enabled = true;
            PlayerProxy.motor.SetRotation(_boomerCourtyardJumpTarget.rotation);
            
            // t rises by deltaTime / 0.15, so the slide lasts about 0.15 seconds. At 60 fps each
            // step is about 0.11, which is roughly nine frames. The distortion weight falls from 1
            // toward 0 as t rises.
            for (float t = 0; t < 1.0f; )
            {
                PlayerProxy.motor.SetLocation(Vector3.Lerp(startPoint, _boomerCourtyardJumpTarget.position, t));
                PlayerProxy.cameraProxy._shudderLensDistortion.weight = 1.0f - t;

                yield return null;

                t += Time.deltaTime / 0.15f;
            }
            
            // The last lerp inside the loop used a t below 1, so the distortion is zeroed here and
            // the player is snapped exactly onto the target.
            PlayerProxy.cameraProxy._shudderLensDistortion.weight = 0;
            PlayerProxy.cameraProxy._shudderLensDistortion.enabled = false;
            
            PlayerProxy.motor.SetLocation(_boomerCourtyardJumpTarget.position);
            
            // Holds for about half a second plus one more frame, then opens Kara's conversation
            // remotely with _boomerCourtyardFocus as its focus.
            for (float t = 0; t < 0.5f;)
            {
                yield return null;
                t += Time.deltaTime;
            }
            
            yield return null;

            _kara.conversationFocus = _boomerCourtyardFocus;
            _kara._dialogueTrigger.RemoteInteract();
        }
        
        //------------------------------
        
        public void CourtyardSting()
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/CourtyardSting");
            }
            
            s_instance.DoCourtyardSting();
        }
        
        static string DebugCourtyardSting(params string[] args)
        {
            s_instance.CourtyardSting();
            return "CourtyardSting";
        }
        
        void DoCourtyardSting()
        {
            // Starts the courtyard sting, which DoEndDay stops.
            Stings.Play(Sting.A3D3CourtyardMeanings);
        }
        
        //------------------------------
        
        public void EndDay()
        {
            if (DayManager.showDebug)
            {
                Debug.Log("Calling: A3/D3/EndDay");
            }
            
            s_instance.DoEndDay();
        }
        
        static string DebugEndDay(params string[] args)
        {
            s_instance.EndDay();
            return "EndDay";
        }
        
        void DoEndDay()
        {
            // Stops the courtyard sting before handing over to DayManager.EndDay.
            Stings.Stop(Sting.A3D3CourtyardMeanings);
            
            DayManager.EndDay();
        }

        //==============================
        
        [RuntimeInitializeOnLoadMethod]
        public static void RegisterDebug()
        {
            // Runs at load through RuntimeInitializeOnLoadMethod and maps each console name to its
            // static handler. Each handler returns its own name as the console reply, except that
            // SylviaPackageInteract returns a failure message when its argument is bad.
            var repo = ConsoleCommandsRepository.Instance;

            repo.RegisterCommand("Day.A3D3.PrimeLuggage", DebugPrimeLuggage);
            repo.RegisterCommand("Day.A3D3.GetWrongLuggage", DebugGetWrongLuggage);
            repo.RegisterCommand("Day.A3D3.GetRightLuggage", DebugGetRightLuggage);
            repo.RegisterCommand("Day.A3D3.DeliverWrongLuggage", DebugDeliverWrongLuggage);
            repo.RegisterCommand("Day.A3D3.CompleteBunkLuggage", DebugCompleteBunkLuggage);

            repo.RegisterCommand("Day.A3D3.PostVillas", DebugPostVillas);
            repo.RegisterCommand("Day.A3D3.KaraLobbyRelocate", DebugKaraLobbyRelocate);
            repo.RegisterCommand("Day.A3D3.PrimeSylviaPackage", DebugPrimeSylviaPackage);
            repo.RegisterCommand("Day.A3D3.SylviaPackageInteract", DebugSylviaPackageInteract);
            
            repo.RegisterCommand("Day.A3D3.PrimePressureQuest", DebugPrimePressureQuest);
            repo.RegisterCommand("Day.A3D3.FixPressure", DebugFixPressure);
            repo.RegisterCommand("Day.A3D3.PrimeHeat", DebugPrimeHeat);
            repo.RegisterCommand("Day.A3D3.FixHeat", DebugFixHeat);
            
            repo.RegisterCommand("Day.A3D3.InitializeCourtyardConversation", DebugInitializeCourtyardConversation);
            repo.RegisterCommand("Day.A3D3.StartCourtyardConversation", DebugStartCourtyardConversation);
            repo.RegisterCommand("Day.A3D3.CourtyardSting", DebugCourtyardSting);
            repo.RegisterCommand("Day.A3D3.EndDay", DebugEndDay);
        }
    }
}
