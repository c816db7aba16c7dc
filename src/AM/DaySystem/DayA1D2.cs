/*
 * Sets up the second day entirely during initialization. The player is placed at spawn, the couple
 * and Bunk receive their spots, conversations and animations, and the props appear. Controls stay
 * frozen until starting the day releases them. As on the first day, the public event and its
 * console command go through a static instance. The day ends once Lua variables show that both
 * Bunk and the couple have been spoken to.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace AM.DaySystem
{
    public class DayA1D2 : Day
    {
        /// <summary>
        /// Assigned in DoInitializeDay; FinishConversation and its console command depend on it.
        /// </summary>
        private static DayA1D2 s_instance;

        [Header("NPCs - Couple")]
        public DayItemNPC _harold;
        public Transform _haroldSpawn;
        public string _haroldAnimation;
        public DayItem _disableJumps;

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
        public DayItem _washedUpObject;

        [Header("Overheads")]
        public Day _day3;

        protected override void DoInitializeDay()
        {
            DayManager.jumpDay = false;
            base.DoInitializeDay();
            s_instance = this;

            // Preset
            PlayerProxy.motor.SetLocation(_playerSpawn);
            _disableJumps.SetActive(false);

            // NPCs
            _harold.Set(_haroldSpawn, _coupleConversation, _haroldAnimation);
            // Only Harold turns his head toward the player, at 0.45 head weight with no body turn;
            // Betty's look is off, and both use the shared couple focus.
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
            _washedUpObject.SetActive(true);

            // Lock controls
            PlayerProxy.motor.freeze = true;
        }

        protected override void DoStartDay()
        {
            base.DoStartDay();
            PlayerProxy.motor.freeze = false;
        }

        public override void CloseDay()
        {
            // Stops every coroutine running on this component when the day closes.
            StopAllCoroutines();
        }

        protected override Day DoNextDay()
        {
            return _day3;
        }

        //==========================
        // Event: FinishConversaton
        //==========================
        public void FinishConversation()
        {
            s_instance.DoFinishConversation();
            if (DayManager.showDebug) { Debug.Log("Calling: A1/D2/FinishConversation"); }
        }

        public static string DebugFinishConversation(params string[] args)
        {
            s_instance.FinishConversation();
            return "Finish Conversation";
        }

        private void DoFinishConversation()
        {
            // Ends the day only when both D2 variables are true; a call made while either is still
            // false changes nothing.
            if (DialogueLua.GetVariable("A1/D2/SpokenToBunk").asBool)
            {
                if (DialogueLua.GetVariable("A1/D2/SpokenToCouple").asBool)
                {
                    DayManager.EndDay();
                }
            }
        }

        //=======
        // Debug
        //=======
        [RuntimeInitializeOnLoadMethod]
        public static void RegisterDebug()
        {
            var rep = ConsoleCommandsRepository.Instance;
            rep.RegisterCommand("Day.A1D2.FinishConversation", DebugFinishConversation);
        }
    }
}
