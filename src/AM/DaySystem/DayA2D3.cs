/*
 * Sets up the day by placing the player and the three NPCs, turning on props, the indoor light
 * holder and three per-NPC lights, and freezing the player until DoStartDay. The liquor
 * interactives stay disabled during setup. Public entries, called from dialogue Lua or the
 * matching console commands, forward through the static s_instance captured at initialization to
 * private Do methods. Those methods change props, quest states, Lua variables and lights.
 * BunkTalksAgain and BunkElevator share one pattern: each clears Bunk's idle Lua variable, moves
 * him, plays a sting and starts his dialogue remotely one frame later. The Lua flag named by
 * _bunkDisengagedVar gates both of them.
 */
using AM.Audio;
using AM.Bespoke;
using AM.Interactives;
using AM.UI;
using PixelCrushers.DialogueSystem;
using System.Collections;
using UnityEngine;

namespace AM
{
    namespace DaySystem
    {
        /// <summary>
        /// Drives the third story day. Harold, Betty and Bunk each have their own conversation and
        /// light. Dialogue-script calls drive the liquor fetch, Bunk's pest scene and the lights
        /// going out. The day ends once Harold's quest has succeeded and the other two are over.
        /// </summary>
        public class DayA2D3 : Day
        {
            /// <summary>
            /// Written by DoInitializeDay. All public entries and console commands act on whichever
            /// A2D3 was initialized last.
            /// </summary>
            static DayA2D3 s_instance;

            // -------------------------------------------------------------------------------------------------------------

            [Header("Overheads")]
            public Day _nextDay;
            public DayItem _lobbyJumps;
            public InteractiveMap _map;
            /// <summary>
            /// Parent object turned on at initialization; the three DynamicLights below are then
            /// switched one by one from dialogue.
            /// </summary>
            public DayItem _lightsHolder;
            public DynamicLight _bunkLight;
            public DynamicLight _bettyLight;
            public DynamicLight _haroldLight;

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
            /// <summary>
            /// Name of a Dialogue System Lua variable read as a bool. When it is true,
            /// BunkTalksAgain returns at once and BunkElevator skips moving Bunk, but the pest
            /// quest is still failed.
            /// </summary>
            public string _bunkDisengagedVar;

            [Header("Props")]
            public DayItem _partyPeople;
            public DayItem _headCourts;
            public DayItem _coupleSunlounger;
            public DayItem _haroldBlueBook;
            public DayItem _bunkWine;

            [Header("Liquor Quest")]
            public DayItem _liquorClutter;
            /// <summary>
            /// Both liquor interactives are disabled at initialization, enabled together by
            /// PrimeBettyFetch and disabled again by FailBettyFetch.
            /// </summary>
            public Interactive_OneState _interactiveLiquorA;
            public Interactive_OneState _interactiveLiquorB;
            public string _liquorQuest;
            /// <summary>
            /// Stays off until SpawnSalt turns it on.
            /// </summary>
            public DayItem _salt1;

            [Header("Bunk Talks")]
            public string _pestQuest;
            /// <summary>
            /// Turned on by PrimeBunkPest and turned off again by DoBunkTalksAgain.
            /// </summary>
            public DayItem _pestTrigger;
            /// <summary>
            /// Bunk is moved here, and given _pestAnimation, when he talks again.
            /// </summary>
            public Transform _pestRelocate;
            public string _pestConversation;
            /// <summary>
            /// Name of the Lua variable that both Bunk pest steps set to false.
            /// </summary>
            public string _bunkIdleVariable;
            public string _pestAnimation;
            /// <summary>
            /// Where Bunk stands when BunkElevator runs while the setpiece is still engaged.
            /// </summary>
            public Transform _elevatorRelocate;
            public DayItem _elevator;
            /// <summary>
            /// PrimeBunkPest swaps _elevator for this setpiece ahead of Bunk's elevator scene.
            /// </summary>
            public DayItem _elevatorSetpiece;

            /// <summary>
            /// Must be exactly Success for EndBoomerDialogue to end the day.
            /// </summary>
            [Header("Harold Quest")]
            public string _haroldQuest;

            // -------------------------------------------------------------------------------------------------------------

            protected override void DoInitializeDay()
            {
                // Do the jump.
                DayManager.jumpDay = false;

                // Call the base...
                base.DoInitializeDay();

                // Store the instance...
                s_instance = this;

                // Lobby jumps on...
                _lobbyJumps.SetActive(true);

                // Set player location...
                PlayerProxy.motor.SetLocation(_playerSpawn);

                // Harold...
                _harold.Set(_haroldSpawn, _haroldConversation, _haroldAnimation);
                // Here the player-look flag is off for Harold and Betty, whereas A2D2 turns it on.
                _harold._headLook._canPlayerLook = false;

                // Refresh the map...
                _map.Refresh();

                // Betty...
                _betty.Set(_bettySpawn, _bettyConversation, _bettyAnimation);
                _betty._headLook._canPlayerLook = false;

                // Bunk...
                _bunk.Set(_bunkSpawn, _bunkConversation, _bunkAnimation);

                // Prop people on...
                _headCourts.SetActive(true);
                _coupleSunlounger.SetActive(true);
                _haroldBlueBook.SetActive(true);
                _liquorClutter.SetActive(true);
                _bunkWine.SetActive(true);

                // Interacts...
                _interactiveLiquorA.enabled = false;
                // Kept off until PrimeBettyFetch, so the liquor cannot be used before the fetch
                // begins.
                _interactiveLiquorB.enabled = false;

                // Conceirge lights on...
                _partyPeople.SetActive(true);
                ConciergeLights.instance.SetActive(true);

                // Indoors lights...
                _lightsHolder.SetActive(true);
                // All three lights start on. Each has its own off call from dialogue:
                // BunkLightOff, HaroldLightsOff and BettyLightsOff.
                _bunkLight.SetActive(true, false);
                _bettyLight.SetActive(true, false);
                _haroldLight.SetActive(true, false);

                // Player freeze...
                PlayerProxy.motor.freeze = true;
            }

            /// <summary>
            /// Releases the freeze set at the end of DoInitializeDay.
            /// </summary>
            protected override void DoStartDay()
            {
                // Call the base...
                base.DoStartDay();

                // Player unfreeze...
                PlayerProxy.motor.freeze = false;
            }

            /// <summary>
            /// Returns the inspector-assigned day, or null if nothing is assigned.
            /// </summary>
            protected override Day DoNextDay()
            {
                // Return the next day...
                return _nextDay;
            }

            // -------------------------------------------------------------------------------------------------------------

            // Called from the LUA...
            public void PrimeBettyFetch()
            {
                // Report...
                if (DayManager.showDebug == true) Debug.Log("Calling: A2/D3/PrimeBettyFetch");

                // Do it...
                s_instance.DoPrimeBettyFetch();
            }

            /// <summary>
            /// Console route for PrimeBettyFetch; like the other Debug methods it ignores its
            /// arguments and returns the command name.
            /// </summary>
            static string DebugPrimeBettyFetch(params string[] args)
            {
                // Do it...
                s_instance.PrimeBettyFetch();

                // Return...
                return "PrimeBettyFetch";
            }

            void DoPrimeBettyFetch()
            {
                _interactiveLiquorA.enabled = true;
                _interactiveLiquorB.enabled = true;
            }

            // -------------------------------------------------------------------------------------------------------------

            // Called from the LUA...
            public void FailBettyFetch()
            {
                // Report...
                if (DayManager.showDebug == true) Debug.Log("Calling: A2/D3/FailBettyFetch");

                // Do it...
                s_instance.DoFailBettyFetch();
            }

            static string DebugFailBettyFetch(params string[] args)
            {
                // Do it...
                s_instance.FailBettyFetch();

                // Return...
                return "FailBettyFetch";
            }

            /// <summary>
            /// Fails the liquor quest before disabling the interactives, then goes through the
            /// public SpawnSalt. That means the salt step also logs when debugging is on, and the
            /// salt and its sting appear on every failure.
            /// </summary>
            void DoFailBettyFetch()
            {
                // Quest failed...
                QuestLog.SetQuestState(_liquorQuest, QuestState.Failure);

                // Interacts off...
                _interactiveLiquorA.enabled = false;
                _interactiveLiquorB.enabled = false;

                // Spawn salt...
                SpawnSalt();
            }

            // -------------------------------------------------------------------------------------------------------------

            // Called from the LUA...
            public void SpawnSalt()
            {
                // Report...
                if (DayManager.showDebug == true) Debug.Log("Calling: A2/D3/SpawnSalt");

                // Do it...
                s_instance.DoSpawnSalt();
            }

            static string DebugSpawnSalt(params string[] args)
            {
                // Do it...
                s_instance.SpawnSalt();

                // Return...
                return "SpawnSalt";
            }

            /// <summary>
            /// Turns on the salt prop and plays its sting in the same call.
            /// </summary>
            void DoSpawnSalt()
            {
                // Salt prop on...
                _salt1.SetActive(true);
                Stings.Play(Sting.A2D3SaltAppears);
            }

            // -------------------------------------------------------------------------------------------------------------

            // Called from the LUA...
            public void BunkLightOff()
            {
                // Unlike most entries, this one has no debug log and no console command; it
                // forwards straight to s_instance.
                s_instance.DoBunkLightOff();
            }

            void DoBunkLightOff()
            {
                _bunkLight.SetActive(false, false);
            }

            // -------------------------------------------------------------------------------------------------------------

            // Called from the LUA...
            public void PrimeBunkPest()
            {
                // Report...
                if (DayManager.showDebug == true) Debug.Log("Calling: A2/D3/PrimeBunkPest");

                // Do it...
                s_instance.DoPrimeBunkPest();
            }

            static string DebugPrimeBunkPest(params string[] args)
            {
                // Do it...
                s_instance.PrimeBunkPest();

                // Return...
                return "PrimeBunkPest";
            }

            /// <summary>
            /// Turns on the trigger that leads into Bunk's pest scene. It also swaps the elevator
            /// for its setpiece now, so the swap is already in place before BunkElevator runs.
            /// </summary>
            void DoPrimeBunkPest()
            {
                // Enable pest trigger...
                _pestTrigger.SetActive(true);

                // Preempt the next setpiece...
                _elevator.SetActive(false);
                _elevatorSetpiece.SetActive(true);
            }

            // -------------------------------------------------------------------------------------------------------------

            // Called from the LUA...
            public void BunkTalksAgain()
            {
                // Cancel if the setpiece has disengaged...
                if (DialogueLua.GetVariable(_bunkDisengagedVar).asBool == true)
                {
                    // Don't do it!!
                    return;
                }

                // Otherwise report...
                if (DayManager.showDebug == true) Debug.Log("Calling: A2/D3/BunkTalksAgain");

                // Do it...
                s_instance.DoBunkTalksAgain();
            }

            /// <summary>
            /// Goes through BunkTalksAgain, so the console command also does nothing while the
            /// disengaged flag is true.
            /// </summary>
            static string DebugBunkTalksAgain(params string[] args)
            {
                // Do it...
                s_instance.BunkTalksAgain();

                // Return...
                return "BunkTalksAgain";
            }

            /// <summary>
            /// Freezes the player, clears Bunk's idle variable, moves and re-animates Bunk, and
            /// removes his wine and the pest trigger. It then has him face the player, plays a
            /// sting and opens his dialogue on the next frame.
            /// </summary>
            void DoBunkTalksAgain()
            {
                // Freeze player...
                PlayerProxy.motor.freeze = true;

                // Bunk idle off...
                DialogueLua.SetVariable(_bunkIdleVariable, false);

                // Bunk directly to spawn...
                _bunk.SetLocation(_pestRelocate);
                // The relocation and the animation change are both applied before the one-frame
                // wait, so Bunk is already in position when the dialogue opens.
                _bunk.SetAnimation(_pestAnimation);

                // Bunk props off...
                _bunkWine.SetActive(false);

                // To be safe, also disable the trigger...
                _pestTrigger.SetActive(false);

                // Player look at him...
                _bunk._dialogueTrigger.FacePlayer();

                // Audio call to action...
                Stings.Play(Sting.A2D3BunkPest1);

                // Wait...
                StartCoroutine(DoBunkTalksAgainDelayedInteract());
            }

            /// <summary>
            /// Waits one frame so the conversation starts only after the relocation, animation
            /// change and facing made this frame.
            /// </summary>
            IEnumerator DoBunkTalksAgainDelayedInteract()
            {
                // Yield...
                yield return null;

                // Delayed dialogue...
                _bunk._dialogueTrigger.RemoteInteract();
            }

            // -------------------------------------------------------------------------------------------------------------

            // Called from the LUA...
            public void BunkElevator()
            {
                // Report...
                if (DayManager.showDebug == true) Debug.Log("Calling: A2/D3/BunkElevator");

                // Do it...
                s_instance.DoBunkElevator();
            }

            static string DebugBunkElevator(params string[] args)
            {
                // Do it...
                s_instance.BunkElevator();

                // Return...
                return "BunkElevator";
            }

            /// <summary>
            /// Fails the pest quest and clears the idle variable regardless of the flag. Only the
            /// move to the elevator, the facing, the sting and the delayed dialogue depend on the
            /// disengaged flag still being false.
            /// </summary>
            void DoBunkElevator()
            {
                // Quest failed...
                QuestLog.SetQuestState(_pestQuest, QuestState.Failure);

                // Bunk idle off...
                DialogueLua.SetVariable(_bunkIdleVariable, false);

                // Setpiece still engaged?
                if (DialogueLua.GetVariable(_bunkDisengagedVar).asBool == false)
                {
                    // Bunk goes to elevator...
                    _bunk.SetLocation(_elevatorRelocate);

                    // Bunk sees player...
                    _bunk._dialogueTrigger.FacePlayer();

                    // Audio...
                    Stings.Play(Sting.A2D3BunkPest2);

                    // Wait...
                    StartCoroutine(DoBunkElevatorDelayedInteract());
                }
            }

            /// <summary>
            /// Starts Bunk's dialogue remotely one frame after his move to the elevator, in the
            /// same way as the BunkTalksAgain coroutine.
            /// </summary>
            IEnumerator DoBunkElevatorDelayedInteract()
            {
                // Yield...
                yield return null;

                // Delayed dialogue...
                _bunk._dialogueTrigger.RemoteInteract();
            }

            // -------------------------------------------------------------------------------------------------------------

            // Called from the LUA...
            public void HaroldLightsOff()
            {
                // No debug log and no console command; it turns off only Harold's light.
                s_instance.DoHaroldLightsOff();
            }

            void DoHaroldLightsOff()
            {
                _haroldLight.SetActive(false, false);
            }

            // -------------------------------------------------------------------------------------------------------------

            // Called from the LUA...
            public void HaroldAudioSting()
            {
                // Report...
                if (DayManager.showDebug == true) Debug.Log("Calling: A2/D3/HaroldAudioSting");

                // Do it...
                s_instance.DoHaroldAudioSting();
            }

            static string DebugHaroldAudioSting(params string[] args)
            {
                // Do it...
                s_instance.HaroldAudioSting();

                // Return...
                return "HaroldAudioSting";
            }

            /// <summary>
            /// Plays the Harold sting and makes no other change.
            /// </summary>
            void DoHaroldAudioSting()
            {
                // Final audio...
                Stings.Play(Sting.A2D3Harold);
            }

            // -------------------------------------------------------------------------------------------------------------

            // Called from the LUA...
            public void BettyLightsOff()
            {
                // No debug log and no console command; it turns off only Betty's light.
                s_instance.DoBettyLightsOff();
            }

            void DoBettyLightsOff()
            {
                _bettyLight.SetActive(false, false);
            }

            // -------------------------------------------------------------------------------------------------------------

            // Called from the LUA...
            public void EndBoomerDialogue()
            {
                // Report...
                if (DayManager.showDebug == true) Debug.Log("Calling: A2/D3/EndBoomerDialogue");

                // Do it...
                s_instance.DoEndBoomerDialogue();
            }

            /// <summary>
            /// Console route to the end check. It ends the day only when the quest states already
            /// qualify. For example, a liquor quest that is neither Success nor Failure gives 0
            /// when masked with Success | Failure, so nothing happens.
            /// </summary>
            static string DebugEndBoomerDialogue(params string[] args)
            {
                // Do it...
                s_instance.EndBoomerDialogue();

                // Return...
                return "EndBoomerDialogue";
            }

            /// <summary>
            /// Ends the day only when the Harold quest is Success and the liquor and pest quests are
            /// each Success or Failure (FailBettyFetch and BunkElevator fail them). EndBoomerDialogue
            /// is the only day end in this class, and it skips the message-panel close that A2D2 does.
            /// </summary>
            void DoEndBoomerDialogue()
            {
                // Case the day...
                if
                (
                    (QuestLog.GetQuestState(_haroldQuest) == QuestState.Success)
                    && ((QuestLog.GetQuestState(_liquorQuest) & (QuestState.Success | QuestState.Failure)) != 0)
                    && ((QuestLog.GetQuestState(_pestQuest) & (QuestState.Success | QuestState.Failure)) != 0)
                )
                {
                    // End the day...
                    DayManager.EndDay();
                }
            }

            // -------------------------------------------------------------------------------------------------------------

            [RuntimeInitializeOnLoadMethod]
            public static void RegisterDebug()
            {
                // Register console-commands...
                ConsoleCommandsRepository repository = ConsoleCommandsRepository.Instance;
                // Registration runs at load through RuntimeInitializeOnLoadMethod. These commands
                // fail until a day has set s_instance, and the three light-off entries have no
                // command here.
                repository.RegisterCommand("Day.A2D3.PrimeBettyFetch", DebugPrimeBettyFetch);
                repository.RegisterCommand("Day.A2D3.FailBettyFetch", DebugFailBettyFetch);
                repository.RegisterCommand("Day.A2D3.SpawnSalt", DebugSpawnSalt);
                repository.RegisterCommand("Day.A2D3.PrimeBunkPest", DebugPrimeBunkPest);
                repository.RegisterCommand("Day.A2D3.BunkTalksAgain", DebugBunkTalksAgain);
                repository.RegisterCommand("Day.A2D3.BunkElevator", DebugBunkElevator);
                repository.RegisterCommand("Day.A2D3.HaroldAudioSting", DebugHaroldAudioSting);
                repository.RegisterCommand("Day.A2D3.EndBoomerDialogue", DebugEndBoomerDialogue);
            }
        }
    }
}
