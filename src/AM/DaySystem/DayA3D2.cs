/*
 * Scripts a day in which the player starts frozen and Kara's opening conversation begins one frame
 * after the day starts. Lobby scenes and quests for Harold, Betty and Sylvia follow, and Kara is
 * then re-placed for a final conversation. DoInitializeDay places all five NPCs, arms the first
 * triggers, stages the drink-mixing setpiece disabled and records the instance in s_instance.
 * Several steps freeze the player, hand a follow-up method to AnimateGeneric on the camera proxy,
 * and unfreeze in that follow-up. Progress is written to Dialogue System Lua variables and the
 * quest log, and most steps also have a static console command.
 */
using System.Collections;
using AM.Audio;
using AM.Interactives;
using AM.Bespoke;
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace AM.DaySystem
{
    public class DayA3D2 : Day
    {
        // This day needs to know who it is - specifically for static debug methods
        private static DayA3D2 s_instance;


        [Header("Overheads")]
        public Day _nextDay;
        /// <summary>
        /// Activated in DoInitializeDay just before the player is placed at _playerSpawn.
        /// </summary>
        public DayItem _lobbyJumps;
        public InteractiveMap _map;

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

        /// <summary>
        /// Dialogue System Lua variable that DoInitializeDay writes as true.
        /// </summary>
        const string DOOR_VAR = "Global/Doors";

        public DayItem _mspaceMotifTrigger;

        /// <summary>
        /// Seconds DoKaraShudderOutRoutine waits with the player frozen before starting the camera
        /// animation; 0.125 s is about 8 frames at 60 fps.
        /// </summary>
        public float _karaShudderDelay = 0.125f;
        [Header("Kara Initial Dialogue")]
        public DayItem _karaConversationTrigger;

        [Header("Player lobby shudder")]
        public Transform _playerConciergeRelocate;
        public DayItem _ledger;
        public Transform _haroldBarRelocate;
        public string _haroldBarAnimation;
        public string _haroldBarConversation;
        public DayItem _conciergeDeskShudders;
        public DayItem _conciergeRestrictionTriggers;
        /// <summary>
        /// Seconds after the lobby relocation before Harold's dialogue starts; 1.25 s is about 75
        /// frames at 60 fps.
        /// </summary>
        public float _haroldConciergeInteractDelay = 1.25f;


        [Header("Harold Books")]
        public DayItem _haroldBookA;
        public DayItem _haroldBookB;
        /// <summary>
        /// Names of the Lua variables that CollectBookA and CollectBookB set true; nothing in this
        /// file reads them back.
        /// </summary>
        public string _bookAVariable;
        public string _bookBVariable;

        [Header("Bunk Party Invite")]
        public string _partyInviteQuest1;
        public string _partyInviteQuest2;


        [Header("Betty Cocktail")]
        public DayItem _mixingSetpeice;
        public Interactive_Drinkmixing _mixingSetpieceInteractive;
        /// <summary>
        /// Lua variables for the two cocktail outcomes. Each result sets only its own variable to
        /// true, and neither step clears the other.
        /// </summary>
        public string _hasRightCocktailVar;
        public string _hasWrongCocktailVar;

        [Header("Sylvia Pool Quest")]
        public DayItem _oldFilter;
        public DayItem _poolFilter;
        public Interactive_OneState _poolFilterInteractive;
        /// <summary>
        /// Quest name that DoFixFilter marks as Success.
        /// </summary>
        public string _fixPoolQuest;
        /// <summary>
        /// Lit by DoPrimeFilter and switched off by CloseDay.
        /// </summary>
        public DynamicLight _trussLight;

        [Header("Kara Return")]
        public Transform _karaLobbyRelocate;
        public string _karaFinalConversation;
        public string _karaLobbyAnimation;

        protected override void DoInitializeDay()
        {
            // The freeze lasts through Kara's opening conversation; on that path the first
            // unfreeze is in DoRemoveKara, at the end of the shudder-out.
            PlayerProxy.motor.freeze = true;
            DayManager.jumpDay = true;

            // Record day instance
            s_instance = this;

            // Refresh map
            _map.Refresh();

            // Player jump
            _lobbyJumps.SetActive(true);
            PlayerProxy.motor.SetLocation(_playerSpawn);

            // Flip bathroom door back to animated
            DialogueLua.SetVariable(DOOR_VAR, true);

            // Set NPC's in position
            _harold.Set(_haroldSpawn, _haroldConversation, _haroldAnimation);
            // Only Harold and Betty have player head-look turned off; Bunk, Sylvia and Kara keep
            // whatever their components already hold.
            _harold._headLook._canPlayerLook = false;
            _betty.Set(_bettySpawn, _bettyConversation, _bettyAnimation);
            _betty._headLook._canPlayerLook = false;
            _bunk.Set(_bunkSpawn, _bunkConversation, _bunkAnimation);
            _sylvia.Set(_sylviaSpawn, _sylviaConversation, _sylviaAnimation);
            _kara.Set(_karaSpawn, _karaConversation, _karaAnimation);

            // Prime any required triggers
            _conciergeDeskShudders.SetActive(true);
            // The desk shudders stay armed until DoPlayerToLobby disables them.
            _mspaceMotifTrigger.SetActive(true);
            
            // Prime concierge lights
            ConciergeLights.instance.SetActive(true);

            // Setpiece elements
            _mixingSetpeice.SetActive(true);
            // The setpiece is shown but its component stays disabled until PrimeBettyCocktails,
            // and _isAct3D2 is set and _isAct3D5 cleared before it can be used.
            _mixingSetpieceInteractive.enabled = false;
            _mixingSetpieceInteractive._isAct3D2 = true;
            _mixingSetpieceInteractive._isAct3D5 = false;
        }

        /// <summary>
        /// Besides stopping the sting, this turns off the truss light that DoPrimeFilter lit,
        /// passing false as the second argument just as when it was lit.
        /// </summary>
        public override void CloseDay()
        {
            // Stop drink mixing sting (if it was left playing)
            Stings.Stop(Sting.A3D2MixingBegin);

            _trussLight.SetActive(false, false);
        }

        // Transition to next day
        protected override Day DoNextDay()
        {
            return _nextDay;
        }

        protected override void DoStartDay()
        {
            // The day start only kicks off Kara's conversation; the freeze from DoInitializeDay is
            // left in place.
            StartKaraConversation();
        }
        
        // Play the story sting
        public void KaraStorySting()
        {
            // Play back the prepared sting
            Stings.Play(Sting.A3D2KaraStory);
        }

        // Start first conversation
        public void StartKaraConversation()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/StartKaraConversation");

            s_instance.DoStartKaraConversation();
        }
        private static string DebugStartKaraConversation(params string[] args)
        {
            s_instance.StartKaraConversation();
            return "StartKaraConversation";
        }
        private void DoStartKaraConversation()
        {
            StartCoroutine(DelayStartKaraConversation());
        }
        IEnumerator DelayStartKaraConversation()
        {
            // A one-frame wait, so the conversation begins on the frame after the request.
            yield return null;
            _kara._dialogueTrigger.RemoteInteract();
        }


        // Out with the Kara
        public void KaraShudderOut()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/KaraShudderOut");

            s_instance.DoKaraShudderOut();
        }
        private static string DebugKaraShudderOut(params string[] args)
        {
            s_instance.KaraShudderOut();
            return "KaraShudderOut";
        }
        private void DoKaraShudderOut()
        {
            StartCoroutine(DoKaraShudderOutRoutine());
        }
        /// <summary>
        /// Freezes the player, waits _karaShudderDelay, then gives RemoveKara to AnimateGeneric as
        /// the follow-up action.
        /// </summary>
        IEnumerator DoKaraShudderOutRoutine()
        {
            // Camera control
            PlayerProxy.motor.freeze = true;

            // Delay
            float t = 0.0f;
            while (t < _karaShudderDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            // Shudder countdown
            PlayerProxy.cameraProxy.AnimateGeneric(RemoveKara);
        }


        // Remove Kara
        public void RemoveKara()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/RemoveKara");

            s_instance.DoRemoveKara();
        }
        private static string DebugRemoveKara(params string[] args)
        {
            s_instance.RemoveKara();
            return "RemoveKara";
        }
        private void DoRemoveKara()
        {
            // Finishes the shudder-out: a whiteout, movement released, and Kara deactivated;
            // DoFixFilter later calls _kara.Set for her again.
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.freeze = false;
            _kara.SetActive(false);
        }


        // MSpace Motif
        public void MSpaceMotif()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/MSpaceMotif");

            s_instance.DoMSpaceMotif();
        }
        private static string DebugMSpaceMotif(params string[] args)
        {
            s_instance.MSpaceMotif();
            return "MSpaceMotif";
        }
        private void DoMSpaceMotif()
        {
            Stings.Play(Sting.A3D2MSpaceMotif);
        }


        // To Lobby
        public void PlayerToLobby()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/PlayerToLobby");

            s_instance.DoPlayerToLobby();
        }
        private static string DebugPlayerToLobby(params string[] args)
        {
            s_instance.PlayerToLobby();
            return "PlayerToLobby";
        }
        private void DoPlayerToLobby()
        {
            // Turns off the desk shudders, freezes the player and gives RelocatePlayerToLobby to
            // AnimateGeneric as the follow-up.
            _conciergeDeskShudders.SetActive(false);
            PlayerProxy.motor.freeze = true;
            PlayerProxy.cameraProxy.AnimateGeneric(RelocatePlayerToLobby);
        }
        private void RelocatePlayerToLobby()
        {
            // Follow-up for DoPlayerToLobby. It unfreezes, then teleports the player to
            // _playerConciergeRelocate under a whiteout. It also shows the ledger and arms the
            // restriction triggers.
            PlayerProxy.motor.freeze = false;
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.SetLocation(_playerConciergeRelocate);
            _ledger.SetActive(true);
            _conciergeRestrictionTriggers.SetActive(true);
            // Harold's dialogue starts after _haroldConciergeInteractDelay seconds rather than at
            // once.
            StartCoroutine(DoPlayerToLobbyDelayedConversation());
        }
        IEnumerator DoPlayerToLobbyDelayedConversation()
        {
            // Delay
            float t = 0.0f;
            while (t < _haroldConciergeInteractDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            // Start Harold -> Betty conversation
            _harold._dialogueTrigger.RemoteInteract();
        }


        // Restrict movement in the concierge
        public void ConciergeRestriction()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/ConciergeRestriction");

            s_instance.DoConciergeRestriction();
        }
        private static string DebugConciergeRestriction(params string[] args)
        {
            s_instance.ConciergeRestriction();
            return "ConciergeRestriction";
        }
        private void DoConciergeRestriction()
        {
            // Snaps the player back to the same concierge point on every call, until
            // DoHaroldToBetty disables the restriction triggers.
            PlayerProxy.motor.freeze = true;
            PlayerProxy.cameraProxy.AnimateGeneric(ConciergeRestrictionRelocate);
        }
        private void ConciergeRestrictionRelocate()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.freeze = false;
            PlayerProxy.motor.SetLocation(_playerConciergeRelocate);
        }


        // Harold to bar
        public void HaroldToBetty()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/HaroldToBetty");

            s_instance.DoHaroldToBetty();
        }
        private static string DebugHaroldToBetty(params string[] args)
        {
            s_instance.HaroldToBetty();
            return "HaroldToBetty";
        }
        private void DoHaroldToBetty()
        {
            // The restriction triggers are disabled first, which ends the concierge snap-back for
            // the rest of the day.
            _conciergeRestrictionTriggers.SetActive(false);
            PlayerProxy.motor.freeze = true;
            PlayerProxy.cameraProxy.AnimateGeneric(HaroldToBettyDelayed);
        }
        private void HaroldToBettyDelayed()
        {
            StartCoroutine(DoHaroldToBettyDelayed());
        }
        /// <summary>
        /// Unfreezes under a whiteout and waits one frame. It then moves Harold to the bar with his
        /// bar animation and conversation before the return sting plays.
        /// </summary>
        IEnumerator DoHaroldToBettyDelayed()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.freeze = false;

            yield return null;
            _harold.SetLocation(_haroldBarRelocate);
            _harold.SetAnimation(_haroldBarAnimation);
            _harold.SetConversation(_haroldBarConversation);

            // Play return to resort sting
            Stings.Play(Sting.A3D2ReturnToResort);
        }


        // Get Harold's books
        public void GetHaroldBookQUest()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/GetHaroldBookQuest");

            s_instance.DoGetHaroldBookQuest();
        }
        private static string DebugGetHaroldBookQuest(params string[] args)
        {
            s_instance.GetHaroldBookQUest();
            return "GetHaroldBookQuest";
        }
        private void DoGetHaroldBookQuest()
        {
            // Both books are activated together, and each has its own collect step and Lua
            // variable.
            _haroldBookA.SetActive(true);
            _haroldBookB.SetActive(true);
        }
        public void CollectBookA()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/CollectBookA");

            s_instance.DoCollectBookA();
        }
        private static string DebugCollectBookA(params string[] args)
        {
            s_instance.CollectBookA();
            return "CollectBookA";
        }
        private void DoCollectBookA()
        {
            // Writes true to the Lua variable named by _bookAVariable; a repeat collect writes the
            // same value again.
            PixelCrushers.DialogueSystem.DialogueLua.SetVariable(_bookAVariable, true);
        }
        public void CollectBookB()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/CollectBookB");

            s_instance.DoCollectBookB();
        }
        private static string DebugCollectBookB(params string[] args)
        {
            s_instance.CollectBookB();
            return "CollectBookB";
        }
        private void DoCollectBookB()
        {
            PixelCrushers.DialogueSystem.DialogueLua.SetVariable(_bookBVariable, true);
        }


        // Prime Betty's cocktail
        public void PrimeBettyCocktails()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/PrimeBettyCocktails");

            s_instance.DoPrimeBettyCocktails();
        }
        private static string DebugPrimeBettyCocktails(params string[] args)
        {
            s_instance.PrimeBettyCocktails();
            return "PrimeBettyCocktails";
        }
        private void DoPrimeBettyCocktails()
        {
            // Enables both the Interactive_Drinkmixing component and its interactive;
            // DoResetBettyCocktails repeats exactly this.
            _mixingSetpieceInteractive.enabled = true;
            _mixingSetpieceInteractive.interactive.enabled = true;
        }


        // Right cocktail
        public void GetRightBettyCocktail()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/GetRightBettyCocktail");

            s_instance.DoGetRightBettyCocktail();
        }
        private static string DebugGetRightBettyCocktail(params string[] args)
        {
            s_instance.GetRightBettyCocktail();
            return "GetRightBettyCocktail";
        }
        private void DoGetRightBettyCocktail()
        {
            // Records the right result and disables the setpiece component but leaves its
            // interactive enabled; ResetBettyCocktails turns both back on.
            PixelCrushers.DialogueSystem.DialogueLua.SetVariable(_hasRightCocktailVar, true);
            _mixingSetpieceInteractive.enabled = false;
        }


        // Wrong cocktail
        public void GetWrongBettyCocktail()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/GetWrongBettyCocktail");

            s_instance.DoGetWrongBettyCocktail();
        }
        private static string DebugGetWrongBettyCocktail(params string[] args)
        {
            s_instance.GetWrongBettyCocktail();
            return "GetWrongBettyCocktail";
        }
        private void DoGetWrongBettyCocktail()
        {
            // Same as the right-cocktail step but with the wrong-result variable, and a later
            // right result does not clear it.
            PixelCrushers.DialogueSystem.DialogueLua.SetVariable(_hasWrongCocktailVar, true);
            _mixingSetpieceInteractive.enabled = false;
        }


        // Reset cocktails
        public void ResetBettyCocktails()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/ResetBettyCocktails");

            s_instance.DoResetBettyCocktails();
        }
        private static string DebugResetBettyCocktails(params string[] args)
        {
            s_instance.ResetBettyCocktails();
            return "ResetBettyCocktails";
        }
        private void DoResetBettyCocktails()
        {
            _mixingSetpieceInteractive.enabled = true;
            _mixingSetpieceInteractive.interactive.enabled = true;
        }


        // Prime Filter - truss light comes on
        public void PrimeFilter()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/PrimeFilter");

            s_instance.DoPrimeFilter();
        }
        private static string DebugPrimeFilter(params string[] args)
        {
            s_instance.PrimeFilter();
            return "PrimeFilter";
        }
        private void DoPrimeFilter()
        {
            // Swaps the old filter for the pool filter and lights the truss light, which stays on
            // until CloseDay.
            _oldFilter.SetActive(false);
            _poolFilter.SetActive(true);
            _trussLight.SetActive(true, false);
        }


        // Fix filter and dialogue
        public void FixFilter()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/FixFilter");

            s_instance.DoFixFilter();
        }
        private static string DebugFixFilter(params string[] args)
        {
            s_instance.FixFilter();
            return "FixFilter";
        }
        /// <summary>
        /// Completes the pool quest. It disables the filter interactive and marks _fixPoolQuest as
        /// Success in the quest log. Kara is re-placed at the lobby point with her final
        /// conversation and animation, and the sting plays.
        /// </summary>
        private void DoFixFilter()
        {
            // Disable filter interactive
            _poolFilterInteractive.enabled = false;

            // Quest complete
            QuestLog.SetQuestState(_fixPoolQuest, QuestState.Success);

            // Set Kara final conversation
            _kara.Set(_karaLobbyRelocate, _karaFinalConversation, _karaLobbyAnimation);

            Stings.Play(Sting.A3D2GetSalt);
        }


        // End day
        public void EndDay()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D2/EndDay");

            s_instance.DoEndDay();
        }
        private static string DebugEndDay(params string[] args)
        {
            s_instance.EndDay();
            return "EndDay";
        }
        private void DoEndDay()
        {
            // Ends the day at once, without the two-frame delay that DayA3D1 uses.
            DayManager.EndDay();
        }


        /// <summary>
        /// Runs at load, before any DayA3D2 exists, so every command needs s_instance from
        /// DoInitializeDay; KaraStorySting has no command.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void RegisterDebug ()
        {
            ConsoleCommandsRepository repo = ConsoleCommandsRepository.Instance;
            repo.RegisterCommand("Day.A3D2.StartKaraConversation", DebugStartKaraConversation);
            repo.RegisterCommand("Day.A3D2.KaraShudderOut", DebugKaraShudderOut);
            repo.RegisterCommand("Day.A3D2.RemoveKara", DebugRemoveKara);
            repo.RegisterCommand("Day.A3D2.MSpaceMotif", DebugMSpaceMotif);
            repo.RegisterCommand("Day.A3D2.PlayerToLobby", DebugPlayerToLobby);
            repo.RegisterCommand("Day.A3D2.ConciergeRestriction", DebugConciergeRestriction);
            repo.RegisterCommand("Day.A3D2.HaroldToBetty", DebugHaroldToBetty);
            repo.RegisterCommand("Day.A3D2.GetHaroldBookQuest", DebugGetHaroldBookQuest);
            repo.RegisterCommand("Day.A3D2.CollectBookA", DebugCollectBookA);
            repo.RegisterCommand("Day.A3D2.CollectBookB", DebugCollectBookB);
            repo.RegisterCommand("Day.A3D2.PrimeBettyCocktails", DebugPrimeBettyCocktails);
            repo.RegisterCommand("Day.A3D2.GetRightBettyCocktail", DebugGetRightBettyCocktail);
            repo.RegisterCommand("Day.A3D2.GetWrongBettyCocktail", DebugGetWrongBettyCocktail);
            repo.RegisterCommand("Day.A3D2.ResetBettyCocktails", DebugResetBettyCocktails);
            repo.RegisterCommand("Day.A3D2.PrimeFilter", DebugPrimeFilter);
            repo.RegisterCommand("Day.A3D2.FixFilter", DebugFixFilter);
            repo.RegisterCommand("Day.A3D2.EndDay", DebugEndDay);
        }
    }
}
