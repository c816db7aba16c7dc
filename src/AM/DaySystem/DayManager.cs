/*
 * Runs the day cycle. It collects every Day component on its own GameObject and every DayItem
 * found in the loaded scenes, and switches between days by ID. Loading or ending a day resets all
 * day items, records the day in Dialogue System Lua variables and saves. It then respawns the
 * player, loads FMOD banks, sets the CurrentDay global parameter and shows a titlecard whose
 * callback is the day's StartDay. Every static entry point goes through one instance set by
 * Initialize, so Initialize must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using AM.GameManagement;
using PixelCrushers.DialogueSystem;
using AM.Audio;
using System;
using AM.UI;

namespace AM.DaySystem
{
    public class DayManager : MonoBehaviour
    {
        /// <summary>
        /// Set only by DoInitialize, so static calls made before Initialize find it null.
        /// </summary>
        static DayManager instance;
        Day m_currentDay;
        Day[] m_allDays;
        DayItem[] m_allDayItems;

        /// <summary>
        /// Lua variable holding the day counter that is shown to the player. It advances only when
        /// the day changes, not when a game is loaded.
        /// </summary>
        const string DAY_DISPLAY_PATH = "ZALBERIO_CurrentDayDisplay";
        /// <summary>
        /// Lua variable holding the current day's ID, which the parameterless LoadGame reads back.
        /// </summary>
        const string CURRENT_DAY_PATH = "ZALBERIO_CurrentDay";

        public Transform _barLocation;
        public Transform _poolLocation;
        public Transform _lobbyLocation;
        public Transform _conciergeLocation;
        public Transform _villasLocation;
        public Transform _boardwalkLocation;
        public Transform _terraceLocation;
        public Transform _courtyardLocation;


        public static bool managerLoaded
        {
            get { return instance != null; }
        }


        /// <summary>
        /// Controls whether StingManager logs a sting that was not found. The Debug.ShowEvents
        /// command toggles it.
        /// </summary>
        public static bool showDebug { get; set; }
        public static bool jumpDay { get; set; }


        public static string currentDay
        {
            get
            {
                // Needs a current day; before any day is loaded, this dereferences null.
                return instance.m_currentDay.dayID;
            }
        }



        //Startup
        void DoInitialize()
        {
            instance = this;
            FetchItems();
        }


        void FetchItems()
        {
            // Gathered once at initialization, so items created later are not reset by
            // SetDefaults.
            m_allDayItems = Utility.FindObjectsOfTypeAll<DayItem>().ToArray();
            // Days are read only from components on this same GameObject.
            m_allDays = GetComponents<Day>();
        }


        public static void Initialize()
        {
            List<DayManager> foundInstances = Utility.FindObjectsOfTypeAll<DayManager>();
            // The first manager found becomes the instance. If none is found, indexing the list
            // throws.
            foundInstances[0].DoInitialize();
        }


        //Overall Gameplay Functions
        public static void NewGame()
        {
            instance.DoNewGame();
        }


        public static void LoadGame()
        {
            instance.DoLoadDay();
        }


        public static void LoadGame(string dayID)
        {
            instance.DoLoadDay(dayID);
        }


        public static void EndDay()
        {
            instance.DoEndDay();
        }


        void DoNewGame()
        {
            ResetDayDisplay();
            // A new game sets the counter to 0 and starts at day 1.1. Because this path passes
            // isGameLoad true, the counter stays at 0 for the first titlecard.
            DoLoadDay("1.1");
        }


        void DoLoadDay()
        {
            // Resumes from the day ID saved in Lua. Unlike the overload, it does not close the
            // current day first.
            m_currentDay = GetDay(DialogueLua.GetVariable(CURRENT_DAY_PATH).asString);
            StartDay(true);
        }


        void DoLoadDay(string dayID)
        {
            // Closes the day being left before switching to the new one.
            if (m_currentDay != null)
                m_currentDay.CloseDay();

            m_currentDay = GetDay(dayID);
            StartDay(true);
        }


        void DoEndDay()
        {
            StartCoroutine(DelayEndDay());
        }

        IEnumerator DelayEndDay()
        {
            // Waits one frame before tearing down the day.
            yield return null;
            Crosshair.Hide();
            // Banks are unloaded by the finishing day's ID, before NextDay replaces that day.
            BankPreloader.UnloadBanks(m_currentDay.dayID);
            if (m_currentDay != null) m_currentDay.CloseDay();
            NextDay();
            // Passing isGameLoad false makes ApplyTracking add one to the shown counter.
            StartDay(false);
        }


        void NextDay()
        {
            Day nextDay = m_currentDay.NextDay();
            // If the day has no successor, the error is logged and m_currentDay is left unchanged,
            // so DelayEndDay starts that same day again.
            if (nextDay == null)
            {
                Debug.LogError("Day " + m_currentDay.dayID + " is trying to transition to a null day");
                return;
            }
            m_currentDay = nextDay;
        }


        void StartDay(bool isGameLoad)
        {
            // Every day item is reset before the day's own InitializeDay runs, so a day only needs
            // to set what differs from the defaults.
            SetDefaults();
            ProcessOverheads(m_currentDay._playerSpawn, isGameLoad);

            // Runs after the titlecard request. The day's StartDay is not called here; it is the
            // titlecard's callback.
            m_currentDay.InitializeDay();
            GameManager.SaveGame(1);
        }


        void SetDefaults()
        {
            for (int x = 0; x < m_allDayItems.Length; x++)
                m_allDayItems[x].SetDefaults();
        }


        void ProcessOverheads(Transform playerLocation, bool isGameLoad)
        {
            // Runs in this order: record the day and save, move the player to the spawn point,
            // load the new day's banks, set the FMOD parameter, then request the titlecard.
            ApplyTracking(isGameLoad);
            GameManager.ResetPlayer(playerLocation);
            BankPreloader.LoadBanks(m_currentDay.dayID);
            ApplyFMODParameters();
            ShowTitlecard();
        }


        void ResetDayDisplay()
        {
            DialogueLua.SetVariable(DAY_DISPLAY_PATH, 0);
        }


        void ApplyTracking(bool isGameLoad)
        {
            DialogueLua.SetVariable(CURRENT_DAY_PATH, m_currentDay.dayID);

            if (!isGameLoad)
            {
                // Only a real day change advances the counter. For example, a counter of 3 becomes
                // 4, while a load keeps it at 3.
                int currentDayDisplay = DialogueLua.GetVariable(DAY_DISPLAY_PATH).asInt + 1;
                DialogueLua.SetVariable(DAY_DISPLAY_PATH, currentDayDisplay);
            }

            GameManager.SaveGame(3);
        }


        void ApplyFMODParameters()
        {
            // The day ID is parsed with the invariant culture, so "2.3" becomes 2.3 on every
            // machine. An ID that is not a number makes float.Parse throw.
            FMODBridge.SetGlobalParameter("CurrentDay", float.Parse(m_currentDay.dayID, System.Globalization.CultureInfo.InvariantCulture));
        }


        void ShowTitlecard()
        {
            // Reads the counter after ApplyTracking has already updated it.
            int day = DialogueLua.GetVariable(DAY_DISPLAY_PATH).asInt;
            GameManager.Titlecard(day, "n", m_currentDay.StartDay);
        }


        Day GetDay(string dayID)
        {
            Day foundDay = null;

            // There is no break, so when IDs are duplicated the last matching component wins. If
            // nothing matches, an error is logged and null is returned.
            for (int x = 0; x < m_allDays.Length; x++)
            {
                if (m_allDays[x].dayID == dayID)
                    foundDay = m_allDays[x];
            }

            if (foundDay == null)
                Debug.LogError("Day " + dayID + " could not be found. Days count is: " + m_allDays.Length);

            return foundDay;
        }


        //Debug
        static string MoveBar(params string[] args)
        {
            // Debug console handler; it ignores its arguments, and the returned text becomes the
            // console reply.
            instance.DoMoveBar();
            return "Move Bar";
        }


        static string MovePool(params string[] args)
        {
            instance.DoMovePool();
            return "Move Pool";
        }


        static string MoveLobby(params string[] args)
        {
            instance.DoMoveLobby();
            return "Move Lobby";
        }


        static string MoveConcierge(params string[] args)
        {
            instance.DoMoveConcierge();
            return "Move Concierge";
        }


        static string MoveVillas(params string[] args)
        {
            instance.DoMoveVillas();
            return "Move Villas";
        }


        static string MoveBoardwalk(params string[] args)
        {
            instance.DoMoveBoardwalk();
            return "Move Boardwalk";
        }


        static string MoveTerrace(params string[] args)
        {
            instance.DoMoveTerrace();
            return "Move Terrace";
        }


        static string MoveCourtyard(params string[] args)
        {
            instance.DoMoveCourtyard();
            return "Move Courtyard";
        }


        void DoMoveBar()
        {
            MoveToLocation(_barLocation);
        }


        void DoMovePool()
        {
            MoveToLocation(_poolLocation);
        }


        void DoMoveLobby()
        {
            MoveToLocation(_lobbyLocation);
        }


        void DoMoveConcierge()
        {
            MoveToLocation(_conciergeLocation);
        }


        void DoMoveVillas()
        {
            MoveToLocation(_villasLocation);
        }


        void DoMoveBoardwalk()
        {
            MoveToLocation(_boardwalkLocation);
        }


        void DoMoveTerrace()
        {
            MoveToLocation(_terraceLocation);
        }


        void DoMoveCourtyard()
        {
            MoveToLocation(_courtyardLocation);
        }


        void MoveToLocation(Transform location)
        {
            // Teleports the player to the given transform through PlayerProxy.motor.
            PlayerProxy.motor.SetLocation(location);
        }


        /// <summary>
        /// Runs on load, so the commands exist before any scene instance does. Their handlers still
        /// need Initialize to have run.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void RegisterDebug()
        {
            ConsoleCommandsRepository consoleCommandsRepository =
            ConsoleCommandsRepository.Instance;

            consoleCommandsRepository.RegisterCommand("Player.MoveBar", MoveBar);
            consoleCommandsRepository.RegisterCommand("Player.MovePool", MovePool);
            consoleCommandsRepository.RegisterCommand("Player.MoveLobby", MoveLobby);
            consoleCommandsRepository.RegisterCommand("Player.MoveConcierge", MoveConcierge);
            consoleCommandsRepository.RegisterCommand("Player.MoveVillas", MoveVillas);
            consoleCommandsRepository.RegisterCommand("Player.MoveBoardwalk", MoveBoardwalk);
            consoleCommandsRepository.RegisterCommand("Player.MoveTerrace", MoveTerrace);
            consoleCommandsRepository.RegisterCommand("Player.MoveCourtyard", MoveCourtyard);

            consoleCommandsRepository.RegisterCommand("DayManager.GetDay", DebugGetDay);
            consoleCommandsRepository.RegisterCommand("DayManager.SetDay", DebugSetDay);
            consoleCommandsRepository.RegisterCommand("DayManager.EndDay", DebugEndDay);
            consoleCommandsRepository.RegisterCommand("Debug.ShowEvents", DebugShowEvents);
        }


        public static string DebugShowEvents(params string[] args)
        {
            // Needs at least one argument. Any value other than true, in any letter case, turns
            // the flag off.
            bool showEvents = args[0].ToLower() == "true" ? true : false;
            showDebug = showEvents;
            return "Setting Show Events to " + showEvents;
        }


        public static string DebugGetDay(params string[] args)
        {
            string day = instance.m_currentDay.dayID;
            return "Current Day: " + day;
        }


        public static string DebugSetDay(params string[] args)
        {
            // Stores the requested ID in the DayItem_WorldControl Lua variable, then loads that
            // day, which closes the current one.
            DialogueLua.SetVariable("DayItem_WorldControl", args[0]);
            LoadGame(args[0]);
            return "Loaded day " + args[0];
        }


        public static string DebugEndDay(params string[] args)
        {
            // Goes through the same one-frame delayed end of day as normal play.
            EndDay();
            return "Day ended.";
        }
    }
}
