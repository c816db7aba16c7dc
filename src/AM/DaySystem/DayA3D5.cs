/*
 * Runs one day of play as a chain of scripted steps: setup and wake-up, a drink-mixing phase in
 * which three NPCs can be served or poisoned, six fetch errands, and a finale that ends the day
 * through DayManager. Each step has a public method that forwards to a private Do method on the
 * static s_instance, so dialogue events and the static console commands all drive the component
 * that DoInitializeDay registered. Steps hand off through callbacks passed to
 * PlayerProxy.cameraProxy.AnimateGeneric, and through coroutines that count Time.deltaTime before
 * opening the next NPC conversation with RemoteInteract. Each errand's Accept or Reject step sets
 * a flag that its Goto step reads later, and the Fetch4 flag also decides how Fetch5 begins. The
 * player motor's freeze flag and location and the camera transform are shared state that the steps
 * set before handing control on.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using AM.Audio;
using AM.Bespoke;
using AM.Interactives;
using System.Collections;

namespace AM.DaySystem
{

    /// <summary>
    /// Day subclass whose public step methods are the entry points for dialogue events and console
    /// commands. The private Do methods, coroutines and fields beneath them carry the actual
    /// sequencing.
    /// </summary>
    public class DayA3D5 : Day
    {
        /// <summary>
        /// Set in DoInitializeDay and used by every public wrapper and static debug handler. Calls
        /// that arrive on any DayA3D5 instance are redirected to this one, so it must be assigned
        /// before any step or console command runs.
        /// </summary>
        static DayA3D5 s_instance;

        [Header("Overheads")]
        public Day _nextDay;
        /// <summary>
        /// Name of a Dialogue System Lua variable that DoInitializeDay sets to true.
        /// </summary>
        public string _doorVar;
        public DayItem _lobbyJumps;
        public DayItem _ledger;
        public DayItem _conciergeJump;
        public InteractiveMap _map;
        /// <summary>
        /// Pose that DoStartDay copies onto the player camera before the wake-up animation plays.
        /// </summary>
        public Transform _wakeupMount;

        [Header("NPCs - Couple")]
        public DayItemNPC _betty;
        public Transform _bettySpawn;
        public string _bettyAnimation;
        public string _bettyConversation;

        [Header("NPCs - Bunk")]
        public DayItemNPC _bunk;
        public Transform _bunkSpawn;
        public string _bunkAnimation;
        public string _bunkConversation;
        public DayItem _bunkBottle;

        public DayItem _bunkManuscript;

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

        [Header("Drinks Mixing")]
        public DayItem _drinkMixing;
        /// <summary>
        /// Its interactive component is disabled at initialization and by EndDrinkMixing. Only the
        /// three Prime methods enable it, each also choosing which NPC the mix is for.
        /// </summary>
        public Interactive_Drinkmixing _drinkMixingInteractive;
        [Space]
        public DayItem _bettyPoison;
        public DayItem _bunkPoison;
        public DayItem _sylviaPoison;

        [Header("Prefetch Relocate")]
        public DayItem _karaRelocateTrigger;
        public Transform _karaRelocateBar;
        public string _karaAnimationBar;
        public string _karaConversationBar;

        /// <summary>
        /// Drink items that the KaraGives coroutines activate one frame before remotely interacting
        /// with the matching Interactive_OneState.
        /// </summary>
        public DayItem _bettyDrink;
        public DayItem _bunkDrink;
        public DayItem _sylviaDrink;
        public Interactive_OneState _bettyDrinkInteractive;
        public Interactive_OneState _bunkDrinkInteractive;
        public Interactive_OneState _sylviaDrinkInteractive;

        [Header("Fetch1")]
        public DayItem _fetch1Whiskey;
        public Interactive_OneState _fetch1WhiskeyInteractive;
        /// <summary>
        /// Seconds Fetch1DelayedConversation counts after the teleport before Sylvia's conversation
        /// opens.
        /// </summary>
        public float _fetch1BeginDelay = 1.5f;
        public DayItem _fetch1Triggers;
        [Space]
        public Transform _fetch1BarRelocate;
        public Transform _fetch1AcceptRelocateBar;
        public Transform _fetch1RejectRelocateBar;
        /// <summary>
        /// Seconds Fetch1PickupAction waits at the reject target before it remotely interacts with
        /// the whiskey.
        /// </summary>
        public float _fetch1PickupDelay = 1.2f;
        [Space]
        public Transform _fetch1SylviaBarLocation;
        public string _fetch1SylviaConversation;
        /// <summary>
        /// Written by DoFetch1Accept or DoFetch1Reject and read by DoFetch1Goto to choose the
        /// teleport. The other mN Accept flags follow the same pattern for their errands.
        /// </summary>
        bool m_fetch1Accept;

        [Header("Fetch2")]
        public DayItem _fetch2Keycard;
        public Interactive_OneState _feth2KeycardInteractive;
        public float _fetch2BeginDelay = 1.5f;
        public DayItem _fetch2Triggers;
        [Space]
        public Transform _fetch2RelocateBar;
        public Transform _fetch2AcceptRelocateLobby;
        public Transform _fetch2RejectRelocateLobby;
        public float _fetch2PickupDelay = 1.2f;
        [Space]
        public Transform _fetch2BunkBarLocation;
        public string _fetch2BunkConversation;
        /// <summary>
        /// Shared animation name that DoFetch2Begin, DoFetch4Begin, DoFetch5Begin and DoFetch6Begin
        /// all give to Bunk.
        /// </summary>
        public string _fetchBunkBarAnimation;
        bool m_fetch2Accept;

        [Header("Fetch3")]
        public DayItem _fetch3Manuscript;
        public Interactive_OneState _fetch3ManuscriptInteractive;
        public float _fetch3BeginDelay = 1.5f;
        public DayItem _fetch3Triggers;
        [Space]
        public Transform _fetch3RelocateLobby;
        public Transform _fetch3AcceptRelocatePool;
        public Transform _fetch3RejectRelocatePool;
        public float _fetch3PickupDelay = 1.2f;
        [Space]
        public Transform _fetch3SylviaLocationLobby;
        public string _fetch3SylviaConversation;
        public string _fetch3SylviaAnimation;
        bool m_fetch3Accept;

        [Header("Fetch4")]
        public DayItem _fetch4Bucket;
        public Interactive_OneState _fetch4BucketInteractive;
        public DayItem _fetch4Triggers;
        [Space]
        public Transform _fetch4RelocateBar;
        /// <summary>
        /// Read only by Fetch4DelayedConversation. The Fetch4 begin path instead holds the
        /// manuscript shot for a fixed 4 seconds and then waits 0.25 seconds.
        /// </summary>
        public float _fetch4BeginDelay = 1.5f;
        public Transform _fetch4AcceptRelocateBar;
        public Transform _fetch4RejectRelocateBar;
        public float _fetch4PickupDelay = 1.2f;
        /// <summary>
        /// Seconds DelayFetch4End waits after a Fetch4 rejection before it calls Fetch4End.
        /// </summary>
        public float _fetch4RejectEndDelay = 5f;
        [Space]
        public Transform _fetch4BunkLocation;
        public string _fetch4BunkConversation;
        [Space]
        public DayItem _fetch4Manuscript;
        bool m_fetch4Accept;

        [Header("Fetch5")]
        public DayItem _fetch5Package;
        public Interactive_OneState _fetch5PackageInteractive;
        public float _fetch5BeginDelay = 1.5f;
        public DayItem _fetch5Triggers;
        [Space]
        public Transform _fetch5RelocateBar;
        public Transform _fetch5AcceptRelocateLobby;
        public Transform _fetch5RejectRelocateLobby;
        public float _fetch5PickupDelay = 1.2f;
        [Space]
        public Transform _fetch5BunkLocation;
        public string _fetch5BunkConversation;
        [Space]
        public DayItem _fetch5ManuscriptExtinguished;
        public DayItem _fetch5ManuscriptCharred;
        /// <summary>
        /// Camera pose shared by the Fetch4 and Fetch5 manuscript shots.
        /// </summary>
        public Transform _manuscriptCamera;
        bool m_fetch5Accept;

        [Header("Fetch6")]
        public DayItem _fetch6Keys;
        public DayItem _packageProp;
        /// <summary>
        /// Camera pose for the Fetch6 package shot in Fetch6PackageCamera.
        /// </summary>
        public Transform _packageCamera;
        public Interactive_OneState _fetch6KeysInteractive;
        public float _fetch6BeginDelay = 1.5f;
        public float _fetch6PickupDelay = 1.2f;
        public DayItem _fetch6Triggers;
        [Space]
        public Transform _fetch6RelocateBar;
        [Space]
        public Transform _fetch6BunkLocation;
        public string _fetch6BunkConversation;
        bool m_fetch6Accept;

        public Transform _finaleRelocationBoardwalk;
        public Transform _karaFinaleBoardwalk;
        public string _karaFinaleConversation;
        public string _karaFinaleAnimation;
        /// <summary>
        /// Seconds FinaleDelayedConversation waits before Kara's finale conversation opens.
        /// </summary>
        public float _finaleConversationDelay = 2f;

        /// <summary>
        /// Builds the day's starting scene: it registers s_instance, places the player at the
        /// inherited spawn, sets up all four NPCs with their spawn, conversation and animation, and
        /// activates the props used later. DoStartDay runs after this and adds the wake-up camera.
        /// </summary>
        protected override void DoInitializeDay()
        {
            // Room Overheads.
            DayManager.jumpDay = true;
            // Assigned first so that anything triggered by the activations below already finds the
            // instance when it routes through s_instance.
            s_instance = this;
            _lobbyJumps.SetActive(true);
            _map.Refresh();
            PlayerProxy.motor.SetLocation(_playerSpawn);
            // Conversations and conditions that read this Lua variable see it as true from the
            // start of the day.
            DialogueLua.SetVariable(_doorVar, true);

            // NPC - Betty.
            _betty.Set(_bettySpawn, _bettyConversation, _bettyAnimation);
            // Betty's head-look has player looking switched off directly, while Bunk's is
            // configured through SetHeadlook on the next lines.
            _betty._headLook._canPlayerLook = false;

            // NPC - Bunk.
            _bunk.Set(_bunkSpawn, _bunkConversation, _bunkAnimation);
            _bunk.SetHeadlook(0f, 0f, 0f, 0f);

            // NPC - Sylvia.
            _sylvia.Set(_sylviaSpawn, _sylviaConversation, _sylviaAnimation);

            // NPC - Kara.
            _kara.Set(_karaSpawn, _karaConversation, _karaAnimation);

            // Drink Mixing.
            _karaRelocateTrigger.SetActive(true);
            // The mixing object is shown, but its interactive stays disabled until a Prime method
            // enables it.
            _drinkMixing.SetActive(true);
            _drinkMixingInteractive.interactive.enabled = false;
            _ledger.SetActive(true);
            _conciergeJump.SetActive(true);
            _bunkBottle.SetActive(true);
            _bunkManuscript.SetActive(true);
            ConciergeLights.instance.SetActive(true);

            // Player State.
            PlayerProxy.motor.freeze = true;
        }

        /// <summary>
        /// Calls the base start first, then freezes the player again and moves the camera to the
        /// wake-up mount. KaraOPConversation is passed to WakeupAnim as its completion callback, so
        /// Kara's opening conversation begins after the wake-up animation.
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
            // skipAnimation is set before RemoteInteract on every scripted conversation start
            // here, except DoDrinkMixingKaraConversation and Fetch4DelayedConversation.
            _kara._dialogueTrigger.skipAnimation = true;
            _kara._dialogueTrigger.RemoteInteract();
        }

        protected override Day DoNextDay() => _nextDay;

        /// <summary>
        /// Each Prime method sets _isAct3D5 and exactly one of the three NPC flags, and clears the
        /// other two. For example, calling PrimeBunkMixing and then PrimeMixing leaves _isBetty
        /// true and _isBunk false, so only the last priming counts.
        /// </summary>
        public void PrimeMixing() { s_instance.DoPrimeMixing(); }
        void DoPrimeMixing()
        {
            _drinkMixing.SetActive(true);
            _drinkMixingInteractive.interactive.enabled = true;
            // The 3D2 mode is cleared explicitly because the same interactive also carries an
            // _isAct3D2 mode flag.
            _drinkMixingInteractive._isAct3D2 = false;
            _drinkMixingInteractive._isAct3D5 = true;
            _drinkMixingInteractive._isBetty = true;
            _drinkMixingInteractive._isBunk = false;
            _drinkMixingInteractive._isSylvia = false;
        }

        public void PrimeBunkMixing() { s_instance.DoPrimeBunkMixing(); }
        void DoPrimeBunkMixing()
        {
            _drinkMixing.SetActive(true);
            _drinkMixingInteractive.interactive.enabled = true;
            _drinkMixingInteractive._isAct3D2 = false;
            _drinkMixingInteractive._isAct3D5 = true;
            _drinkMixingInteractive._isBetty = false;
            _drinkMixingInteractive._isBunk = true;
            _drinkMixingInteractive._isSylvia = false;
        }

        public void PrimeSylviaMixing() { s_instance.DoPrimeSylviaMixing(); }
        void DoPrimeSylviaMixing()
        {
            _drinkMixing.SetActive(true);
            _drinkMixingInteractive.interactive.enabled = true;
            _drinkMixingInteractive._isAct3D2 = false;
            _drinkMixingInteractive._isAct3D5 = true;
            _drinkMixingInteractive._isBetty = false;
            _drinkMixingInteractive._isBunk = false;
            _drinkMixingInteractive._isSylvia = true;
        }

        /// <summary>
        /// Leaves the mixing object active but disables its interactive, so it stays visible and
        /// can no longer be used until it is primed again.
        /// </summary>
        public void EndDrinkMixing() { s_instance.DoEndDrinkMixing(); }
        void DoEndDrinkMixing()
        {
            _drinkMixing.SetActive(true);
            _drinkMixingInteractive.interactive.enabled = false;
        }

        /// <summary>
        /// Does not set skipAnimation, so the conversation opens with whatever value the trigger
        /// already holds, which was set to true in KaraOPConversation.
        /// </summary>
        public void DrinkMixingKaraConversation() { s_instance.DoDrinkMixingKaraConversation(); }
        void DoDrinkMixingKaraConversation()
        {
            _kara._dialogueTrigger.RemoteInteract();
        }

        /// <summary>
        /// Each KaraGives method starts a coroutine that activates the drink item, yields one
        /// frame, and then remotely interacts with it. The activated object therefore goes through
        /// one frame before the interaction fires.
        /// </summary>
        public void KaraGivesBettyDrink() { s_instance.DoKaraGivesBettyDrink(); }
        void DoKaraGivesBettyDrink() { StartCoroutine(DelayBettyDrink()); }
        IEnumerator DelayBettyDrink()
        {
            _bettyDrink.SetActive(true);
            yield return null;
            _bettyDrinkInteractive.RemoteInteract();
        }

        public void KaraGivesBunkDrink() { s_instance.DoKaraGivesBunkDrink(); }
        void DoKaraGivesBunkDrink() { StartCoroutine(DelayBunkDrink()); }
        IEnumerator DelayBunkDrink()
        {
            _bunkDrink.SetActive(true);
            yield return null;
            _bunkDrinkInteractive.RemoteInteract();
        }

        public void KaraGivesSylviaDrink() { s_instance.DoKaraGivesSylviaDrink(); }
        void DoKaraGivesSylviaDrink() { StartCoroutine(DelaySylviaDrink()); }
        IEnumerator DelaySylviaDrink()
        {
            _sylviaDrink.SetActive(true);
            yield return null;
            _sylviaDrinkInteractive.RemoteInteract();
        }

        public void LeaveBettyDrink() { s_instance.DoLeaveBettyDrink(); }
        void DoLeaveBettyDrink()
        {
            // The sting always plays before the poison item is activated. If SetActive throws, the
            // empty catch swallows the exception, so the sting has played, the wrapper returns
            // normally and no error reaches the caller.
            Stings.Play(Sting.A3D5LeaveBettyDrink);
            try
            {
                _bettyPoison.SetActive(true);
            }
            catch { }
        }

        public void LeaveBunkDrink() { s_instance.DoLeaveBunkDrink(); }
        void DoLeaveBunkDrink()
        {
            Stings.Play(Sting.A3D5LeaveBunkDrink);
            try
            {
                _bunkPoison.SetActive(true);
            }
            catch { }
        }

        /// <summary>
        /// Unlike the Betty and Bunk variants, this one plays the sting through s_instance but
        /// activates _sylviaPoison on the receiving component, inside the public wrapper rather
        /// than in the Do method.
        /// </summary>
        public void LeaveSylviaDrink() { s_instance.DoLeaveSylviaDrink(); 
            try
            {
                _sylviaPoison.SetActive(true);
            }
            catch { }
        }
        void DoLeaveSylviaDrink() { Stings.Play(Sting.A3D5LeaveSylviaDrink); }

        public void RelocateKara() { s_instance.DoRelocateKara(); }

        /// <summary>
        /// Console handler that ignores its arguments, runs the public step and returns the command
        /// name. The other Debug handlers below follow the same shape.
        /// </summary>
        public static string DebugRelocateKara(params string[] args)
        {
            s_instance.RelocateKara();
            return "RelocateKara";
        }

        /// <summary>
        /// Moves Kara and replaces her conversation and animation together, so her next interaction
        /// uses the bar setup.
        /// </summary>
        void DoRelocateKara()
        {
            _kara.SetLocation(_karaRelocateBar);
            _kara.SetConversation(_karaConversationBar);
            _kara.SetAnimation(_karaAnimationBar);
        }

        /// <summary>
        /// The debug log only appears when DayManager.showDebug is set. Every public Fetch and
        /// Finale wrapper below logs the same way before forwarding to s_instance.
        /// </summary>
        public void PostPoison()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/PostPoison");
            s_instance.DoPostPoison();
        }

        static string DebugPostPoison(params string[] args)
        {
            s_instance.PostPoison();
            return "PostPoison";
        }

        void DoPostPoison()
        {
            StartCoroutine(DoDelayedPostPoison());
        }

        /// <summary>
        /// Waits one frame, hides all four NPCs, and then passes Fetch1Begin as the AnimateGeneric
        /// callback, so the first errand starts once that camera animation calls back.
        /// </summary>
        IEnumerator DoDelayedPostPoison()
        {
            yield return null;

            _betty.SetActive(false);
            _bunk.SetActive(false);
            _sylvia.SetActive(false);
            _kara.SetActive(false);

            PlayerProxy.cameraProxy.AnimateGeneric(Fetch1Begin);
        }

        #region Fetch 1.

        /// <summary>
        /// Calls DoFetch1Begin directly, without its own AnimateGeneric, because it is normally
        /// reached as the callback of the animation started in DoDelayedPostPoison.
        /// </summary>
        public void Fetch1Begin()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch1Begin");
            s_instance.DoFetch1Begin();
        }

        static string DebugFetch1Begin(params string[] args)
        {
            s_instance.Fetch1Begin();
            return "Fetch1Begin";
        }

        /// <summary>
        /// Whites out, freezes and teleports the player to the bar. It then places Sylvia and sets
        /// her conversation before activating her, hides Kara and the manuscript, and plays the
        /// A3D5PoisonSylvia sting, which runs until one of the finale choices stops it.
        /// </summary>
        void DoFetch1Begin()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.freeze = true;
            PlayerProxy.motor.SetLocation(_fetch1BarRelocate);

            // Enable Sylvia.
            _sylvia.SetLocation(_fetch1SylviaBarLocation);
            _sylvia.SetConversation(_fetch1SylviaConversation);
            _sylvia.SetActive(true);

            // Hide Kara.
            _kara.SetActive(false);

            // Hide Manuscript.
            _bunkManuscript.SetActive(false);

            // Play sting.
            Stings.Play(Sting.A3D5PoisonSylvia);

            StartCoroutine(Fetch1DelayedConversation());
        }

        /// <summary>
        /// Timer pattern used by every delay coroutine here: it yields first and then adds that
        /// frame's Time.deltaTime, exiting once the total reaches the delay.
        /// </summary>
        IEnumerator Fetch1DelayedConversation()
        {
            // Delay.
            float t = 0f;
            // At a steady 60 fps each frame adds about 0.0167, so the default 1.5 seconds takes
            // about 90 frames. A delay of zero or less skips the loop, and the conversation opens
            // in the same frame the coroutine starts.
            while (t < _fetch1BeginDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            // Start conversation with Sylvia.
            _sylvia._dialogueTrigger.skipAnimation = true;
            _sylvia._dialogueTrigger.RemoteInteract();
        }

        public void Fetch1Accept()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch1Accept");
            s_instance.DoFetch1Accept();
        }

        static string DebugFetch1Accept(params string[] args)
        {
            s_instance.Fetch1Accept();
            return "Fetch1Accept";
        }

        /// <summary>
        /// Accept and Reject differ only in the flag they write. Both activate _fetch1Triggers, and
        /// DoFetch1End deactivates them again.
        /// </summary>
        void DoFetch1Accept()
        {
            m_fetch1Accept = true;
            _fetch1Triggers.SetActive(true);
        }

        public void Fetch1Reject()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch1Reject");
            s_instance.DoFetch1Reject();
        }

        static string DebugFetch1Reject(params string[] args)
        {
            s_instance.Fetch1Reject();
            return "Fetch1Reject";
        }

        void DoFetch1Reject()
        {
            m_fetch1Accept = false;
            _fetch1Triggers.SetActive(true);
        }

        public void Fetch1Goto()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch1Goto");
            s_instance.DoFetch1Goto();
        }

        static string DebugFetch1Goto(params string[] args)
        {
            s_instance.Fetch1Goto();
            return "Fetch1Goto";
        }

        /// <summary>
        /// Reveals the whiskey and hides Sylvia on both branches, then freezes the player and
        /// passes the branch's teleport as the AnimateGeneric callback. The accept teleport frees
        /// the player, while the reject teleport keeps them frozen and performs the pickup
        /// remotely.
        /// </summary>
        void DoFetch1Goto()
        {
            // Hide sylvia and reveal whiskey.
            _sylvia.SetActive(false);
            _fetch1Whiskey.SetActive(true);

            if (m_fetch1Accept)
            {
                PlayerProxy.motor.freeze = true;
                PlayerProxy.cameraProxy.AnimateGeneric(DoFetch1GotoTeleport);
            }
            else
            {
                PlayerProxy.motor.freeze = true;
                PlayerProxy.cameraProxy.AnimateGeneric(DoFetch1ForceTeleport);
            }
        }

        /// <summary>
        /// Accept path: once the player is teleported and unfrozen, the whiskey has to be reached
        /// and picked up by the player.
        /// </summary>
        void DoFetch1GotoTeleport()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.SetLocation(_fetch1AcceptRelocateBar);
            PlayerProxy.motor.freeze = false;
        }

        public void Fetch1Force()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch1Force");
            s_instance.DoFetch1Force();
        }

        static string DebugFetch1Force(params string[] args)
        {
            s_instance.Fetch1Force();
            return "Fetch1Force";
        }

        /// <summary>
        /// Direct entry to the reject branch that ignores m_fetch1Accept. Unlike DoFetch1Goto, it
        /// does not reveal the whiskey, hide Sylvia or freeze the player before the animation,
        /// because the teleport callback sets freeze itself.
        /// </summary>
        void DoFetch1Force() { PlayerProxy.cameraProxy.AnimateGeneric(DoFetch1ForceTeleport); }
        /// <summary>
        /// Keeps the player frozen at the reject target and starts the timed pickup, so the errand
        /// completes without player input.
        /// </summary>
        void DoFetch1ForceTeleport()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.SetLocation(_fetch1RejectRelocateBar);
            PlayerProxy.motor.freeze = true;
            StartCoroutine(Fetch1PickupAction());
        }
        /// <summary>
        /// The default 1.2 seconds is about 72 frames at 60 fps, after which the whiskey's
        /// interactive is triggered remotely as if the player had picked it up.
        /// </summary>
        IEnumerator Fetch1PickupAction()
        {
            float t = 0f;
            while (t < _fetch1PickupDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            _fetch1WhiskeyInteractive.RemoteInteract();
        }

        public void Fetch1End()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch1End");
            s_instance.DoFetch1End();
        }

        static string DebugFetch1End(params string[] args)
        {
            s_instance.Fetch1End();
            return "Fetch1End";
        }

        /// <summary>
        /// Deactivates this errand's triggers so they cannot fire again, then chains into
        /// Fetch2Begin through AnimateGeneric.
        /// </summary>
        void DoFetch1End()
        {
            _fetch1Triggers.SetActive(false);

            PlayerProxy.cameraProxy.AnimateGeneric(Fetch2Begin);
        }

        #endregion

        #region Fetch 2.

        /// <summary>
        /// Wraps DoFetch2Begin in AnimateGeneric. When reached from DoFetch1End, this runs inside
        /// the previous animation's callback, so two AnimateGeneric passes happen back to back
        /// before Fetch2 is set up.
        /// </summary>
        public void Fetch2Begin()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch2Begin");
            PlayerProxy.cameraProxy.AnimateGeneric(s_instance.DoFetch2Begin);
        }

        static string DebugFetch2Begin(params string[] args)
        {
            s_instance.Fetch2Begin();
            return "Fetch2Begin";
        }

        /// <summary>
        /// Swaps Sylvia for Bunk, whites out, freezes the player at the bar, and gives Bunk the
        /// Fetch2 location, conversation and shared bar animation before the delayed conversation
        /// starts.
        /// </summary>
        void DoFetch2Begin()
        {
            // Reveal bunk.
            _sylvia.SetActive(false);
            _bunk.SetActive(true);

            // Pre-changes.
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.freeze = true;
            PlayerProxy.motor.SetLocation(_fetch2RelocateBar);
            _bunk.SetLocation(_fetch2BunkBarLocation);
            _bunk.SetConversation(_fetch2BunkConversation);
            _bunk.SetAnimation(_fetchBunkBarAnimation);

            StartCoroutine(Fetch2DelayedConversation());
        }

        /// <summary>
        /// Same timer as Fetch1, using _fetch2BeginDelay before Bunk speaks.
        /// </summary>
        IEnumerator Fetch2DelayedConversation()
        {
            // Delay.
            float t = 0f;
            while (t < _fetch2BeginDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            // Start conversation with Bunk.
            _bunk._dialogueTrigger.skipAnimation = true;
            _bunk._dialogueTrigger.RemoteInteract();
        }

        public void Fetch2Accept()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch2Accept");
            s_instance.DoFetch2Accept();
        }

        static string DebugFetch2Accept(params string[] args)
        {
            s_instance.Fetch2Accept();
            return "Fetch2Accept";
        }

        void DoFetch2Accept()
        {
            m_fetch2Accept = true;
            _fetch2Triggers.SetActive(true);
        }

        public void Fetch2Reject()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch2Reject");
            s_instance.DoFetch2Reject();
        }

        static string DebugFetch2Reject(params string[] args)
        {
            s_instance.Fetch2Reject();
            return "Fetch2Reject";
        }

        void DoFetch2Reject()
        {
            m_fetch2Accept = false;
            _fetch2Triggers.SetActive(true);
        }

        public void Fetch2Goto()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch2Goto");
            s_instance.DoFetch2Goto();
        }

        static string DebugFetch2Goto(params string[] args)
        {
            s_instance.Fetch2Goto();
            return "Fetch2Goto";
        }

        /// <summary>
        /// Unlike DoFetch1Goto, this leaves the NPC active. Bunk stays visible until DoFetch3Begin
        /// hides him.
        /// </summary>
        void DoFetch2Goto()
        {
            _fetch2Keycard.SetActive(true);

            if (m_fetch2Accept)
            {
                PlayerProxy.motor.freeze = true;
                PlayerProxy.cameraProxy.AnimateGeneric(DoFetch2GotoTeleport);
            }
            else
            {
                PlayerProxy.motor.freeze = true;
                PlayerProxy.cameraProxy.AnimateGeneric(DoFetch2ForceTeleport);
            }
        }
        /// <summary>
        /// Accept path: the player is unfrozen at the lobby target and has to pick up the keycard
        /// themselves.
        /// </summary>
        void DoFetch2GotoTeleport()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.SetLocation(_fetch2AcceptRelocateLobby);
            PlayerProxy.motor.freeze = false;
        }

        public void Fetch2Force()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch2Force");
            s_instance.DoFetch2Force();
        }

        static string DebugFetch2Force(params string[] args)
        {
            s_instance.Fetch2Force();
            return "Fetch2Force";
        }

        void DoFetch2Force() { PlayerProxy.cameraProxy.AnimateGeneric(DoFetch2ForceTeleport); }
        /// <summary>
        /// Reject path: the player is frozen at the lobby target and Fetch2PickupAction picks up
        /// the keycard remotely after _fetch2PickupDelay.
        /// </summary>
        void DoFetch2ForceTeleport()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.SetLocation(_fetch2RejectRelocateLobby);
            PlayerProxy.motor.freeze = true;
            StartCoroutine(Fetch2PickupAction());
        }
        /// <summary>
        /// Triggers the keycard through _feth2KeycardInteractive once the delay has elapsed.
        /// </summary>
        IEnumerator Fetch2PickupAction()
        {
            float t = 0f;
            while (t < _fetch2PickupDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            _feth2KeycardInteractive.RemoteInteract();
        }

        public void Fetch2End()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch2End");
            s_instance.DoFetch2End();
        }

        static string DebugFetch2End(params string[] args)
        {
            s_instance.Fetch2End();
            return "Fetch2End";
        }

        /// <summary>
        /// Same pattern as DoFetch1End: it deactivates _fetch2Triggers and chains into Fetch3Begin.
        /// </summary>
        void DoFetch2End()
        {
            _fetch2Triggers.SetActive(false);

            PlayerProxy.cameraProxy.AnimateGeneric(Fetch3Begin);
        }



        #endregion

        #region Fetch 3.

        /// <summary>
        /// Like Fetch2Begin, it wraps its Do method in AnimateGeneric, so the chain from
        /// DoFetch2End runs two animation passes.
        /// </summary>
        public void Fetch3Begin()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch3Begin");
            PlayerProxy.cameraProxy.AnimateGeneric(s_instance.DoFetch3Begin);
        }

        static string DebugFetch3Begin(params string[] args)
        {
            s_instance.Fetch3Begin();
            return "Fetch3Begin";
        }

        /// <summary>
        /// Swaps Bunk for Sylvia and moves both the player and Sylvia to the lobby with the Fetch3
        /// conversation and animation. Sylvia stays active from here until DoFetch5Begin hides her.
        /// </summary>
        void DoFetch3Begin()
        {
            // Reveal Sylvia.
            _bunk.SetActive(false);
            _sylvia.SetActive(true);

            // Pre-changes.
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.freeze = true;
            PlayerProxy.motor.SetLocation(_fetch3RelocateLobby);
            _sylvia.SetLocation(_fetch3SylviaLocationLobby);
            _sylvia.SetConversation(_fetch3SylviaConversation);
            _sylvia.SetAnimation(_fetch3SylviaAnimation);

            StartCoroutine(Fetch3DelayedConversation());
        }

        /// <summary>
        /// Waits _fetch3BeginDelay, then opens Sylvia's conversation with the animation skipped.
        /// </summary>
        IEnumerator Fetch3DelayedConversation()
        {
            // Delay.
            float t = 0f;
            while (t < _fetch3BeginDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            // Start conversation with Sylvia.
            _sylvia._dialogueTrigger.skipAnimation = true;
            _sylvia._dialogueTrigger.RemoteInteract();
        }

        public void Fetch3Accept()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch3Accept");
            s_instance.DoFetch3Accept();
        }

        static string DebugFetch3Accept(params string[] args)
        {
            s_instance.Fetch3Accept();
            return "Fetch3Accept";
        }

        void DoFetch3Accept()
        {
            m_fetch3Accept = true;
            _fetch3Triggers.SetActive(true);
        }

        public void Fetch3Reject()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch3Reject");
            s_instance.DoFetch3Reject();
        }

        static string DebugFetch3Reject(params string[] args)
        {
            s_instance.Fetch3Reject();
            return "Fetch3Reject";
        }

        void DoFetch3Reject()
        {
            m_fetch3Accept = false;
            _fetch3Triggers.SetActive(true);
        }

        public void Fetch3Goto()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch3Goto");
            s_instance.DoFetch3Goto();
        }

        static string DebugFetch3Goto(params string[] args)
        {
            s_instance.Fetch3Goto();
            return "Fetch3Goto";
        }

        /// <summary>
        /// Reveals the manuscript, then teleports the player to the pool: free to move on accept,
        /// frozen with a remote pickup on reject.
        /// </summary>
        void DoFetch3Goto()
        {
            _fetch3Manuscript.SetActive(true);

            if (m_fetch3Accept)
            {
                PlayerProxy.motor.freeze = true;
                PlayerProxy.cameraProxy.AnimateGeneric(DoFetch3GotoTeleport);
            }
            else
            {
                PlayerProxy.motor.freeze = true;
                PlayerProxy.cameraProxy.AnimateGeneric(DoFetch3ForceTeleport);
            }
        }
        /// <summary>
        /// Accept path: the player is unfrozen at the pool.
        /// </summary>
        void DoFetch3GotoTeleport()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.SetLocation(_fetch3AcceptRelocatePool);
            PlayerProxy.motor.freeze = false;
        }

        public void Fetch3Force()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch3Force");
            s_instance.DoFetch3Force();
        }

        static string DebugFetch3Force(params string[] args)
        {
            s_instance.Fetch3Force();
            return "Fetch3Force";
        }

        void DoFetch3Force() { PlayerProxy.cameraProxy.AnimateGeneric(DoFetch3ForceTeleport); }
        /// <summary>
        /// Reject path: the player is frozen at the pool and the manuscript pickup fires after
        /// _fetch3PickupDelay.
        /// </summary>
        void DoFetch3ForceTeleport()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.SetLocation(_fetch3RejectRelocatePool);
            PlayerProxy.motor.freeze = true;
            StartCoroutine(Fetch3PickupAction());
        }
        IEnumerator Fetch3PickupAction()
        {
            float t = 0f;
            while (t < _fetch3PickupDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            _fetch3ManuscriptInteractive.RemoteInteract();
        }

        public void Fetch3End()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch3End");
            s_instance.DoFetch3End();
        }

        static string DebugFetch3End(params string[] args)
        {
            s_instance.Fetch3End();
            return "Fetch3End";
        }

        /// <summary>
        /// Deactivates _fetch3Triggers and chains into Fetch4Begin through AnimateGeneric.
        /// </summary>
        void DoFetch3End()
        {
            _fetch3Triggers.SetActive(false);

            PlayerProxy.cameraProxy.AnimateGeneric(Fetch4Begin);
        }


        #endregion

        #region Fetch 4.
        /// <summary>
        /// Same double-animation chain as Fetch2Begin and Fetch3Begin when reached from
        /// DoFetch3End.
        /// </summary>
        public void Fetch4Begin()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch4Begin");
            PlayerProxy.cameraProxy.AnimateGeneric(s_instance.DoFetch4Begin);
        }

        static string DebugFetch4Begin(params string[] args)
        {
            s_instance.Fetch4Begin();
            return "Fetch4Begin";
        }

        /// <summary>
        /// Teleports the frozen player to the bar and reactivates Bunk with the Fetch4 setup. It
        /// then starts the burning sting, shows the charred manuscript and cuts to the manuscript
        /// camera. The sting keeps playing until DoFetch5Begin stops it on the accept path, or
        /// DoFetch6Begin stops it otherwise.
        /// </summary>
        void DoFetch4Begin()
        {
            // Pre-changes.
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.freeze = true;
            PlayerProxy.motor.SetLocation(_fetch4RelocateBar);
            _bunk.SetActive(true);
            _bunk.SetLocation(_fetch4BunkLocation);
            _bunk.SetConversation(_fetch4BunkConversation);
            _bunk.SetAnimation(_fetchBunkBarAnimation);

            Stings.Play(Sting.A3D5BurningManuscript);
            _fetch5ManuscriptCharred.SetActive(true);
            StartCoroutine(Fetch4ManuscriptCamera());
        }

        /// <summary>
        /// The camera pose is saved before the cut and written back afterward. Total time is one
        /// frame plus 4 seconds of hold plus 0.25 seconds after the whiteout before Bunk speaks,
        /// roughly 255 frames at 60 fps.
        /// </summary>
        IEnumerator Fetch4ManuscriptCamera()
        {
            Vector3 cameraStart = PlayerProxy.camera.transform.position;
            Quaternion cameraRot = PlayerProxy.camera.transform.rotation;

            PlayerProxy.camera.transform.position = _manuscriptCamera.position;
            PlayerProxy.camera.transform.rotation = _manuscriptCamera.rotation;

            // This extra frame comes before the timer starts, so the cut is held one frame longer
            // than the 4-second count.
            yield return null;

            float t = 0f;
            while (t < 4f)
            {
                yield return null;
                t += Time.deltaTime;
            }

            // Writing back the saved pose overwrites any camera movement made during the hold.
            PlayerProxy.camera.transform.position = cameraStart;
            PlayerProxy.camera.transform.rotation = cameraRot;

            PlayerProxy.cameraProxy.Whiteout();

            t = 0f;
            while (t < 0.25f)
            {
                yield return null;
                t += Time.deltaTime;
            }

            // Start conversation with Bunk.
            _bunk._dialogueTrigger.skipAnimation = true;
            _bunk._dialogueTrigger.RemoteInteract();
        }

        /// <summary>
        /// Waits _fetch4BeginDelay, then opens Bunk's conversation without setting skipAnimation.
        /// </summary>
        IEnumerator Fetch4DelayedConversation()
        {
            // Delay.
            float t = 0f;
            while (t < _fetch4BeginDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            // Start conversation with Bunk.
            _bunk._dialogueTrigger.RemoteInteract();
        }

        public void Fetch4Accept()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch4Accept");
            s_instance.DoFetch4Accept();
        }

        static string DebugFetch4Accept(params string[] args)
        {
            s_instance.Fetch4Accept();
            return "Fetch4Accept";
        }

        void DoFetch4Accept()
        {
            m_fetch4Accept = true;
            _fetch4Triggers.SetActive(true);
        }

        public void Fetch4Reject()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch4Reject");
            s_instance.DoFetch4Reject();
        }

        static string DebugFetch4Reject(params string[] args)
        {
            s_instance.Fetch4Reject();
            return "Fetch4Reject";
        }

        /// <summary>
        /// Unlike the other Reject steps, this does not activate _fetch4Triggers. It starts a timer
        /// that calls Fetch4End, so the errand moves on by time alone and the bucket is not
        /// revealed on this path.
        /// </summary>
        void DoFetch4Reject()
        {
            m_fetch4Accept = false;
            StartCoroutine(DelayFetch4End());
        }

        /// <summary>
        /// With the default 5 seconds, this is about 300 frames at 60 fps before Fetch4End logs and
        /// routes through s_instance as usual.
        /// </summary>
        IEnumerator DelayFetch4End()
        {
            // Delay.
            float t = 0f;
            while (t < _fetch4RejectEndDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            Fetch4End();
        }

        public void Fetch4Goto()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch4Goto");
            s_instance.DoFetch4Goto();
        }

        static string DebugFetch4Goto(params string[] args)
        {
            s_instance.Fetch4Goto();
            return "Fetch4Goto";
        }

        /// <summary>
        /// Reveals the bucket, then takes the accept or reject teleport. The reject branch is
        /// reached only when Fetch4Goto is called while the flag is false, such as from the
        /// console.
        /// </summary>
        void DoFetch4Goto()
        {
            _fetch4Bucket.SetActive(true);

            if (m_fetch4Accept)
            {
                PlayerProxy.motor.freeze = true;
                PlayerProxy.cameraProxy.AnimateGeneric(DoFetch4GotoTeleport);
            }
            else
            {
                PlayerProxy.motor.freeze = true;
                PlayerProxy.cameraProxy.AnimateGeneric(DoFetch4ForceTeleport);
            }
        }
        /// <summary>
        /// Accept path: the player is unfrozen at the bar target and has to pick up the bucket
        /// themselves.
        /// </summary>
        void DoFetch4GotoTeleport()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.SetLocation(_fetch4AcceptRelocateBar);
            PlayerProxy.motor.freeze = false;
        }

        public void Fetch4Force()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch4Force");
            s_instance.DoFetch4Force();
        }

        static string DebugFetch4Force(params string[] args)
        {
            s_instance.Fetch4Force();
            return "Fetch4Force";
        }

        void DoFetch4Force() { PlayerProxy.cameraProxy.AnimateGeneric(DoFetch4ForceTeleport); }
        /// <summary>
        /// Reject path: the player is frozen and the bucket is picked up remotely after
        /// _fetch4PickupDelay.
        /// </summary>
        void DoFetch4ForceTeleport()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.SetLocation(_fetch4RejectRelocateBar);
            PlayerProxy.motor.freeze = true;
            StartCoroutine(Fetch4PickupAction());
        }
        IEnumerator Fetch4PickupAction()
        {
            float t = 0f;
            while (t < _fetch4PickupDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            _fetch4BucketInteractive.RemoteInteract();
        }

        public void Fetch4End()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch4End");
            s_instance.DoFetch4End();
        }

        static string DebugFetch4End(params string[] args)
        {
            s_instance.Fetch4End();
            return "Fetch4End";
        }

        /// <summary>
        /// Deactivates _fetch4Triggers on both the Goto path and the timed reject path, then chains
        /// into Fetch5Begin.
        /// </summary>
        void DoFetch4End()
        {
            _fetch4Triggers.SetActive(false);

            PlayerProxy.cameraProxy.AnimateGeneric(Fetch5Begin);
        }


        #endregion

        #region Fetch 5.
        /// <summary>
        /// Wraps DoFetch5Begin in AnimateGeneric, like the Fetch2 to Fetch4 Begin steps.
        /// </summary>
        public void Fetch5Begin()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch5Begin");
            PlayerProxy.cameraProxy.AnimateGeneric(s_instance.DoFetch5Begin);
        }

        static string DebugFetch5Begin(params string[] args)
        {
            s_instance.Fetch5Begin();
            return "Fetch5Begin";
        }

        /// <summary>
        /// Whites out and freezes the player at the bar, hides Sylvia and re-targets Bunk, who is
        /// still active from Fetch4. The m_fetch4Accept value left by Fetch4 then picks the
        /// opening.
        /// </summary>
        void DoFetch5Begin()
        {
            // Pre-changes.
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.freeze = true;
            PlayerProxy.motor.SetLocation(_fetch5RelocateBar);
            _sylvia.SetActive(false);
            _bunk.SetLocation(_fetch5BunkLocation);
            _bunk.SetConversation(_fetch5BunkConversation);
            _bunk.SetAnimation(_fetchBunkBarAnimation);

            _fetch4Manuscript.SetActive(false);
            // Accept: the charred manuscript and burning sting are replaced by the extinguished
            // manuscript and its sting, with a camera shot. Reject: the charred manuscript stays
            // and only the timed conversation runs.
            if (m_fetch4Accept)
            {
                _fetch5ManuscriptCharred.SetActive(false);
                Stings.Stop(Sting.A3D5BurningManuscript);

                _fetch5ManuscriptExtinguished.SetActive(true);
                Stings.Play(Sting.A3D5Extinguish);

                StartCoroutine(Fetch5ManuscriptCamera());
            }
            else
            {
                StartCoroutine(Fetch5DelayedConversation());
            }
        }

        /// <summary>
        /// Waits for the Fetch5 begin delay.
        /// </summary>
        IEnumerator Fetch5DelayedConversation()
        {
            // Delay.
            float t = 0f;
            // Reject-path timer: the default 1.5 seconds is about 90 frames at 60 fps before Bunk
            // speaks.
            while (t < _fetch5BeginDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            // Start conversation with Bunk.
            _bunk._dialogueTrigger.skipAnimation = true;
            _bunk._dialogueTrigger.RemoteInteract();
        }

        /// <summary>
        /// Holds the manuscript shot for 3 seconds, restores the player's camera, then waits
        /// _fetch5BeginDelay before Bunk speaks. This coroutine runs only on the accept path.
        /// </summary>
        IEnumerator Fetch5ManuscriptCamera()
        {
            // Saves the camera pose so it can be written back after the 3-second manuscript shot.
            Vector3 cameraStart = PlayerProxy.camera.transform.position;
            Quaternion cameraRot = PlayerProxy.camera.transform.rotation;

            PlayerProxy.camera.transform.position = _manuscriptCamera.position;
            PlayerProxy.camera.transform.rotation = _manuscriptCamera.rotation;

            float t = 0f;
            // Unlike Fetch4ManuscriptCamera, there is no extra frame before this timer, and the
            // hold is 3 seconds instead of 4.
            while (t < 3f)
            {
                yield return null;
                t += Time.deltaTime;
            }

            PlayerProxy.camera.transform.position = cameraStart;
            PlayerProxy.camera.transform.rotation = cameraRot;

            PlayerProxy.cameraProxy.Whiteout();

            // Delay.
            t = 0f;
            // After the whiteout, this waits _fetch5BeginDelay rather than the fixed 0.25 seconds
            // used by Fetch4 and Fetch6.
            while (t < _fetch5BeginDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            // Start conversation with Bunk.
            _bunk._dialogueTrigger.skipAnimation = true;
            _bunk._dialogueTrigger.RemoteInteract();
        }

        public void Fetch5Accept()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch5Accept");
            s_instance.DoFetch5Accept();
        }

        static string DebugFetch5Accept(params string[] args)
        {
            s_instance.Fetch5Accept();
            return "Fetch5Accept";
        }

        /// <summary>
        /// Sets the flag and activates _fetch5Triggers. DoFetch5End deactivates them again.
        /// </summary>
        void DoFetch5Accept()
        {
            m_fetch5Accept = true;
            _fetch5Triggers.SetActive(true);
        }

        public void Fetch5Reject()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch5Reject");
            s_instance.DoFetch5Reject();
        }

        static string DebugFetch5Reject(params string[] args)
        {
            s_instance.Fetch5Reject();
            return "Fetch5Reject";
        }

        void DoFetch5Reject()
        {
            m_fetch5Accept = false;
            _fetch5Triggers.SetActive(true);
        }

        public void Fetch5Goto()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch5Goto");
            s_instance.DoFetch5Goto();
        }

        static string DebugFetch5Goto(params string[] args)
        {
            s_instance.Fetch5Goto();
            return "Fetch5Goto";
        }

        /// <summary>
        /// Reveals the package, then teleports the player to the lobby: free on accept, frozen with
        /// a remote pickup on reject.
        /// </summary>
        void DoFetch5Goto()
        {
            _fetch5Package.SetActive(true);

            if (m_fetch5Accept)
            {
                PlayerProxy.motor.freeze = true;
                PlayerProxy.cameraProxy.AnimateGeneric(DoFetch5GotoTeleport);
            }
            else
            {
                PlayerProxy.motor.freeze = true;
                PlayerProxy.cameraProxy.AnimateGeneric(DoFetch5ForceTeleport);
            }
        }
        /// <summary>
        /// Accept path: the player is unfrozen at the lobby target and has to pick up the package
        /// themselves.
        /// </summary>
        void DoFetch5GotoTeleport()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.SetLocation(_fetch5AcceptRelocateLobby);
            PlayerProxy.motor.freeze = false;
        }

        public void Fetch5Force()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch5Force");
            s_instance.DoFetch5Force();
        }

        static string DebugFetch5Force(params string[] args)
        {
            s_instance.Fetch5Force();
            return "Fetch5Force";
        }

        void DoFetch5Force() { PlayerProxy.cameraProxy.AnimateGeneric(DoFetch5ForceTeleport); }
        void DoFetch5ForceTeleport()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.SetLocation(_fetch5RejectRelocateLobby);
            // Like the force teleports in Fetch1 to Fetch4, this one keeps the player frozen while
            // the pickup runs.
            PlayerProxy.motor.freeze = true;
            StartCoroutine(Fetch5PickupAction());
        }
        /// <summary>
        /// Triggers the package interactive once _fetch5PickupDelay has elapsed, roughly 72 frames
        /// at 60 fps for the default 1.2 seconds.
        /// </summary>
        IEnumerator Fetch5PickupAction()
        {
            float t = 0f;
            while (t < _fetch5PickupDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            _fetch5PackageInteractive.RemoteInteract();
        }

        public void Fetch5End()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch5End");
            s_instance.DoFetch5End();
        }

        static string DebugFetch5End(params string[] args)
        {
            s_instance.Fetch5End();
            return "Fetch5End";
        }

        /// <summary>
        /// Chains through AnimateGeneric to Fetch6Begin. Because Fetch6Begin calls DoFetch6Begin
        /// directly, only one animation pass happens here.
        /// </summary>
        void DoFetch5End()
        {
            _fetch5Triggers.SetActive(false);

            PlayerProxy.cameraProxy.AnimateGeneric(Fetch6Begin);
        }


        #endregion

        #region Fetch 6.
        /// <summary>
        /// Calls DoFetch6Begin directly, without wrapping it in AnimateGeneric.
        /// </summary>
        public void Fetch6Begin()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch6Begin");
            s_instance.DoFetch6Begin();
        }

        static string DebugFetch6Begin(params string[] args)
        {
            s_instance.Fetch6Begin();
            return "Fetch6Begin";
        }

        /// <summary>
        /// Stopping the burning sting here ends it on the Fetch4-reject path, where DoFetch5Begin
        /// left it playing. The step then plays the package sting, teleports the frozen player to
        /// the bar and re-targets Bunk. Fetch6 has no Accept or Reject step and continues through
        /// Fetch6GetKeys and Fetch6Goto.
        /// </summary>
        void DoFetch6Begin()
        {
            // Pre-changes.
            Stings.Stop(Sting.A3D5BurningManuscript);
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.freeze = true;
            PlayerProxy.motor.SetLocation(_fetch6RelocateBar);

            Stings.Play(Sting.A3D5PackageOpen);
            _bunk.SetLocation(_fetch6BunkLocation);
            _bunk.SetConversation(_fetch6BunkConversation);
            _bunk.SetAnimation(_fetchBunkBarAnimation);

            StartCoroutine(Fetch6PackageCamera());
        }

        /// <summary>
        /// Shows the package and keys before the camera cut so they are already in the shot. The
        /// hold lasts _fetch6BeginDelay.
        /// </summary>
        IEnumerator Fetch6PackageCamera()
        {
            _packageProp.SetActive(true);
            _fetch6Keys.SetActive(true);

            Vector3 cameraStart = PlayerProxy.camera.transform.position;
            Quaternion cameraRot = PlayerProxy.camera.transform.rotation;

            PlayerProxy.camera.transform.position = _packageCamera.position;
            PlayerProxy.camera.transform.rotation = _packageCamera.rotation;

            // The package shot lasts _fetch6BeginDelay, about 90 frames at 60 fps for the default
            // 1.5 seconds. After that the pose is restored and a 0.25-second wait follows the
            // whiteout, as in Fetch4.
            float t = 0f;
            while (t < _fetch6BeginDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            PlayerProxy.camera.transform.position = cameraStart;
            PlayerProxy.camera.transform.rotation = cameraRot;

            PlayerProxy.cameraProxy.Whiteout();

            t = 0f;
            while (t < 0.25f)
            {
                yield return null;
                t += Time.deltaTime;
            }

            // Start conversation with Bunk.
            _bunk._dialogueTrigger.skipAnimation = true;
            _bunk._dialogueTrigger.RemoteInteract();
        }



        /// <summary>
        /// Waits one frame and then remotely interacts with the keys, which Fetch6PackageCamera has
        /// already activated.
        /// </summary>
        public void Fetch6GetKeys() { s_instance.DoFetch6GetKeys(); }
        void DoFetch6GetKeys() { StartCoroutine(Fetch6KeysDelayed()); }
        IEnumerator Fetch6KeysDelayed()
        {
            yield return null;
            _fetch6KeysInteractive.RemoteInteract();
        }

        public void Fetch6Goto()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/Fetch6Goto");
            s_instance.DoFetch6Goto();
        }

        static string DebugFetch6Goto(params string[] args)
        {
            s_instance.Fetch6Goto();
            return "Fetch6Goto";
        }

        /// <summary>
        /// Reactivates the keys and deactivates _fetch6Triggers. It then freezes the player and
        /// passes the public FinaleBegin as the AnimateGeneric callback, so the finale starts once
        /// the animation calls back.
        /// </summary>
        void DoFetch6Goto()
        {
            _fetch6Keys.SetActive(true);
            _fetch6Triggers.SetActive(false);
            PlayerProxy.motor.freeze = true;
            PlayerProxy.cameraProxy.AnimateGeneric(FinaleBegin);
        }

        #endregion

        #region Finale.
        /// <summary>
        /// Reached as the AnimateGeneric callback from DoFetch6Goto, or from the console.
        /// </summary>
        public void FinaleBegin()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/FinaleBegin");
            s_instance.DoFinaleBegin();
        }

        static string DebugFinaleBegin(params string[] args)
        {
            s_instance.FinaleBegin();
            return "FinaleBegin";
        }

        /// <summary>
        /// Teleports the player to the boardwalk without touching freeze, so the player stays
        /// frozen as DoFetch6Goto left them. Kara, hidden since DoFetch1Begin, is reactivated at
        /// the boardwalk with her finale conversation, but no new animation is set.
        /// </summary>
        void DoFinaleBegin()
        {
            // Pre-changes.
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.motor.SetLocation(_finaleRelocationBoardwalk);

            // Conversation with Kara.
            _kara.SetActive(true);
            _kara.SetLocation(_karaFinaleBoardwalk);
            _kara.SetConversation(_karaFinaleConversation);

            StartCoroutine(FinaleDelayedConversation());
        }

        /// <summary>
        /// The default 2 seconds is about 120 frames at 60 fps before Kara's finale conversation
        /// opens with the animation skipped.
        /// </summary>
        IEnumerator FinaleDelayedConversation()
        {
            // Delay.
            float t = 0f;
            while (t < _finaleConversationDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            // Start conversation with Kara.
            _kara._dialogueTrigger.skipAnimation = true;
            _kara._dialogueTrigger.RemoteInteract();
        }

        public void FinaleThrowKeys()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/FinaleThrowKeys");
            s_instance.DoFinaleThrowKeys();
        }

        static string DebugFinaleThrowKeys(params string[] args)
        {
            s_instance.FinaleThrowKeys();
            return "FinaleThrowKeys";
        }

        /// <summary>
        /// Stops the A3D5PoisonSylvia sting started in DoFetch1Begin, plays the
        /// A3D5LeaveSylviaDrink sting and ends the day through DayManager.
        /// </summary>
        void DoFinaleThrowKeys()
        {
            Stings.Stop(Sting.A3D5PoisonSylvia);
            Stings.Play(Sting.A3D5LeaveSylviaDrink);

            DayManager.EndDay();
        }

        public void FinaleDontThrow()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D4/FinaleDontThrow");
            s_instance.DoFinaleDontThrow();
        }

        static string DebugFinaleDontThrow(params string[] args)
        {
            s_instance.FinaleDontThrow();
            return "FinaleDontThrow";
        }

        /// <summary>
        /// Has the same body as DoFinaleThrowKeys, so both finale choices stop and play the same
        /// stings and end the day the same way.
        /// </summary>
        void DoFinaleDontThrow()
        {
            Stings.Stop(Sting.A3D5PoisonSylvia);
            Stings.Play(Sting.A3D5LeaveSylviaDrink);

            DayManager.EndDay();
        }
        #endregion

        /// <summary>
        /// Unity runs this static method once when the game loads, with no scene object involved.
        /// The handlers resolve s_instance only when a command is invoked, so registration works
        /// before any day exists, but invoking a command is only valid after DoInitializeDay has
        /// set s_instance.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void RegisterDebug()
        {
            // Every command below is registered on this one repository instance under a Day.A3D5
            // prefix.
            ConsoleCommandsRepository repo = ConsoleCommandsRepository.Instance;

            // No commands are registered for the drink-mixing steps or Fetch6GetKeys.
            repo.RegisterCommand("Day.A3D5.RelocateKara", DebugRelocateKara);
            repo.RegisterCommand("Day.A3D5.PostPoison", DebugPostPoison);
            repo.RegisterCommand("Day.A3D5.Fetch1Begin", DebugFetch1Begin);
            repo.RegisterCommand("Day.A3D5.Fetch1Accept", DebugFetch1Accept);
            repo.RegisterCommand("Day.A3D5.Fetch1Reject", DebugFetch1Reject);
            repo.RegisterCommand("Day.A3D5.Fetch1Goto", DebugFetch1Goto);
            repo.RegisterCommand("Day.A3D5.Fetch1Force", DebugFetch1Force);
            repo.RegisterCommand("Day.A3D5.Fetch1End", DebugFetch1End);
            repo.RegisterCommand("Day.A3D5.Fetch2Begin", DebugFetch2Begin);
            repo.RegisterCommand("Day.A3D5.Fetch2Accept", DebugFetch2Accept);
            repo.RegisterCommand("Day.A3D5.Fetch2Reject", DebugFetch2Reject);
            repo.RegisterCommand("Day.A3D5.Fetch2Goto", DebugFetch2Goto);
            repo.RegisterCommand("Day.A3D5.Fetch2Force", DebugFetch2Force);
            repo.RegisterCommand("Day.A3D5.Fetch2End", DebugFetch2End);
            repo.RegisterCommand("Day.A3D5.Fetch3Begin", DebugFetch3Begin);
            repo.RegisterCommand("Day.A3D5.Fetch3Accept", DebugFetch3Accept);
            repo.RegisterCommand("Day.A3D5.Fetch3Reject", DebugFetch3Reject);
            repo.RegisterCommand("Day.A3D5.Fetch3Goto", DebugFetch3Goto);
            repo.RegisterCommand("Day.A3D5.Fetch3Force", DebugFetch3Force);
            repo.RegisterCommand("Day.A3D5.Fetch3End", DebugFetch3End);
            repo.RegisterCommand("Day.A3D5.Fetch4Begin", DebugFetch4Begin);
            repo.RegisterCommand("Day.A3D5.Fetch4Accept", DebugFetch4Accept);
            repo.RegisterCommand("Day.A3D5.Fetch4Reject", DebugFetch4Reject);
            repo.RegisterCommand("Day.A3D5.Fetch4Goto", DebugFetch4Goto);
            repo.RegisterCommand("Day.A3D5.Fetch4Force", DebugFetch4Force);
            repo.RegisterCommand("Day.A3D5.Fetch4End", DebugFetch4End);
            repo.RegisterCommand("Day.A3D5.Fetch5Begin", DebugFetch5Begin);
            repo.RegisterCommand("Day.A3D5.Fetch5Accept", DebugFetch5Accept);
            repo.RegisterCommand("Day.A3D5.Fetch5Reject", DebugFetch5Reject);
            repo.RegisterCommand("Day.A3D5.Fetch5Goto", DebugFetch5Goto);
            repo.RegisterCommand("Day.A3D5.Fetch5Force", DebugFetch5Force);
            repo.RegisterCommand("Day.A3D5.Fetch5End", DebugFetch5End);
            repo.RegisterCommand("Day.A3D5.Fetch6Begin", DebugFetch6Begin);
            repo.RegisterCommand("Day.A3D5.Fetch6Goto", DebugFetch6Goto);
            repo.RegisterCommand("Day.A3D5.FinaleBegin", DebugFinaleBegin);
            repo.RegisterCommand("Day.A3D5.FinaleThrowKeys", DebugFinaleThrowKeys);
            repo.RegisterCommand("Day.A3D5.FinaleDontThrow", DebugFinaleDontThrow);
        }
    }
}
