/*
 * Drives the interaction panel and the interactives with console input, the way a player would. A
 * test starts a day, then either places a bare object in front of the camera or moves the player
 * to a scene's interactive. It then sends mouse and key commands, waits in-game seconds and checks
 * the on-screen texts, the motor's freeze flag, animator states, event counts and quest or Lua
 * values. Unity log messages are gathered for each test instance, subscribed in the constructor
 * and removed in Dispose before the base cleanup runs. Every test ends by asserting that `errors`
 * is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AM.Interactives;
using FMODUnity;
using Host;
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs C21–C25: the interaction panel and the interactives, used as a player uses them.</summary>
    public class InteractiveTests : GameTest, IDisposable
    {
        /// <summary>
        /// Holds the condition text of each Unity log message received while this instance is
        /// subscribed; the locker test matches exact strings against it and clears it between its
        /// two interactions.
        /// </summary>
        readonly List<string> logs = new List<string>();

        public InteractiveTests()
        {
            // xUnit builds a new instance for each test method, so this subscription and the list
            // above cover a single test.
            Application.logMessageReceived += OnLog;
        }

        /// <summary>
        /// `new` hides the base Dispose, and because the class lists IDisposable again, the
        /// interface call lands here; the static event is unhooked before the base teardown,
        /// otherwise it would keep this instance alive and keep filling its list.
        /// </summary>
        public new void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            base.Dispose();
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            // Only the message text is kept; stack trace and log type are dropped, so assertions
            // match on text alone.
            logs.Add(condition);
        }

        /// <summary>
        /// An object before the player's eyes with a small collider, as a scene holds an interactive;
        /// the player first steps away from the day's guests around the spawn.
        /// </summary>
        internal static GameObject Spot(string name)
        {
            // The eye is read only after the move and the step, so the object is placed in front
            // of where the camera ends up rather than where it started.
            PlayerProxy.motor.SetLocation(new Vector3(10, 0, 10));
            Session.Step(2);
            Transform eye = PlayerProxy.camera.transform;
            GameObject go = new GameObject(name);
            // One unit along the camera's forward axis, so the object sits at the centre of view;
            // the 0.2-unit box keeps it small.
            go.transform.position = eye.position + eye.forward;
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
            return go;
        }

        /// <summary>To a place the console moves the player to, turned as the README's table says, for the two frames the selection takes.</summary>
        internal static void Go(string place, int look = 0)
        {
            // The place is appended to the command, e.g. Go("Pool", 45) runs "Player.MovePool" and
            // then "look 45 0"; a look of 0 skips the turn.
            Run("Player.Move" + place);
            if (look != 0)
                Run("look " + look + " 0");
            Wait(0.3f);
        }

        /// <summary>The scene's references filled, then Start and the two frames the selection takes.</summary>
        internal static void Ready(GameObject go)
        {
            // Each Interactive_OneState on the object is pointed at its collider (the BoxCollider
            // from Spot) before the references are filled.
            foreach (Interactive_OneState interactive in go.GetComponents<Interactive_OneState>())
                interactive._collider = go.GetComponent<Collider>();
            Wiring.Fill(new[] { go });
            Wait(0.2f);
        }

        /// <summary>The texts the player sees, one per line.</summary>
        internal static string Shown()
        {
            // Gathers every TextMeshProUGUI that FindObjectsOfType returns, drops null or empty
            // texts and joins the rest with newlines. An empty result means nothing is on screen,
            // which the tests use as "panel closed". The exact-string checks such as
            // "Keycard\nExamine" depend on the order in which the objects are returned.
            return string.Join("\n", UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.text));
        }

        [Fact]
        public void PanelShowsNameAndExamineThenCancelPutsTheItemBack()
        {
            StartDay("1.2");
            GameObject go = Spot("Shell");
            // The item set here supplies the panel title the test expects, "Keycard".
            Interactive_RSExamine shell = go.AddComponent<Interactive_RSExamine>();
            shell._interactiveItem = InteractiveItem.Keycard;
            Ready(go);
            Vector3 start = go.transform.position;
            int completed = 0;
            shell._completeEvent.AddListener(() => completed++);

            // The first interact opens the panel and freezes the motor; the second picks the first
            // option, Examine; the third returns to the panel.
            Run("mouse 0");
            Wait(0.5f);
            Assert.True(PlayerProxy.motor.freeze);
            Assert.Equal("Keycard\nExamine", Shown());
            Run("mouse 0");
            Wait(0.2f);
            Assert.Equal("The Keycard up close.", Shown());
            Run("mouse 0");
            Wait(0.2f);
            Assert.Equal("Keycard\nExamine", Shown());
            // Two right clicks back out of the panel entirely; after 1.5 s nothing is shown, the
            // complete event has fired exactly once and the player moves again.
            Run("mouse 1");
            Run("mouse 1");
            Wait(1.5f);
            Assert.Equal(string.Empty, Shown());
            Assert.Equal(1, completed);
            Assert.False(PlayerProxy.motor.freeze);
            // Assert.Equal uses Vector3.Equals, which is exact, unlike Unity's approximate ==, so
            // the item must return precisely to its start.
            Assert.Equal(start, go.transform.position);
            Assert.Empty(errors);
        }

        [Fact]
        public void TowelAtThePoolIsCollectedWithTheMenuKeysAndCompletesTheTowelQuest()
        {
            StartDay("3.4");
            MinigameTests.Free();
            AM.DaySystem.DayA3D4 day = UnityEngine.Object.FindObjectOfType<AM.DaySystem.DayA3D4>();
            // Console command that readies the towel before the player is moved to the pool.
            Run("Day.A3D4.PrimeTowel");
            Go("Pool", 45);
            Interactive_RSPickup towel = day._towel1Interactive;
            int collected = 0, completed = 0;
            towel._collectEvent.AddListener(() => collected++);
            // Adds 10 if the towel is still active when completion fires and 1 if it is not, so
            // the later check for 1 proves it was already hidden at that moment.
            towel._completeEvent.AddListener(() => completed += towel.gameObject.activeSelf ? 10 : 1);

            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal("Towel\nExamine\nCollect", Shown());
            // One S moves the selection from Examine to Collect.
            Run("key S");
            Run("mouse 0");
            // Checked with no wait, so collection happens within the click itself; the same check
            // after a second shows it does not fire again.
            Assert.Equal(1, collected);
            Wait(1);
            Assert.Equal(1, collected);
            Assert.Equal(1, completed);
            Assert.False(towel.gameObject.activeSelf);
            Assert.Equal(QuestState.Success, QuestLog.GetQuestState(day._getTowelQuest));
            // Collecting this towel leaves the second towel's interactive disabled.
            Assert.False(day._towel2Interactive.interactive.enabled);
            Assert.False(PlayerProxy.motor.freeze);
            Assert.Equal(string.Empty, Shown());
            Assert.Empty(errors);
        }

        [Fact]
        public void TwoStateDoorSwingsLightsPlaysAndCallsBothWays()
        {
            StartDay("1.2");
            GameObject go = Spot("Cabin Door");
            go.AddComponent<Interactive_TwoState>();
            Behaviour_Door swing = go.AddComponent<Behaviour_Door>();
            Behaviour_Lightswitch lamp = go.AddComponent<Behaviour_Lightswitch>();
            Behaviour_Audio creak = go.AddComponent<Behaviour_Audio>();
            Behaviour_Event events = go.AddComponent<Behaviour_Event>();
            Behaviour_Animation anim = go.AddComponent<Behaviour_Animation>();
            // A 90-degree swing is what the first angle check expects.
            swing._openAngle = 90;
            creak._forceSoloPlay = true;
            // The light and emitters are only touched after Ready, once the behaviours' references
            // have been filled.
            Ready(go);
            lamp._light.intensity = 2;
            lamp._light.enabled = false;
            creak._activationEmitter.Event = "event:/Door/Open";
            creak._deactivationEmitter.Event = "event:/Door/Close";
            string called = "";
            events._activateEvent.AddListener(() => called += "open ");
            events._deactivateEvent.AddListener(() => called += "close ");
            Quaternion shut = go.transform.rotation;

            Run("mouse 0");
            // Right after the click the interactive is disabled while the door moves; by 0.5 s it
            // is enabled again.
            Assert.False(swing.interactive.interactive.enabled);
            Wait(0.5f);
            // With precision 1, both the expected value and the actual angle are rounded to one
            // decimal place before comparing.
            Assert.Equal(90, Quaternion.Angle(shut, go.transform.rotation), 1);
            Assert.True(swing.interactive.interactive.enabled && lamp._light.enabled);
            // Switching the light on leaves the intensity set above unchanged.
            Assert.Equal(2, lamp._light.intensity);
            Assert.True(creak._activationEmitter.IsPlaying());
            Assert.True(anim._animator.GetCurrentAnimatorStateInfo(0).IsName("Activate"));
            Assert.Equal("open ", called);
            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal(0, Quaternion.Angle(shut, go.transform.rotation), 1);
            Assert.False(lamp._light.enabled);
            // With _forceSoloPlay set, the close sound must be the only one playing once the door
            // shuts.
            Assert.True(creak._deactivationEmitter.IsPlaying() && !creak._activationEmitter.IsPlaying());
            Assert.True(anim._animator.GetCurrentAnimatorStateInfo(0).IsName("Deactivate"));
            // Listeners append in order, so the string shows open came before close, and each
            // fired once.
            Assert.Equal("open close ", called);
            Assert.Empty(errors);
        }

        [Fact]
        public void ControlsChooseTheBehavioursAndTheCloseUpGivesThePlayerBack()
        {
            StartDay("1.2");
            GameObject go = Spot("Locker");
            go.AddComponent<Interactive_OneState>();
            Control_InventoryLockMultiple locks = go.AddComponent<Control_InventoryLockMultiple>();
            Control_VariableToggle toggle = go.AddComponent<Control_VariableToggle>();
            Control_InventoryLock screwdriverLock = go.AddComponent<Control_InventoryLock>();
            Behaviour_AlertMessage alert = go.AddComponent<Behaviour_AlertMessage>();
            Behaviour_RS_AnimatedBase closeUp = go.AddComponent<Behaviour_RS_AnimatedBase>();
            Behaviour_BoltEvent bolt = go.AddComponent<Behaviour_BoltEvent>();
            Behaviour_Event opened = go.AddComponent<Behaviour_Event>();
            // The multi-lock lists two item variables. Its locked branch shows the alert and its
            // unlocked branch runs the close-up.
            locks._keyInventoryItemVariables = new[] { "Keycard", "Screwdriver" };
            locks._lockedBehaviours = new BehaviourBase[] { alert };
            locks._unlockedBehaviours = new BehaviourBase[] { closeUp };
            // The toggle runs the Bolt behaviour only when this variable equals "TRUE"; its false
            // branch is empty.
            toggle._variable = "A1/D1/SpokenToBunk";
            toggle._targetValue = "TRUE";
            toggle._whenTrueBehaviours = new BehaviourBase[] { bolt };
            toggle._whenFalseBehaviours = new BehaviourBase[0];
            // A second lock on the same object, which raises `opened` once the screwdriver is
            // held.
            screwdriverLock._keyInventoryItemVariable = "Screwdriver";
            screwdriverLock._lockedBehaviours = new BehaviourBase[0];
            screwdriverLock._unlockedBehaviours = new BehaviourBase[] { opened };
            alert._messageText = "It won't budge.";
            closeUp._message = "A screwdriver fits.";
            closeUp._messageDelay = 0.2f;
            Ready(go);
            // A linear 0-to-1 curve over one second drives the close-up's camera move.
            closeUp._lookatAnimation = AnimationCurve.Linear(0, 0, 1, 1);
            Vector3 eye = PlayerProxy.camera.transform.position;
            int called = 0, unlocked = 0;
            closeUp._interactEvent.AddListener(() => called++);
            opened._activateEvent.AddListener(() => unlocked++);

            // Before the screwdriver and the variable are set, the locked branch logs the alert.
            // The Bolt behaviour stays silent, the player is not frozen and the screwdriver lock
            // does not fire.
            Run("mouse 0");
            Wait(0.2f);
            Assert.Contains("Dialogue System alert: It won't budge.", logs);
            Assert.DoesNotContain("Redundant Bolt signal being called", logs);
            Assert.False(PlayerProxy.motor.freeze);
            Assert.Equal(0, unlocked);
            Run("Dialogue.SetItemCollected Screwdriver true");
            Run("Dialogue.SetVariable A1/D1/SpokenToBunk true");
            // Cleared so the checks after the second interact see only that interaction's
            // messages.
            logs.Clear();
            Run("mouse 0");
            Wait(0.3f);
            Assert.True(PlayerProxy.motor.freeze);
            // During the close-up the camera has moved away from where it stood.
            Assert.NotEqual(eye, PlayerProxy.camera.transform.position);
            Wait(0.3f);
            // The message appears after _messageDelay, here within the second 0.3 s wait.
            Assert.Equal("A screwdriver fits.", Shown());
            Assert.Contains("Redundant Bolt signal being called", logs);
            Assert.DoesNotContain("Dialogue System alert: It won't budge.", logs);
            // Leaving the close-up puts the camera back exactly and unfreezes the player. The
            // close-up's _interactEvent is never raised, while the screwdriver lock has fired
            // once.
            Run("mouse 0");
            Wait(0.2f);
            Assert.Equal(string.Empty, Shown());
            Assert.False(PlayerProxy.motor.freeze);
            Assert.Equal(eye, PlayerProxy.camera.transform.position);
            Assert.Equal(0, called);
            Assert.Equal(1, unlocked);
            Assert.Empty(errors);
        }

        [Fact]
        public void TalkingWhenNoConversationBeginsGivesThePlayerBack()
        {
            StartDay("1.2");
            GameObject go = Spot("Guest");
            InteractiveDialogueTrigger trigger = go.AddComponent<InteractiveDialogueTrigger>();
            Ready(go);
            // An empty conversation is set after Ready, so interacting starts no conversation.
            trigger.conversation = string.Empty;

            Run("mouse 0");
            Wait(0.5f);
            Assert.False(DialogueManager.isConversationActive);
            Assert.False(PlayerProxy.motor.freeze);
            // Nothing is left in use and the player is not frozen, so the interactive can be used
            // again.
            Assert.False(trigger.interactive.inUse);
            Assert.Empty(errors);
        }

        [Fact]
        public void KeycardDoorStaysLockedUntilTheDoorsAreOpenedThenOpens()
        {
            StartDay("2.4");
            // With the doors variable false, the reader refuses the keycard.
            Run("Dialogue.SetVariable Global/Doors false");
            Interactive_RSKeycardDoor reader = UnityEngine.Object.FindObjectOfType<AM.DaySystem.DayA2D4>()._carparkSetpieceInteractives[0];
            Interactive_OneState handle = reader._doorInteractives[0];
            Go("Boardwalk", -45);

            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal("KeycardDoor\nExamine\nUse", Shown());
            // One S moves from Examine to Use.
            Run("key S");
            Run("mouse 0");
            Wait(1.2f);
            // The refusal plays the reader's Error state and shows "Locked..."; a click then
            // returns to the panel with the player still frozen.
            Assert.True(reader._animator.GetCurrentAnimatorStateInfo(0).IsName("Error"));
            Assert.Equal("Locked...", Shown());
            Run("mouse 0");
            Wait(0.2f);
            Assert.Equal("KeycardDoor\nExamine\nUse", Shown());
            Assert.True(PlayerProxy.motor.freeze);
            Run("Dialogue.SetVariable Global/Doors true");
            // No key is pressed before this click, so it acts on the row the panel left selected,
            // and with the variable now true the door opens.
            Run("mouse 0");
            Wait(1.2f);
            Assert.True(reader._doorAnimator.GetCurrentAnimatorStateInfo(0).IsName("Open Inward"));
            Assert.True(reader._animator.GetCurrentAnimatorStateInfo(0).IsName("Handle"));
            // The handle interactive is off while the door opens and is enabled again one second
            // later.
            Assert.False(handle.enabled);
            Assert.False(PlayerProxy.motor.freeze);
            Assert.Equal(string.Empty, Shown());
            Wait(1);
            Assert.True(handle.enabled);
            Assert.Empty(errors);
        }

        [Fact]
        public void ScrewdriverFromBunkOpensTheScrewdriverDoorInstead()
        {
            StartDay("2.2");
            // With this quest done, the panel gains a fourth row, "Use Screwdriver".
            Run("Dialogue.SetQuest A2/D2/BunkScrewdriver success");
            Interactive_RSKeycardDoor reader = UnityEngine.Object.FindObjectOfType<AM.DaySystem.DayA2D4>()._carparkSetpieceInteractives[0];
            Go("Boardwalk", -45);

            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal("KeycardDoor\nExamine\nUse\nUse Screwdriver", Shown());
            // Two S presses go from Examine past Use to Use Screwdriver.
            Run("key S");
            Run("key S");
            Run("mouse 0");
            Wait(0.5f);
            // The keycard door is swapped for the screwdriver door, which opens its own panel
            // while the player stays frozen.
            Assert.False(reader._parentDoor.activeSelf);
            Assert.True(reader._screwdriverDoor.activeSelf);
            Assert.Equal("ScrewdriverDoor\nExamine\nUse", Shown());
            Assert.True(PlayerProxy.motor.freeze);
            // A single right click closes this panel and frees the player.
            Run("mouse 1");
            Wait(1.5f);
            Assert.Equal(string.Empty, Shown());
            Assert.False(PlayerProxy.motor.freeze);
            Assert.Empty(errors);
        }

        [Fact]
        public void ScrewdriverPanelShowsTheUseMessageThenTheExpiredOne()
        {
            StartDay("2.2");
            Interactive_RSKeycardDoorScrewdriver panel = (Interactive_RSKeycardDoorScrewdriver)UnityEngine.Object.FindObjectOfType<AM.DaySystem.DayA2D4>()._carparkSetpieceInteractives[0]._screwdriverDoorInteractive;
            // The panel's animator is triggered open and stepped once before use.
            panel._panelAnimator.SetTrigger("Open");
            Session.Step(1);

            // SendMessage calls any method named Use on the panel's object directly, without going
            // through the interaction panel.
            panel.SendMessage("Use");
            Wait(0.2f);
            Assert.Equal(panel._useMessage, Shown());
            Wait(1.2f);
            // The use message is shown first and gives way to the expired message about 1.2 s
            // later; a click then clears it.
            Assert.Equal(panel._expiredMessage, Shown());
            Run("mouse 0");
            Wait(0.2f);
            Assert.Equal(string.Empty, Shown());
            Assert.Empty(errors);
        }

        /// <summary>The panel's option in that row, chosen with the menu keys and interact.</summary>
        internal static void Choose(int row)
        {
            // Four W presses bring the selection up to the first row from as far as the fourth,
            // and rows count from there: Choose(1) picks the second option, e.g. Open on
            // "Toolbox\nExamine\nOpen", and Choose(3) picks Unlock with key on the governor door.
            for (int i = 0; i < 4; i++)
                Run("key W");
            for (int i = 0; i < row; i++)
                Run("key S");
            Run("mouse 0");
        }

        /// <summary>Looks at the interactive, interacts, and finds the panel it opens.</summary>
        static void Open(string panel)
        {
            Run("mouse 0");
            Wait(0.5f);
            // The whole visible text must match, so this also checks the panel's option rows and
            // their order.
            Assert.Equal(panel, Shown());
        }

        [Theory]
        [InlineData("Toolbox")]
        [InlineData("ElevatorPanel")]
        [InlineData("GovernorDoor")]
        [InlineData("UmbilicalDoor")]
        [InlineData("UmbilicalDoorScripted")]
        [InlineData("BunkDrink")]
        [InlineData("DeadHarold")]
        public void OtherInteractivesReachTheirResult(string kind)
        {
            // Picks the day per kind: Toolbox 2.2, ElevatorPanel 4.3, BunkDrink 3.4, either
            // umbilical door 1.2, and GovernorDoor or DeadHarold 4.1.
            StartDay(kind == "Toolbox" ? "2.2" : kind == "ElevatorPanel" ? "4.3" : kind == "BunkDrink" ? "3.4" : kind.StartsWith("Umbilical") ? "1.2" : "4.1");
            MinigameTests.Free();
            // The umbilical doors stand in no day's scene: the test stands one before the player.
            GameObject go = kind.StartsWith("Umbilical") ? Spot(kind) : null;
            // Counts the one event each case hooks; the shared check after the switch requires
            // exactly 1.
            int done = 0;
            switch (kind)
            {
                case "Toolbox":
                    AM.DaySystem.DayA2D2 day22 = UnityEngine.Object.FindObjectOfType<AM.DaySystem.DayA2D2>();
                    Interactive_RSToolbox box = day22._toolBox.GetComponent<Interactive_RSToolbox>();
                    box._completeEvent.AddListener(() => done++);
                    Go("Boardwalk");
                    Open("Toolbox\nExamine\nOpen");
                    // The first Open collects the item, completes the quest and shows the car park
                    // doors; a second Open only shows the empty message, so `done` stays at 1.
                    Choose(1);
                    Wait(1.2f);
                    Assert.True(box._item.gameObject.activeSelf);
                    Assert.Equal("Collected Item", Shown());
                    Run("mouse 0");
                    Wait(1.5f);
                    Assert.Equal(1, done);
                    Assert.Equal(QuestState.Success, QuestLog.GetQuestState(day22._toolBoxQuest));
                    Assert.True(day22._carparkDoorsSetpiece.gameObject.activeSelf);
                    Assert.False(box._item.gameObject.activeSelf);
                    Assert.False(PlayerProxy.motor.freeze);
                    Open("Toolbox\nExamine\nOpen");
                    Choose(1);
                    Wait(1.2f);
                    Assert.Equal(box._emptyMessage, Shown());
                    Assert.False(box._item.gameObject.activeSelf);
                    Run("mouse 0");
                    Wait(1.2f);
                    break;
                case "ElevatorPanel":
                    // Down from the terrace's panel, then up from the courtyard's.
                    AM.DaySystem.DayA4D3 day43 = UnityEngine.Object.FindObjectOfType<AM.DaySystem.DayA4D3>();
                    Interactive_RSElevatorPanel top = day43._elevatorTopPanel.GetComponent<Interactive_RSElevatorPanel>();
                    // `done` is hooked to the bottom panel, so only the ride back up from the
                    // courtyard counts it.
                    day43._elevatorBottomPanel.GetComponent<Interactive_RSElevatorPanel>()._useEvent.AddListener(() => done++);
                    Go("Terrace");
                    Open("ElevatorPanel\nExamine\nUse");
                    Choose(1);
                    Wait(0.5f);
                    Assert.True(top._animator.GetCurrentAnimatorStateInfo(0).IsName("Press Down"));
                    Assert.True(PlayerProxy.motor.freeze);
                    Wait(6.5f);
                    // The player's z is compared with the spawn's, rounded to two decimal places,
                    // after the ride has had time to finish.
                    Assert.Equal(day43._elevatorBottomSpawn.position.z, PlayerProxy.motor.transform.position.z, 2);
                    Assert.False(PlayerProxy.motor.freeze);
                    Open("ElevatorPanel\nExamine\nUse");
                    Choose(1);
                    Wait(7.2f);
                    Assert.Equal(day43._elevatorTopSpawn.position.z, PlayerProxy.motor.transform.position.z, 2);
                    break;
                case "GovernorDoor":
                    Run("Dialogue.SetQuest A4/D1/TalkOutsideGovernor success");
                    AM.DaySystem.DayA4D1 day41 = UnityEngine.Object.FindObjectOfType<AM.DaySystem.DayA4D1>();
                    Interactive_GovernorDoor governor = day41._governorDoor.GetComponent<Interactive_GovernorDoor>();
                    governor.GetComponent<Behaviour_Event>()._activateEvent.AddListener(() => done++);
                    Go("Villas", 45);
                    Open("GovernorDoor\nExamine\nOpen\nPeek\nUnlock with key");
                    // Open on the still-locked door plays Locked and hides the panel, which
                    // returns one second later.
                    Choose(1);
                    Wait(0.2f);
                    Assert.True(governor._doorAnimator.GetCurrentAnimatorStateInfo(0).IsName("Locked"));
                    Assert.Equal(string.Empty, Shown());
                    Wait(1);
                    Assert.Equal("GovernorDoor\nExamine\nOpen\nPeek\nUnlock with key", Shown());
                    // Unlock with key opens the door; the activate event has not fired yet, and
                    // the count reaches 1 by the end of the test.
                    Choose(3);
                    Wait(0.2f);
                    Assert.True(governor._doorAnimator.GetCurrentAnimatorStateInfo(0).IsName("Open"));
                    Assert.Equal(0, done);
                    Wait(1);
                    Assert.True(day41._governorAnimator.enabled);
                    break;
                case "UmbilicalDoor":
                    InteractiveUmbillicalDoor umbilical = go.AddComponent<InteractiveUmbillicalDoor>();
                    umbilical._interactiveItem = InteractiveItem.UmbilicalDoor;
                    Ready(go);
                    umbilical._enterEvent.AddListener(() => done++);
                    Open("UmbilicalDoor\nExamine\nOpen");
                    Choose(1);
                    Wait(0.5f);
                    Assert.True(umbilical._animator.GetCurrentAnimatorStateInfo(0).IsName("Enter"));
                    // The enter event waits for the Enter animation: it has not fired at 0.5 s,
                    // the animator is back in Idle by 1.2 s, and the count is 1 at the end.
                    Assert.Equal(0, done);
                    Wait(0.7f);
                    Assert.True(umbilical._animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
                    break;
                case "UmbilicalDoorScripted":
                    InteractiveUmbillicalDoorScripted scripted = go.AddComponent<InteractiveUmbillicalDoorScripted>();
                    scripted._interactiveItem = InteractiveItem.UmbilicalDoor;
                    Ready(go);
                    scripted._enterEvent.AddListener(() => done++);
                    Open("UmbilicalDoor\nExamine\nOpen");
                    Choose(1);
                    // The scripted door raises its enter event within the click itself, with no
                    // wait.
                    Assert.Equal(1, done);
                    Wait(0.2f);
                    break;
                case "BunkDrink":
                    AM.DaySystem.DayA3D4 day34 = UnityEngine.Object.FindObjectOfType<AM.DaySystem.DayA3D4>();
                    Interactive_BunkDrink drink = day34._bunkDrink.GetComponent<Interactive_BunkDrink>();
                    drink._completeEvent.AddListener(() => done++);
                    // Console command that readies the bottle before the player is moved to the
                    // bar.
                    Run("Day.A3D4.PrimeBottle");
                    Go("Bar", -45);
                    Open("BunkDrink\nExamine\nPour Drink");
                    Assert.True(drink._emptyGlass.activeSelf);
                    Choose(1);
                    Wait(0.5f);
                    // Pouring swaps the empty glass for a full one; completion and hiding the full
                    // glass follow about 1.2 s later.
                    Assert.True(drink._fullGlass.activeSelf && !drink._emptyGlass.activeSelf);
                    Assert.Equal(0, done);
                    Wait(1.2f);
                    Assert.False(drink._fullGlass.activeSelf);
                    // The pour is the day's: counted, and Bunk talks.
                    Assert.Equal(1, DialogueLua.GetVariable(day34._bunkDrinkCountVar).asInt);
                    // The conversation must start within one second, and Return moves it on.
                    WaitUntil(() => DialogueManager.isConversationActive, 1);
                    Run("key Return");
                    break;
                case "DeadHarold":
                    Run("Day.A4D1.BeginLookForHarold");
                    Interactive_DeadHarold harold = UnityEngine.Object.FindObjectOfType<AM.DaySystem.DayA4D1>()._deadHarold.GetComponent<Interactive_DeadHarold>();
                    harold._exitEvent.AddListener(() => done++);
                    Go("Villas", -45);
                    Open("DeadHarold\nExamine");
                    // Examining Harold starts this FMOD event, found by path among the runtime
                    // manager's instances.
                    Assert.Contains(RuntimeManager.instances, i => i.path == "event:/Stings/A4D1ExamineHarold");
                    // A right click leaves the examine, which raises the exit event once.
                    Run("mouse 1");
                    Wait(1.5f);
                    break;
            }
            // For every kind, the interaction ends with the event counted once, nothing on screen,
            // the player free and no errors.
            Assert.Equal(1, done);
            Assert.Equal(string.Empty, Shown());
            Assert.False(PlayerProxy.motor.freeze);
            Assert.Empty(errors);
        }
    }
}
