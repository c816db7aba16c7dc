/*
 * Drives a scripted day. Initialization places the player outside with interaction off, and the
 * tentacle setpiece hands off to MoveInside, which moves everyone indoors. A quest swaps in a
 * special elevator button, and pressing it starts an elevator ride that restarts itself through
 * the camera's generic animation callback until the elevator conversation cancels it. EndDay
 * closes the dialogue avatar before ending the day. Each event enters through a public method that
 * forwards to a static instance and is also a console command. Several events use
 * StopAllCoroutines to cancel whatever sequence is running.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using AM.Audio;
using AM.Bespoke;
using AM.Interactives;
using AM.RS;
using AM.UI;

namespace AM.DaySystem
{
    public class DayA2D1 : Day
    {
        /// <summary>
        /// Assigned in DoInitializeDay; every public event and console command goes through it.
        /// </summary>
        private static DayA2D1 s_instance;

        [Header("Overheads")]
        public Day _nextDay;
        public DayItem _lobbyJumps;
        public InteractiveMap _map;
        public DayItem _disableJumps;

        [Header("Player")]
        public Transform _playerRelocateInside;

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
        public Transform _coupleFocus;

        [Header("NPCs - Bunk")]
        public DayItemNPC _bunk;
        public Transform _bunkSpawn;
        public string _bunkAnimation;
        public string _bunkConversation;

        [Header("Props - Part 1")]
        public DayItem _coupleClutter;
        public DayItem _bunkClutter;
        public DayItem _haroldRedBook;
        public DayItem _headBeach;
        public DayItem _haroldBlueBook;

        [Header("Outside Tentacles")]
        public DayItem _tentacleTrigger;
        public SetpieceA2D1Tentacles _tentacleSetpiece;
        public Transform _midTentacleRelocate;
        public InteractiveDialogueTrigger _bettyInteractive;
        public InteractiveDialogueTrigger _haroldInteractive;

        [Header("Relocation Inside")]
        public DayItem _partyPeople;
        public Transform _haroldRelocateInside;
        public string _haroldAnimationInside;
        public Transform _bettyRelocateInside;
        public string _bettyAnimationInside;
        public string _coupleConversationInside;
        public Transform _coupleFocusInside;

        [Space]
        public Transform _bunkRelocateInside;
        public string _bunkAnimationInside;
        public string _bunkConversationInside;

        [Space]
        public DayItem _headCourts;

        [Space]
        public DayItem _resortEntryMotif;

        [Header("Elevator Sequence")]
        public DayItem _defaultElevatorButton;
        public DayItem _setpieceElevatorButton;
        public string _elevatorQuestVariable;

        [Space]
        public Transform _haroldRelocateElevator;
        public string _haroldAnimationElevator;
        public Transform _bettyRelocateElevator;
        public string _bettyAnimationElevator;

        [Space]
        public Transform _bunkRelocateElevator;
        public string _bunkAnimationElevator;

        [Space]
        public string _elevatorConversation;
        public Transform _elevatorConversationFocus;
        /// <summary>
        /// Seconds BoomerElevatorLookat takes to turn the camera, since its t advances by deltaTime
        /// divided by this value.
        /// </summary>
        public float _boomerLookatTime;
        public Transform _elevatorLookatStart, _elevatorLookatEnd;
        public AnimationCurve _elevatorLookatAnimation;
        [Header("ElevatorLookat")]
        public float _lookAtElevatorTime = 0.25f; //Time it takes to look at the elevator
        public float _observeElevatorTime = 3f; //Time we stay looking at the elevator

        [Header("Elevator Animation")]
        public DayItem _elevatorLight;
        public DayItem _oldElevatorJump;
        public DayItem _trapElevatorJump;
        public DayItem _boomerJump;
        public DayItem _triggerConciergeJump;
        /// <summary>
        /// Seconds for one pass of the elevator light, because ElevatorAnimation advances t by
        /// deltaTime divided by this value.
        /// </summary>
        public float _elevatorAnimTime = 20f;
        public Transform _elevatorResetPoint;
        public Transform _elevatorLightStart, _elevatorLightEnd;
        public StudioEventEmitter _elevatorEmitter;

        /// <summary>
        /// True from DoStartElevator until DoEndElevatorTrap; while it is false, each loop restart
        /// calls EndElevatorTrap again.
        /// </summary>
        private bool m_onElevatorTrap = false;
        /// <summary>
        /// Makes the doom reveal sting play at most once for the life of this component.
        /// </summary>
        private bool m_doneDoomReveal;

        protected override void DoInitializeDay()
        {
            DayManager.jumpDay = false;
            base.DoInitializeDay();
            s_instance = this;

            _map.Refresh();

            // Preset
            PlayerProxy.motor.SetLocation(_playerSpawn);
            // Interaction stays off outside until DoMoveInside turns it back on.
            PlayerProxy.motor.properties.interaction.enabled = false;

            // NPCs
            _harold.Set(_haroldSpawn, _coupleConversation, _haroldAnimation);
            // Harold and Betty can both look at the player, with head weights of 0.45 and 0.2.
            _harold._headLook._canPlayerLook = true;
            _harold._headLook._headWeight = 0.45f;
            _harold.conversationFocus = _coupleFocus;

            _betty.Set(_bettySpawn, _coupleConversation, _bettyAnimation);
            _betty._headLook._canPlayerLook = true;
            _betty._headLook._headWeight = 0.2f;
            _betty.conversationFocus = _coupleFocus;

            _bunk.Set(_bunkSpawn, _bunkConversation, _bunkAnimation);
            _bunk._headLook._canPlayerLook = true;

            // Props
            _coupleClutter.SetActive(true);
            _bunkClutter.SetActive(true);
            _haroldRedBook.SetActive(true);
            _headBeach.SetActive(true);

            ConciergeLights.instance.SetActive(true);

            // Events
            _tentacleTrigger.SetActive(true);

            // Environment
            _disableJumps.SetActive(false);

            // Lock controls
            PlayerProxy.motor.freeze = true;
        }

        protected override void DoStartDay()
        {
            base.DoStartDay();
            PlayerProxy.motor.freeze = false;
        }

        protected override Day DoNextDay()
        {
            return _nextDay;
        }

        //===========================
        // Event: Outside Tentacles
        //===========================
        public void TentacleSetpiece()
        {
            if (DayManager.showDebug) { Debug.Log("Calling: A2/D1/TentacleSetpiece"); }
            s_instance.DoTentacleSetpiece();
        }

        private static string DebugTentacleSetpiece(params string[] args)
        {
            s_instance.TentacleSetpiece();
            return "TentacleSetpiece";
        }

        private void DoTentacleSetpiece()
        {
            // MoveInside is passed to the setpiece as its callback, and it is what re-enables the
            // two couple interactives switched off below.
            _tentacleSetpiece.gameObject.SetActive(true);
            _tentacleSetpiece.Begin(_midTentacleRelocate, MoveInside);

            // Toggle off reds
            _bettyInteractive.interactive.enabled = false;
            _haroldInteractive.interactive.enabled = false;
        }

        //===================
        // Event: MoveInside
        //===================
        public void MoveInside()
        {
            if (DayManager.showDebug) { Debug.Log("Calling: A2/D1/MoveInside"); }
            s_instance.DoMoveInside();
        }

        private static string DebugMoveInside(params string[] args)
        {
            s_instance.MoveInside();
            return "MoveInside";
        }

        private void DoMoveInside()
        {
            // The whiteout comes before any NPC or the player is moved.
            PlayerProxy.cameraProxy.Whiteout();

            // Move Player
            PlayerProxy.motor.properties.interaction.enabled = true;

            // Move NPCs: Couple
            _harold.Set(_haroldRelocateInside, _coupleConversationInside, _haroldAnimationInside);
            _harold.conversationFocus = _coupleFocusInside;
            _harold._headLook._bodyWeight = 0f;
            _harold._headLook._headWeight = 0.45f;

            _betty.Set(_bettyRelocateInside, _coupleConversationInside, _bettyAnimationInside);
            _betty.conversationFocus = _coupleFocusInside;
            _betty._headLook._bodyWeight = 0f;
            _betty._headLook._headWeight = 0.35f;

            // Move Nps: Bunk
            _bunk.Set(_bunkRelocateInside, _bunkConversationInside, _bunkAnimationInside);

            // Move Player
            PlayerProxy.motor.SetLocation(_playerRelocateInside);

            // Props
            _partyPeople.SetActive(true);

            // The beach head prop gives way to the courts one, and the red book is removed.
            _headBeach.SetActive(false);
            _headCourts.SetActive(true);
            _haroldRedBook.SetActive(false);

            // Toggle on the reds
            _bettyInteractive.interactive.enabled = true;
            _haroldInteractive.interactive.enabled = true;

            // Sting
            Stings.Play(Sting.A2D1EnterLobby);
        }

        //====================
        // Event: Doom Reveal
        //====================
        public void DoomReveal()
        {
            s_instance.DoDoomReveal();
        }

        private void DoDoomReveal()
        {
            // The flag is set only after the sting plays, so repeated calls do nothing.
            if (!m_doneDoomReveal)
            {
                Stings.Play(Sting.A2D1DoomReveal);
                m_doneDoomReveal = true;
            }
        }

        //=========================
        // Event: GetElevatorQuest
        //=========================
        public void GetElevatorQuest()
        {
            if (DayManager.showDebug) { Debug.Log("Calling: A2/D1/GetElevatorQuest"); }
            s_instance.DoGetElevatorQuest();
        }

        private static string DebugGetElevatorQuest(params string[] args)
        {
            s_instance.GetElevatorQuest();
            return "GetElevatorQuest";
        }

        private void DoGetElevatorQuest()
        {
            // Swaps in the setpiece elevator button; DoStartElevator swaps the default one back.
            _defaultElevatorButton.SetActive(false);
            _setpieceElevatorButton.SetActive(true);
        }

        //======================
        // Event: StartElevator
        //======================

        public void StartElevator()
        {
            if (DayManager.showDebug) { Debug.Log("Calling: A2/D1/StartElevator"); }
            s_instance.DoStartElevator();
        }

        private static string DebugStartElevator(params string[] args)
        {
            s_instance.StartElevator();
            return "StartElevator";
        }

        private void DoStartElevator()
        {
            // Props
            _setpieceElevatorButton.SetActive(false);
            _defaultElevatorButton.SetActive(true);

            _elevatorLight.SetActive(true);

            // Env
            _oldElevatorJump.SetActive(false);
            // Puts the trap jump in place of the old one and marks the trap as on for the restart
            // logic.
            _trapElevatorJump.SetActive(true);
            m_onElevatorTrap = true;
            _boomerJump.SetActive(true);

            // Audio
            Stings.Play(Sting.A2D1ElevatorStart);
            _elevatorEmitter.Play();

            //Play Animation & Camera looking
            StartCoroutine(ElevatorAnimation());
            StartCoroutine(LookAtElevator());
        }

        IEnumerator ElevatorAnimation()
        {
            bool hasShuddered = false;
            // One pass lasts about _elevatorAnimTime seconds, since t climbs by deltaTime divided
            // by it.
            for (float t = 0; t < 1f; t += Time.deltaTime / _elevatorAnimTime)
            {
                _elevatorLight.transform.position = Vector3.Lerp(_elevatorLightStart.position, _elevatorLightEnd.position, t);
                // The shudder starts when the time left equals 1.1 times the camera's generic
                // animation time; for example, with _elevatorAnimTime 20 and _genericTime 2 the
                // threshold is 1 - 2.2/20 = 0.89, about 17.8 s in. The callback
                // RestartElevatorLoop starts a fresh pass, so the ride repeats.
                if (!hasShuddered && t >= 1 - (PlayerProxy.cameraProxy._genericTime * 1.1f / _elevatorAnimTime))
                {
                    hasShuddered = true;
                    PlayerProxy.cameraProxy.AnimateGeneric(RestartElevatorLoop);
                }
                yield return null;
            }
        }

        //Event: LookAtElevator
        IEnumerator LookAtElevator()
        {
            // The player stays frozen while the camera is driven directly.
            PlayerProxy.motor.freeze = true;

            // Camera Lookat
            Vector3 cameraStartPos = PlayerProxy.camera.transform.position;
            Quaternion cameraStartRota = PlayerProxy.camera.transform.rotation;
            // With the 0.25 s default this blend takes a quarter second; the loop exits before t
            // reaches 1, so the call after it snaps to the end pose.
            for (float t = 0; t < 1f; t += Time.deltaTime / _lookAtElevatorTime)
            {
                DoElevatorLookat(t);
                yield return null;
            }
            DoElevatorLookat(1f);

            //Stay Looking at the elevator
            for (float t = 0; t < _observeElevatorTime; t += Time.deltaTime)
            {
                yield return null;
            }

            //Reset Player & End Scene
            PlayerProxy.camera.transform.position = cameraStartPos;
            PlayerProxy.camera.transform.rotation = cameraStartRota;
            PlayerProxy.motor.freeze = false;
            PlayerProxy.cameraProxy.Whiteout();
        }

        void DoElevatorLookat(float t)
        {
            // The curve turns linear progress into eased progress; Unity's Lerp and Slerp clamp t
            // to 0..1, so any curve overshoot stops at the end poses.
            t = _elevatorLookatAnimation.Evaluate(t);
            PlayerProxy.camera.transform.rotation = Quaternion.Slerp(_elevatorLookatStart.rotation, _elevatorLookatEnd.rotation, t);
            PlayerProxy.camera.transform.position = Vector3.Lerp(_elevatorLookatStart.position, _elevatorLookatEnd.position, t);
        }

        //=================================
        // Event: RestartElevatorAnimation
        //=================================
        public void RestartElevatorLoop()
        {
            if (DayManager.showDebug) { Debug.Log("Calling A2/D1/RestartElevatorLoop"); }
            s_instance.DoRestartElevatorLoop();
        }

        private static string DebugRestartElevatorLoop(params string[] args)
        {
            s_instance.RestartElevatorLoop();
            return "RestartElevatorLoop";
        }

        private void DoRestartElevatorLoop()
        {
            // Cleanup
            StopAllCoroutines();

            // Once the trap has ended, each restart calls EndElevatorTrap again to reassert the
            // normal jump setup; while the trap is on, nothing here changes.
            if (!m_onElevatorTrap)
            {
                EndElevatorTrap();
            }

            // Look
            PlayerProxy.cameraProxy.Whiteout();

            // Location
            PlayerProxy.motor.SetLocation(_elevatorResetPoint);

            // Animation
            Stings.Play(Sting.A2D1ElevatorResetShudder);
            // Starts a new pass, whose own shudder will call this method again.
            StartCoroutine(ElevatorAnimation());
        }

        //==========================
        // Event: ResetElevatorJump
        //==========================
        public void EndElevatorTrap()
        {
            if (DayManager.showDebug) { Debug.Log("Calling A2/D1/EndElevatorTrap"); }
            s_instance.DoEndElevatorTrap();
        }

        private static string DebugEndElevatorTrap(params string[] args)
        {
            s_instance.EndElevatorTrap();
            return "EndElevatorTrap";
        }

        private void DoEndElevatorTrap()
        {
            // Swaps the old jump back in, enables the concierge jump trigger, and clears the flag
            // that DoRestartElevatorLoop checks.
            _trapElevatorJump.SetActive(false);
            _oldElevatorJump.SetActive(true);
            _triggerConciergeJump.SetActive(true);
            m_onElevatorTrap = false;
        }

        //============================
        // Event: Elevator - Boomers
        //============================
        public void ElevatorBoomers()
        {
            if (DayManager.showDebug) { Debug.Log("Calling: A2/D1/ElevatorBoomers"); }
            s_instance.DoElevatorBoomers();
        }

        private static string DebugElevatorBoomers(params string[] args)
        {
            s_instance.ElevatorBoomers();
            return "ElevatorBoomers";
        }

        private void DoElevatorBoomers()
        {
            // Preset
            StopAllCoroutines();

            // Make HnB face each other
            _harold.Set(_haroldRelocateElevator, _elevatorConversation, _haroldAnimationElevator);
            _harold.conversationFocus = _elevatorConversationFocus;

            _betty.Set(_bettyRelocateElevator, _elevatorConversation, _bettyAnimationElevator);
            _betty.conversationFocus = _elevatorConversationFocus;

            // Make bunk run over
            _bunk.Set(_bunkRelocateElevator, _elevatorConversation, _bunkAnimationElevator);
            _bunk.conversationFocus = _elevatorConversationFocus;

            // Music
            Stings.Play(Sting.A2D1ElevatorBoomerConversation);

            // Camera
            StartCoroutine(BoomerElevatorLookat());
        }

        IEnumerator BoomerElevatorLookat()
        {
            Quaternion startRotation = PlayerProxy.camera.transform.rotation;
            // The target rotation is computed once, from the camera's position when the turn
            // begins.
            Quaternion targetRotation = Quaternion.LookRotation(Vector3.Normalize(_elevatorConversationFocus.position - PlayerProxy.camera.transform.position));

            for (float t = 0; t < 1; t += Time.deltaTime / _boomerLookatTime)
            {
                // SmoothStep eases the turn in and out before it reaches Slerp.
                PlayerProxy.camera.transform.rotation = Quaternion.Slerp(startRotation, targetRotation, Mathf.SmoothStep(0, 1, t));
                yield return null;
            }
            // Snaps to the exact target, since the loop exits before t reaches 1.
            PlayerProxy.camera.transform.rotation = targetRotation;
            // Bunk's dialogue trigger is started remotely with its animation skipped once the
            // camera faces the group.
            _bunk._dialogueTrigger.skipAnimation = true;
            _bunk._dialogueTrigger.RemoteInteract();
            // Stops every coroutine still running on this component after the conversation has
            // started.
            StopAllCoroutines();
        }

        //==================
        // Event: End Day
        //==================
        public void EndDay()
        {
            if (DayManager.showDebug) { Debug.Log("Calling: A2/D1/EndDay"); }
            s_instance.DoEndDay();
        }

        private static string DebugEndDay(params string[] args)
        {
            s_instance.EndDay();
            return "EndDay";
        }

        private void DoEndDay()
        {
            // The end is put off to a coroutine so the closing and ending happen on later frames.
            StartCoroutine(DelayedEndDay());
        }

        IEnumerator DelayedEndDay()
        {
            // Waits one frame before force-closing the dialogue avatar, then another frame before
            // DayManager ends the day.
            yield return null;
            DialogueCharacterAvatar.ForceClose();
            yield return null;
            DayManager.EndDay();
        }

        //=======
        // Debug
        //=======
        [RuntimeInitializeOnLoadMethod]
        public static void RegisterDebug()
        {
            var rep = ConsoleCommandsRepository.Instance;
            rep.RegisterCommand("Day.A2D1.TentacleSetpiece", DebugTentacleSetpiece);
            rep.RegisterCommand("Day.A2D1.MoveInside", DebugMoveInside);
            rep.RegisterCommand("Day.A2D1.GetElevatorQuest", DebugGetElevatorQuest);
            rep.RegisterCommand("Day.A2D1.StartElevator", DebugStartElevator);
            rep.RegisterCommand("Day.A2D1.RestartElevatorLoop", DebugRestartElevatorLoop);
            rep.RegisterCommand("Day.A2D1.EndElevatorTrap", DebugEndElevatorTrap);
            rep.RegisterCommand("Day.A2D1.ElevatorBoomers", DebugElevatorBoomers);
            rep.RegisterCommand("Day.A2D1.EndDay", DebugEndDay);
        }
    }
}
