/*
 * Runs the opening day. Initialization freezes the player, and starting the day poses the player
 * at the opening camera and shows a keycard. A coroutine then waits for an interact press and
 * picks the keycard up remotely. The pickup shows the game title, and the title's callback
 * releases the player and sets out the NPCs and props. The public event methods forward to a
 * static instance set during initialization, so they need initialization to have run first. The
 * day ends once dialogue Lua variables record talks with both Bunk and the couple.
 */
using UnityEngine;
using AM.Audio;
using System;
using System.Collections.Generic;
using System.Collections;
using PixelCrushers.DialogueSystem;
using AM.Interactives;
using AM.GameManagement;
using InputManagement = AM.GameManagement.InputManagement;
using AM.UI;

namespace AM.DaySystem
{
    public class DayA1D1 : Day
    {
        /// <summary>
        /// Assigned in DoInitializeDay; the public event methods and the static console commands
        /// reach the day through it.
        /// </summary>
        private static DayA1D1 s_instance;

        [Header("Overheads")]
        public Day _day2;
        public DayItem _disableJumps;
        public DayItem _terraceMotifTrigger;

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

        [Header("Props")]
        public DayItem _coupleClutter;
        public DayItem _bunkClutter;
        public DayItem _haroldRedBook;
        public Transform _opCamera;
        public DayItem _keycard;
        public Interactive_RSPickup _keycardInteractive;

        protected override void DoInitializeDay()
        {
            // Cleared before the base initialization runs, so any read of the flag during base
            // setup already sees false.
            DayManager.jumpDay = false;
            base.DoInitializeDay();
            s_instance = this;

            // The player stays frozen through the opening and title; only DoAfterTitle releases
            // them.
            PlayerProxy.motor.freeze = true;
        }

        protected override void DoStartDay()
        {
            base.DoStartDay();
            Stings.Play(Sting.A1D1StartGame);
            StartOP();
        }

        protected override Day DoNextDay() => _day2;

        //============
        // Events: OP
        //============
        public void StartOP()
        {
            s_instance.DoStartOP();
        }

        private void DoStartOP()
        {
            // Markup
            Stings.Play(Sting.A1D1BeachWake);
            // The player body, not the camera, is moved onto the _opCamera pose, so the first view
            // comes from that transform.
            PlayerProxy.motor.transform.position = _opCamera.transform.position;
            PlayerProxy.motor.transform.rotation = _opCamera.transform.rotation;
            Crosshair.Hide();
            PlayerProxy.motor.freeze = true;

            // Receive cardkey
            _keycard.SetActive(true);
            StartCoroutine(WaitForInteract());
        }

        private IEnumerator WaitForInteract()
        {
            // Skips the frame the coroutine starts in, so an interact press from that same frame
            // is not taken as the pickup.
            yield return null;
            bool onLoop = true;
            while (onLoop)
            {
                // Polls once per frame; presses made while the game is paused are ignored.
                if (!GameManager.gamePaused && InputManagement.GlobalInput.interactDown) { onLoop = false; }
                yield return null;
            }
            // The remote pickup happens only while the current day string is "1.1"; otherwise the
            // coroutine just ends after the press.
            if (DayManager.currentDay == "1.1")
            {
                _keycardInteractive.noPanelExit = true;
                _keycardInteractive.RemoteInteract();
            }
        }

        public void PickupKeycard()
        {
            s_instance.DoPickupKeycard();
        }

        private void DoPickupKeycard()
        {
            PlayerProxy.cameraProxy.Whiteout();
            Stings.Play(Sting.A1D1ShowTitle);
            // AfterTitle is the title's completion callback, and it is what unfreezes the player
            // and populates the scene.
            GameTitle.ShowTitle(AfterTitle);
            StartCoroutine(DelayPickupKeycard());
        }

        private IEnumerator DelayPickupKeycard()
        {
            // Freeze is set now and again one frame later, so a change made to it elsewhere during
            // the pickup frame is overridden.
            PlayerProxy.motor.freeze = true;
            yield return null;
            PlayerProxy.motor.freeze = true;
            Crosshair.Hide();
        }

        public void AfterTitle()
        {
            s_instance.DoAfterTitle();
        }

        private void DoAfterTitle()
        {
            // Music Change	
            Stings.Play(Sting.A1D1AfterTitle);

            // Look and Controls
            Crosshair.Show();
            // Unfreezes the player and moves them from the opening pose to the regular day spawn.
            PlayerProxy.motor.freeze = false;
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.SetLocation(_playerSpawn);

            // NPCs
            _harold.Set(_haroldSpawn, _coupleConversation, _haroldAnimation);
            // Only Harold follows the player with his head, at 0.45 head weight and no body turn;
            // Betty's look is switched off and both share the couple focus.
            _harold._headLook._canPlayerLook = true;
            _harold._headLook._bodyWeight = 0f;
            _harold._headLook._headWeight = 0.45f;
            _harold.conversationFocus = _coupleFocus;

            _betty.Set(_bettySpawn, _coupleConversation, _bettyAnimation);
            _betty._headLook._canPlayerLook = false;
            _betty.conversationFocus = _coupleFocus;

            _bunk.Set(_bunkSpawn, _bunkConversation, _bunkAnimation);

            // Props
            _coupleClutter.SetActive(true);
            _bunkClutter.SetActive(true);
            _haroldRedBook.SetActive(true);

            // Environment
            _disableJumps.SetActive(false);
            _terraceMotifTrigger.SetActive(true);
        }

        //==========================
        // Event: FinishConversaton
        //==========================
        public void FinishConversation()
        {
            if (DayManager.showDebug) { Debug.Log("Calling: A1/D1/FinishConversation"); }
            s_instance.DoFinishConversation();
        }

        private static string DebugFinishConversation(params string[] args)
        {
            s_instance.FinishConversation();
            return "FinishConversation";
        }

        private void DoFinishConversation()
        {
            // Both variables must be true; whichever call first finds them both set ends the day,
            // and calls made while either is false do nothing.
            if (DialogueLua.GetVariable("A1/D1/SpokenToBunk").asBool)
            {
                if (DialogueLua.GetVariable("A1/D1/SpokenToCouple").asBool)
                {
                    DayManager.EndDay();
                }
            }
        }

        //================
        // Event: Credits
        //================
        private static string DebugCredits(params string[] args)
        {
            Credits.ShowCredits();
            return "Credits";
        }

        //=======
        // Debug
        //=======
        [RuntimeInitializeOnLoadMethod]
        public static void RegisterDebug()
        {
            var rep = ConsoleCommandsRepository.Instance;
            rep.RegisterCommand("Day.A1D1.FinishConversation", DebugFinishConversation);
            rep.RegisterCommand("Day.A1D1.Credits", DebugCredits);
        }
    }
}
