/*
 * Runs one story day. Initialization places the player, sets up Harold, Betty and Bunk, turns on
 * props and lights, and freezes the player until DoStartDay releases it. Dialogue Lua calls and
 * the matching console commands reach the scene through the static s_instance captured during
 * initialization. Each public entry logs when DayManager.showDebug is set and then forwards to a
 * private Do method. Collecting the toolbox completes its quest and swaps the carpark doors and
 * the elevator for their setpiece versions. Using a backdoor freezes the player, snaps the camera
 * to a door-group view and plays a card-reader animation; a coroutine ends the day once that
 * animation has played through.
 */
using UnityEngine;
using System.Collections;

using PixelCrushers.DialogueSystem;

using AM.Audio;

using AM.Interactives;

using AM.UI;
using AM.Bespoke;

namespace AM
{
    namespace DaySystem
    {
        public class DayA2D2 : Day
        {
        /// <summary>
        /// Written by DoInitializeDay. Every public entry and console command routes through it, so
        /// they act on the most recently initialized A2D2 rather than on the component that
        /// received the call.
        /// </summary>
        static DayA2D2 s_instance;

        // -------------------------------------------------------------------------------------------------------------

        [Header("Overheads")]
        public Day _nextDay;
        public DayItem _lobbyJumps;
        public InteractiveMap _map;

        [Header("NPCs - Couple")]
        public DayItemNPC _harold;
        public Transform _haroldSpawn;
        public string _haroldAnimation;
        [Space]
        public DayItemNPC _betty;
        public Transform _bettySpawn;
        public string _bettyAnimation;
        [Space]
        public string _coupleConversation;
        /// <summary>
        /// Harold and Betty are both given _coupleConversation and share this transform as their
        /// conversation focus, so either one opens the same couple dialogue.
        /// </summary>
        public Transform _coupleFocus;
        
        [Header("NPCs - Bunk")]
        public DayItemNPC _bunk;
        public Transform _bunkSpawn;
        public string _bunkAnimation;
        public string _bunkConversation;
        
        [Header("Props")]
        public DayItem _partyPeople;
        public DayItem _headCourts;
        public DayItem _coupleSunlounger;
        public DayItem _haroldBlueBook;

        [Header("Backdoor")]
        public DayItem _carparkDoors;
        public DayItem _carparkDoorsSetpiece;
        public string _backdoorQuest;

        [Header("Keycard Doors")]
        public DayItem _keycardSideDoors;
        public DayItem _keycardSideDoorsSetpiece;

        [Header("Elevator")]
        public DayItem _elevator;
        public DayItem _elevatorSetpiece;
        public string _elevatorVar;

        [Header("Toolbox")]
        public DayItem _toolBox;
        public string _toolBoxQuest;

        [Header("CarparkDoor")]
        public Transform _doorGroupLCamera;
        public Transform _doorGroupRCamera;
        public GameObject _oldReaderLL1;
        public GameObject _oldReaderLR2;
        public GameObject _oldReaderRL3;
        public GameObject _oldReaderRR4;
        public GameObject _readerLL1;
        public GameObject _readerLR2;
        public GameObject _readerRL3;
        public GameObject _readerRR4;
        
        public Animator _animatorLL1;
        public Animator _animatorLR2;
        public Animator _animatorRL3;
        public Animator _animatorRR4;

        // -------------------------------------------------------------------------------------------------------------

        bool m_usedBackdoor;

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

            // Refresh the map...
            _map.Refresh();

            // Harold...
            _harold.Set(_haroldSpawn, _coupleConversation, _haroldAnimation);
            _harold._headLook._canPlayerLook = true;
            // Both NPCs get a body weight of 0 but different head weights, 0.45 for Harold and 0.2
            // for Betty, so the two heads turn by different amounts.
            _harold._headLook._bodyWeight = 0f;
            _harold._headLook._headWeight = 0.45f;
            _harold.conversationFocus = _coupleFocus;

            // Betty...
            _betty.Set(_bettySpawn, _coupleConversation, _bettyAnimation);
            _betty._headLook._canPlayerLook = true;
            _betty._headLook._bodyWeight = 0f;
            _betty._headLook._headWeight = 0.2f;
            _betty.conversationFocus = _coupleFocus;

            // Bunk...
            _bunk.Set(_bunkSpawn, _bunkConversation, _bunkAnimation);
            // Only the look flag is set for Bunk; his head-look weights are left as they already
            // are.
            _bunk._headLook._canPlayerLook = true;
            
            // Prop people on...
            _headCourts.SetActive(true);
            _coupleSunlounger.SetActive(true);
            _haroldBlueBook.SetActive(true);
            _partyPeople.SetActive(true);
            
            // Conceirge lights on...
            ConciergeLights.instance.SetActive(true);

            // Toolbox props on...
            _toolBox.SetActive(true);

            // Player freeze...
            PlayerProxy.motor.freeze = true;
        }

        /// <summary>
        /// Releases the freeze applied at the end of DoInitializeDay, so the player cannot move
        /// between initialization and the start of the day.
        /// </summary>
        protected override void DoStartDay()
        {
            // Call the base...
            base.DoStartDay();

            // Player unfreeze...
            PlayerProxy.motor.freeze = false;
        }

        /// <summary>
        /// Returns whatever is assigned in the inspector; if nothing is assigned, the result is
        /// null.
        /// </summary>
        protected override Day DoNextDay()
        {
            // Return the next day...
            return _nextDay;
        }

        // -------------------------------------------------------------------------------------------------------------

        public void CollectToolbox()
        {
            // Report...
            if (DayManager.showDebug == true) Debug.Log("Calling A2/D2/CollectToolbox");

            // Do it...
            s_instance.DoCollectToolbox();
        }

        /// <summary>
        /// Console-command body. It ignores its arguments, takes the same path as the Lua call
        /// (including the debug log) and returns the command name to the console.
        /// </summary>
        static string DebugCollectToolbox(params string[] args)
        {
            // Do it...
            s_instance.CollectToolbox();

            // Return...
            return "CollectToolbox";
        }

        /// <summary>
        /// Marks the toolbox quest as Success and then swaps two live props for their setpiece
        /// versions: the carpark doors for the door setpiece and the elevator for the elevator
        /// setpiece.
        /// </summary>
        void DoCollectToolbox()
        {
            // Assert...
            QuestLog.SetQuestState(_toolBoxQuest, QuestState.Success);

            // Props...
            if (_carparkDoors != null) _carparkDoors.SetActive(false);
            // Each swap is null-guarded, so a missing inspector reference just skips that prop
            // instead of stopping the remaining swaps.
            if (_carparkDoorsSetpiece != null) _carparkDoorsSetpiece.SetActive(true);
            if (_elevator != null) _elevator.SetActive(false);
            if (_elevatorSetpiece != null) _elevatorSetpiece.SetActive(true);
        }

        // -------------------------------------------------------------------------------------------------------------

        public void PrimeElevator()
        {
            // Report...
            if (DayManager.showDebug == true) Debug.Log("Calling A2/D2/PrimeElevator");

            // Do it...
            s_instance.DoPrimeElevator();
        }

        /// <summary>
        /// Console route for PrimeElevator; it returns the command name to the console.
        /// </summary>
        static string DebugPrimeElevator(params string[] args)
        {
            // Do it...
            s_instance.PrimeElevator();

            // Return...
            return "PrimeElevator";
        }

        void DoPrimeElevator()
        {
        }

        // -------------------------------------------------------------------------------------------------------------

        public void PrimeKeycardDoors()
        {
            // Report...
            if (DayManager.showDebug == true) Debug.Log("Calling A2/D2/PrimeKeycardDoors");

            // Do it...
            s_instance.DoPrimeKeycardDoors();
        }

        /// <summary>
        /// Console route for PrimeKeycardDoors; it returns the command name to the console.
        /// </summary>
        static string DebugPrimeKeycardDoors(params string[] args)
        {
            // Do it...
            s_instance.PrimeKeycardDoors();

            // Return...
            return "PrimeKeycardDoors";
        }

        void DoPrimeKeycardDoors()
        {
        }

        // -------------------------------------------------------------------------------------------------------------

        // Called from the LUA...
        public void UseElevator()
        {
            // Report...
            if (DayManager.showDebug == true) Debug.Log("Calling A2/D2/UseElevator");

            // Do it...
            s_instance.DoUseElevator();
        }

        /// <summary>
        /// Console command for the dialogue call.
        /// </summary>
        static string DebugUseElevator(params string[] args)
        {
            // Do it...
            s_instance.UseElevator();

            // Return...
            return "UseElevator";
        }

        /// <summary>
        /// Hides the elevator and marks the elevator quest failed.
        /// </summary>
        void DoUseElevator()
        {
            // Props...
            _elevator.SetActive(false);

            // Assert...
            QuestLog.SetQuestState(_elevatorVar, QuestState.Failure);
        }

        // -------------------------------------------------------------------------------------------------------------

        // Called from the LUA...
        public void PrimeBackdoor()
        {
            // Report...
            if (DayManager.showDebug == true) Debug.Log("Calling: A2/D2/PrimeBackdoor");

            // Do it...
            s_instance.DoPrimeBackdoor();
        }

        /// <summary>
        /// Console route for PrimeBackdoor; it returns the command name to the console.
        /// </summary>
        static string DebugPrimeBackdoor(params string[] args)
        {
            // Do it...
            s_instance.PrimeBackdoor();

            // Return...
            return "PrimeBackdoor";
        }

        void DoPrimeBackdoor()
        {
        }

        // -------------------------------------------------------------------------------------------------------------

        // Called from the LUA...
        public void UseBackdoor(int door)
        {
            // Report...
            if (DayManager.showDebug == true) Debug.Log("Calling: A2/D2/UseBackdoor");

            // Do it...
            s_instance.DoUseBackdoor(door);
        }

        /// <summary>
        /// Always passes door 1, which is the LL1 reader with the left camera, so doors 2 to 4 can
        /// be reached only through the Lua call.
        /// </summary>
        static string DebugUseBackdoor(params string[] args)
        {
            // Do it...
            s_instance.UseBackdoor(1);

            // Return...
            return "UseBackdoor";
        }

        /// <summary>
        /// Freezes the player before choosing a door, so the player stays still for the whole
        /// reader animation until the coroutine calls EndDay.
        /// </summary>
        void DoUseBackdoor(int door)
        {
            // Player freeze...
            PlayerProxy.motor.freeze = true;

            // Doors 1 and 2 use the left camera anchor and the left sting, while doors 3 and 4 use
            // the right ones. Any other value matches no case, so only the freeze takes effect.
            switch (door)
            {
                case 1:
                _readerLL1.SetActive(true);
                PlayerProxy.camera.transform.position = _doorGroupLCamera.position;
                PlayerProxy.camera.transform.rotation = _doorGroupLCamera.rotation;
                // The coroutine gets the animator that belongs to the reader just activated, so
                // the day ends when that particular door's animation finishes.
                StartCoroutine(WaitForCarparkDoorAnimation(_animatorLL1));
                AM.Audio.Stings.Play(Sting.A2D2CarparkDoorL);
                break;

                case 2:
                _readerLR2.SetActive(true);
                PlayerProxy.camera.transform.position = _doorGroupLCamera.position;
                PlayerProxy.camera.transform.rotation = _doorGroupLCamera.rotation;
                StartCoroutine(WaitForCarparkDoorAnimation(_animatorLR2));
                AM.Audio.Stings.Play(Sting.A2D2CarparkDoorL);
                break;

                // Same steps as doors 1 and 2, but with the right-group camera anchor and sting.
                case 3:
                _readerRL3.SetActive(true);
                PlayerProxy.camera.transform.position = _doorGroupRCamera.position;
                PlayerProxy.camera.transform.rotation = _doorGroupRCamera.rotation;
                StartCoroutine(WaitForCarparkDoorAnimation(_animatorRL3));
                AM.Audio.Stings.Play(Sting.A2D2CarparkDoorR);
                break;

                case 4:
                _readerRR4.SetActive(true);
                PlayerProxy.camera.transform.position = _doorGroupRCamera.position;
                PlayerProxy.camera.transform.rotation = _doorGroupRCamera.rotation;
                StartCoroutine(WaitForCarparkDoorAnimation(_animatorRR4));
                AM.Audio.Stings.Play(Sting.A2D2CarparkDoorR);
                break;
            }
        }

        /// <summary>
        /// Waits one frame first so the animator can update after its reader object was activated.
        /// Without that wait, the first read could report a state from before activation. It then
        /// polls layer 0 until normalizedTime reaches 1, which is one full play of the current
        /// state; for a 2-second clip that is about 2 seconds. Only then does it call EndDay.
        /// </summary>
        IEnumerator WaitForCarparkDoorAnimation(Animator animator)
        {
            // Yield... 
            yield return null;

            // Wait for the animation to end...
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                // The condition is checked once per frame. A looping state still passes 1 once its
                // first cycle ends, so the loop exits either way.
                yield return null;
            }

            // End the day...
            EndDay();
        }

        /// <summary>
        /// Shared by the coroutine and the console command. It force-closes any open message panel
        /// before DayManager.EndDay runs, so no panel stays up across the day change.
        /// </summary>
        public void EndDay()
        {
            // Report...
            if (DayManager.showDebug == true) Debug.Log("Calling: A2/D2/EndDay");

            // Force close any message panel...
            AM.UI.MessagePanel.ForceExit();

            // Call the manager...
            DayManager.EndDay();
        }

        /// <summary>
        /// Console route that ends the day straight away, without using a door.
        /// </summary>
        static string DebugEndDay(params string[] args)
        {
            // Do it...
            s_instance.EndDay();

            // Return...
            return "EndDay";
        }

        // -------------------------------------------------------------------------------------------------------------

        [RuntimeInitializeOnLoadMethod]
        public static void RegisterDebug()
        {
            // Register console-commands...
            ConsoleCommandsRepository repository = ConsoleCommandsRepository.Instance;
            // Registered at load through RuntimeInitializeOnLoadMethod, before any day exists. The
            // commands fail until s_instance has been set.
            repository.RegisterCommand("Day.A2D2.CollectToolbox", DebugCollectToolbox);
            repository.RegisterCommand("Day.A2D2.PrimeElevator", DebugPrimeElevator);
            repository.RegisterCommand("Day.A2D2.UseElevator", DebugUseElevator);
            repository.RegisterCommand("Day.A2D2.PrimeKeycardDoors", DebugPrimeKeycardDoors);
            repository.RegisterCommand("Day.A2D2.PrimeBackdoor", DebugPrimeBackdoor);
            // The console form always uses door 1, as DebugUseBackdoor shows.
            repository.RegisterCommand("Day.A2D2.UseBackdoor", DebugUseBackdoor);
            repository.RegisterCommand("Day.A2D2.EndDay", DebugEndDay);
        }
        }
    }
}
