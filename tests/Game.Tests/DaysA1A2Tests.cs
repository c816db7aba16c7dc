/*
 * Drives story days 1.1 through 2.4 end to end in a running game. Each test starts a new game and
 * moves to its day through the console (day 1.1 is the new game's own first day). It then runs the
 * day's steps as console commands, direct method calls or real player input, asserting positions,
 * shown objects, quest states and Lua variables after each step. Day<T> fetches the day component
 * from the DayManager's object, and Begin combines a new game, the console SetDay and a six-second
 * settle. TalkTo steers the player to a guest using only the text of the screen command, and
 * Talked closes whichever conversation opened. Every test ends in EndsIn, which also requires the
 * errors list inherited from GameTest to be empty.
 */
using System.Globalization;
using System.Linq;
using AM.DaySystem;
using AM.UI;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Story days 1.1 to 2.4: each day started, its steps run from their console commands or the scene
    /// events that call them (dialogue calls go to the day's method, as the dialogue does), to its end.
    /// </summary>
    public class DaysA1A2Tests : GameTest
    {
        /// <summary>
        /// Each day is a component on the same object as the DayManager, so the day is looked up
        /// through it rather than searched for in the scene.
        /// </summary>
        static T Day<T>() where T : Day
        {
            return Object.FindObjectOfType<DayManager>().GetComponent<T>();
        }

        /// <summary>A running game moved to the day through the console.</summary>
        static T Begin<T>(string id) where T : Day
        {
            // Starts from a fresh game and takes the day component before switching. The
            // six-second wait gives the switched day time to set itself up, after which the
            // DayManager must report exactly the requested id.
            NewGame();
            T day = Day<T>();
            Run("DayManager.SetDay " + id);
            Wait(6);
            Assert.Equal(id, DayManager.currentDay);
            return day;
        }

        static void AssertAt(Transform spot, Component thing)
        {
            // Only the horizontal position is compared, because the spot's own y replaces the
            // thing's. For a spot at (4, 0, 7) and a thing at (4, 1.1, 7), both compared vectors
            // are (4, 0, 7).
            Vector3 at = thing.transform.position;
            Assert.Equal(spot.position, new Vector3(at.x, spot.position.y, at.z));
        }

        static void AssertPlaced(DayItemNPC npc, Transform spot, string conversation)
        {
            // A placed NPC must be active, standing on its spot and carrying the given
            // conversation on its dialogue trigger. Several NPCs can share one conversation, as
            // the couple do.
            Assert.True(npc.gameObject.activeSelf);
            AssertAt(spot, npc);
            Assert.Equal(conversation, npc._dialogueTrigger.conversation);
        }

        static void Shown(bool shown, params Object[] items)
        {
            // Accepts GameObjects and Components alike, and any other Object fails the cast. The
            // failure message names the item and the state it was found in instead, e.g. "Keycard
            // hidden" when it was expected to be shown.
            foreach (Object item in items)
                Assert.True((item as GameObject ?? ((Component)item).gameObject).activeSelf == shown, item.name + (shown ? " hidden" : " shown"));
        }

        static bool Playing(string sting)
        {
            // Looks a sting up by its emitter's GameObject name across the whole scene. The result
            // is true if any emitter with that name is playing.
            return Object.FindObjectsOfType<FMODUnity.StudioEventEmitter>().Any(e => e.name == sting && e.IsPlaying());
        }

        static bool Lit(AM.Bespoke.DynamicLight light)
        {
            // Only the first light of the group is checked.
            return light._lights[0].gameObject.activeSelf;
        }

        /// <summary>The conversation a step opened, then the player leaves it.</summary>
        static void Talked(string conversation)
        {
            // Waits up to three seconds for a conversation and checks that it is the expected one.
            // It then stops the conversation directly rather than through input, and gives the
            // game half a second before the next step.
            WaitUntil(() => DialogueManager.isConversationActive, 3);
            Assert.Equal(conversation, DialogueManager.lastConversationStarted);
            DialogueManager.StopConversation();
            Run("wait 0.5");
        }

        /// <summary>
        /// The player turns until `screen` names the guest ("guest _bunk 39 right, 3.2 m"), faces it by the angle shown
        /// (`look 22.5 0` is an eighth of a turn), walks up to it and interacts: its conversation opens.
        /// </summary>
        static void TalkTo(DayItemNPC guest)
        {
            string seen = null;
            // Scans at most eight headings, turning an eighth of a turn (look 22.5) after each
            // miss, which is enough to go all the way round. If the guest never appears, seen
            // stays null and the assert below fails.
            for (int turns = 0; seen == null && turns < 8; turns++)
            {
                // Each screen line describes one thing in view. The match needs "guest ", the name
                // and a space, so a guest whose name is a prefix of another's is not picked up by
                // mistake.
                seen = Run("screen").Split('\n').FirstOrDefault(l => l.StartsWith("guest " + guest.name + " "));
                if (seen == null)
                    Run("look 22.5 0");
                Wait(0.5f);
            }
            Assert.NotNull(seen);
            // With commas dropped, "guest _bunk 39 right, 3.2 m" splits into guest, _bunk, 39,
            // right, 3.2, m. words[2] is then the angle in degrees and words[3] its side, with
            // left turning negative and "ahead" meaning 0. These positions hold only when the
            // guest's name has no space.
            string[] words = seen.Replace(",", "").Split(' ');
            float angle = words[2] == "ahead" ? 0 : float.Parse(words[2], CultureInfo.InvariantCulture) * (words[3] == "left" ? -1 : 1);
            // One look unit turns two degrees (22.5 is an eighth of a turn), so the angle is
            // halved: 39° right becomes look 19.5.
            Run("look " + (angle / 2).ToString(CultureInfo.InvariantCulture) + " 0");
            Wait(0.5f);
            // The hold time in seconds comes from the second-to-last word: a guest 3.2 m away gets
            // (3.2 - 1.3) / 1.5 ≈ 1.27 s of W. After that the guest must be the selected item.
            Run("hold W " + ((float.Parse(words[words.Length - 2], CultureInfo.InvariantCulture) - 1.3f) / 1.5f).ToString(CultureInfo.InvariantCulture));
            Assert.Contains("selected: " + guest.name, Run("screen"));
            // A left click interacts with the selected guest, and that guest's own conversation
            // must then open.
            Run("mouse 0");
            Talked(guest._dialogueTrigger.conversation);
        }

        void EndsIn(string next)
        {
            // Waits up to five seconds for the day change, then checks that the console reports it
            // the same way. The errors check at this point catches anything logged at any step of
            // the test, with repeated messages shown once.
            WaitUntil(() => DayManager.currentDay == next, 5);
            Assert.Equal("Current Day: " + next, Run("DayManager.GetDay"));
            Assert.True(errors.Count == 0, string.Join("\n", errors.Distinct()));
        }

        [Fact]
        public void Day11WakeKeycardTitleThenBothConversationsEndIt()
        {
            // No SetDay is run here; the player starts frozen with the keycard in view.
            NewGame();
            DayA1D1 day = Day<DayA1D1>();
            Assert.True(PlayerProxy.motor.freeze);
            Shown(true, day._keycard);

            // The click opens the keycard's interaction panel. Collect takes the keycard and shows
            // the game title while the player stays frozen, and within ten seconds the player is
            // freed.
            Run("mouse 0");
            WaitUntil(() => InteractionPanel.instance._display.activeSelf, 5);
            Run("click Collect");
            Wait(1);
            Assert.True(PlayerProxy.motor.freeze && Object.FindObjectOfType<GameTitle>()._title.activeSelf);
            WaitUntil(() => !PlayerProxy.motor.freeze, 10);

            // After the title, the player, the couple and Bunk stand at their spawns. Only Harold
            // takes the player's look, and the keycard and _disableJumps are hidden.
            AssertAt(day._playerSpawn, PlayerProxy.motor);
            AssertPlaced(day._harold, day._haroldSpawn, day._coupleConversation);
            AssertPlaced(day._betty, day._bettySpawn, day._coupleConversation);
            AssertPlaced(day._bunk, day._bunkSpawn, day._bunkConversation);
            Assert.True(day._harold._headLook._canPlayerLook);
            Assert.False(day._betty._headLook._canPlayerLook);
            Shown(true, day._haroldRedBook, day._coupleClutter, day._terraceMotifTrigger);
            Shown(false, day._keycard, day._disableJumps);
            // Both conversations are reached by real movement and interaction, not through the
            // console.
            TalkTo(day._bunk);
            TalkTo(day._harold);

            // A console step returns its own name when it runs; here Credits must show the credits
            // holder.
            Assert.Equal("Credits", Run("Day.A1D1.Credits"));
            Assert.True(Object.FindObjectOfType<Credits>()._creditsHolder.activeSelf);
            // FinishConversation ends the day only once both spoken-to variables are true. With
            // only Bunk's set, the day is still 1.1 a second later, and setting the couple's as
            // well moves it to 1.2.
            DialogueLua.SetVariable("A1/D1/SpokenToBunk", true);
            Run("Day.A1D1.FinishConversation");
            Wait(1);
            Assert.Equal("1.1", DayManager.currentDay);
            DialogueLua.SetVariable("A1/D1/SpokenToCouple", true);
            Run("Day.A1D1.FinishConversation");
            EndsIn("1.2");
        }

        [Fact]
        public void Day12PlacesTheBeachThenBothConversationsEndIt()
        {
            // Day 1.2 starts with the player unfrozen at the spawn and Harold's head-look weight
            // at 0.45.
            DayA1D2 day = Begin<DayA1D2>("1.2");
            Assert.False(PlayerProxy.motor.freeze);
            AssertAt(day._playerSpawn, PlayerProxy.motor);
            AssertPlaced(day._harold, day._haroldSpawn, day._coupleConversation);
            AssertPlaced(day._betty, day._bettySpawn, day._coupleConversation);
            AssertPlaced(day._bunk, day._bunkSpawn, day._bunkConversation);
            Assert.Equal(0.45f, day._harold._headLook._headWeight);
            Assert.False(day._betty._headLook._canPlayerLook);
            Shown(true, day._washedUpObject, day._haroldRedBook, day._bunkClutter);

            // As on 1.1, FinishConversation needs both variables, this time set couple first and
            // Bunk second.
            DialogueLua.SetVariable("A1/D2/SpokenToCouple", true);
            Run("Day.A1D2.FinishConversation");
            Wait(1);
            Assert.Equal("1.2", DayManager.currentDay);
            DialogueLua.SetVariable("A1/D2/SpokenToBunk", true);
            Run("Day.A1D2.FinishConversation");
            EndsIn("2.1");
        }

        [Fact]
        public void Day21TentaclesMoveInsideThenTheElevatorLoopsUntilTheBoomers()
        {
            // Day 2.1 starts with the player's interaction switched off and Betty placed on the
            // beach.
            DayA2D1 day = Begin<DayA2D1>("2.1");
            Assert.False(PlayerProxy.motor.properties.interaction.enabled);
            AssertPlaced(day._betty, day._bettySpawn, day._coupleConversation);
            Shown(true, day._headBeach, day._tentacleTrigger, day._haroldRedBook);

            // The setpiece hides itself within eight seconds, and Betty cannot be interacted with
            // while it runs. Afterwards interaction is back, the player, Harold and Bunk are moved
            // inside, and the beach head gives way to the courts one.
            Run("Day.A2D1.TentacleSetpiece");
            Shown(true, day._tentacleSetpiece);
            Assert.False(day._bettyInteractive.interactive.enabled);
            WaitUntil(() => !day._tentacleSetpiece.gameObject.activeSelf, 8);
            Assert.True(PlayerProxy.motor.properties.interaction.enabled && day._bettyInteractive.interactive.enabled);
            AssertAt(day._playerRelocateInside, PlayerProxy.motor);
            AssertPlaced(day._harold, day._haroldRelocateInside, day._coupleConversationInside);
            AssertPlaced(day._bunk, day._bunkRelocateInside, day._bunkConversationInside);
            Assert.Equal(0.35f, day._betty._headLook._headWeight);
            Shown(true, day._partyPeople, day._headCourts);
            Shown(false, day._headBeach, day._haroldRedBook);

            // DoomReveal has no console command, so it is called directly and must start its
            // sting.
            day.DoomReveal();
            Assert.True(Playing("A2D1DoomReveal"));
            // Taking the elevator quest shows the setpiece button. Starting the elevator swaps
            // that button for the default one, arms the trap and boomer jumps, lights the elevator
            // and freezes the player while its sound plays, all for under five seconds.
            Run("Day.A2D1.GetElevatorQuest");
            Shown(true, day._setpieceElevatorButton);
            Run("Day.A2D1.StartElevator");
            Shown(false, day._setpieceElevatorButton, day._oldElevatorJump);
            Shown(true, day._defaultElevatorButton, day._elevatorLight, day._trapElevatorJump, day._boomerJump);
            Assert.True(PlayerProxy.motor.freeze && day._elevatorEmitter.IsPlaying());
            Wait(5);
            Assert.False(PlayerProxy.motor.freeze);
            // The loop restarts with the trap still set; only ending the trap swaps the jumps.
            WaitUntil(() => Playing("A2D1ElevatorResetShudder"), 20);
            // The reset puts the player back at the reset point, and the concierge trigger stays
            // hidden until EndElevatorTrap.
            AssertAt(day._elevatorResetPoint, PlayerProxy.motor);
            Shown(true, day._trapElevatorJump);
            Shown(false, day._oldElevatorJump, day._triggerConciergeJump);
            Run("Day.A2D1.EndElevatorTrap");
            Shown(false, day._trapElevatorJump);
            Shown(true, day._oldElevatorJump, day._triggerConciergeJump);

            // The boomers step moves Harold and Bunk into the elevator on one shared conversation.
            // That conversation must open without any interaction before EndDay moves the game to
            // 2.2.
            Run("Day.A2D1.ElevatorBoomers");
            AssertPlaced(day._harold, day._haroldRelocateElevator, day._elevatorConversation);
            AssertPlaced(day._bunk, day._bunkRelocateElevator, day._elevatorConversation);
            Talked(day._elevatorConversation);
            Run("Day.A2D1.EndDay");
            EndsIn("2.2");
        }

        [Fact]
        public void Day22ToolboxElevatorThenTheBackdoorAnimationEndsIt()
        {
            // Day 2.2 starts with the player free, Betty's head-look weight at 0.2 and the
            // toolbox, lobby jumps and party shown.
            DayA2D2 day = Begin<DayA2D2>("2.2");
            Assert.False(PlayerProxy.motor.freeze);
            AssertPlaced(day._harold, day._haroldSpawn, day._coupleConversation);
            AssertPlaced(day._bunk, day._bunkSpawn, day._bunkConversation);
            Assert.Equal(0.2f, day._betty._headLook._headWeight);
            Shown(true, day._toolBox, day._lobbyJumps, day._partyPeople, day._coupleSunlounger, day._haroldBlueBook);

            // Collecting the toolbox completes its quest and swaps the carpark doors and the
            // elevator for their setpiece versions.
            Assert.Equal("CollectToolbox", Run("Day.A2D2.CollectToolbox"));
            Assert.Equal(QuestState.Success, QuestLog.GetQuestState(day._toolBoxQuest));
            Shown(false, day._carparkDoors, day._elevator);
            Shown(true, day._carparkDoorsSetpiece, day._elevatorSetpiece);
            // CollectToolbox hid the elevator, so it is shown again here so that UseElevator
            // hiding it can be seen. Using it also fails the elevator quest.
            day._elevator.gameObject.SetActive(true);
            Run("Day.A2D2.UseElevator");
            Shown(false, day._elevator);
            Assert.Equal(QuestState.Failure, QuestLog.GetQuestState(day._elevatorVar));

            // The reader switched on starts its door's animation; the day ends when it has played.
            Run("Day.A2D2.UseBackdoor");
            // The call freezes the player and puts the camera at door group L's camera point. Half
            // a second later the day is still 2.2, and EndsIn then waits for the change.
            Assert.True(PlayerProxy.motor.freeze);
            Shown(true, day._readerLL1);
            Assert.Equal(day._doorGroupLCamera.position, PlayerProxy.camera.transform.position);
            Wait(0.5f);
            Assert.Equal("2.2", DayManager.currentDay);
            EndsIn("2.3");
        }

        [Fact]
        public void Day23FetchPestAndLightsThenThreeQuestsEndIt()
        {
            // Day 2.3 starts with all three guests on their own conversations, Harold not
            // lookable, the first liquor unusable and all three guests' lights on.
            DayA2D3 day = Begin<DayA2D3>("2.3");
            AssertPlaced(day._harold, day._haroldSpawn, day._haroldConversation);
            AssertPlaced(day._betty, day._bettySpawn, day._bettyConversation);
            AssertPlaced(day._bunk, day._bunkSpawn, day._bunkConversation);
            Assert.False(day._harold._headLook._canPlayerLook || day._interactiveLiquorA.enabled);
            Shown(true, day._liquorClutter, day._bunkWine, day._lightsHolder);
            Assert.True(Lit(day._bunkLight) && Lit(day._bettyLight) && Lit(day._haroldLight));

            // Priming the fetch makes both liquor interactives usable. Failing it fails the liquor
            // quest, disables the first one again and shows salt 1.
            Run("Day.A2D3.PrimeBettyFetch");
            Assert.True(day._interactiveLiquorA.enabled && day._interactiveLiquorB.enabled);
            Run("Day.A2D3.FailBettyFetch");
            Assert.Equal(QuestState.Failure, QuestLog.GetQuestState(day._liquorQuest));
            Assert.False(day._interactiveLiquorA.enabled);
            Shown(true, day._salt1);
            // The light steps have no console command and are called directly. Each turns off only
            // its own guest's light, so Betty's stays lit.
            day.BunkLightOff();
            day.HaroldLightsOff();
            Assert.False(Lit(day._bunkLight) || Lit(day._haroldLight));
            Assert.True(Lit(day._bettyLight));

            // Priming the pest scene shows its trigger and the elevator setpiece. BunkTalksAgain
            // then freezes the player, moves Bunk to the pest spot, hides his wine and the
            // trigger, and opens his conversation.
            Run("Day.A2D3.PrimeBunkPest");
            Shown(true, day._pestTrigger, day._elevatorSetpiece);
            Run("Day.A2D3.BunkTalksAgain");
            Assert.True(PlayerProxy.motor.freeze);
            AssertAt(day._pestRelocate, day._bunk);
            Shown(false, day._bunkWine, day._pestTrigger);
            Talked(day._bunkConversation);
            // BunkElevator fails the pest quest, moves Bunk to the elevator spot and opens his
            // conversation again.
            Run("Day.A2D3.BunkElevator");
            Assert.Equal(QuestState.Failure, QuestLog.GetQuestState(day._pestQuest));
            AssertAt(day._elevatorRelocate, day._bunk);
            Talked(day._bunkConversation);

            // The sting command returns its name and must start the A2D3Harold emitter.
            Assert.Equal("HaroldAudioSting", Run("Day.A2D3.HaroldAudioSting"));
            Assert.True(Playing("A2D3Harold"));
            // With Harold's quest only Active, EndBoomerDialogue leaves the day at 2.3 a second
            // later.
            QuestLog.SetQuestState(day._haroldQuest, QuestState.Active);
            Run("Day.A2D3.EndBoomerDialogue");
            Wait(1);
            Assert.Equal("2.3", DayManager.currentDay);
            // The failed fetch and pest scene are over, so Harold's success ends the day.
            QuestLog.SetQuestState(day._haroldQuest, QuestState.Success);
            Run("Day.A2D3.EndBoomerDialogue");
            EndsIn("2.4");
        }

        [Fact]
        public void Day24ConciergeLedgersRevolverAndCarparkToTheEnd()
        {
            // Day 2.4 starts with the handbag shown but unusable, Sylvia's first light off and the
            // player free. Spawning the salt tentacles and CanHandbag then make the handbag
            // usable.
            DayA2D4 day = Begin<DayA2D4>("2.4");
            Shown(true, day._handbag1, day._handbagTrigger, day._tentacleTrigger, day._salt1, day._lightsHolder);
            Assert.False(day._handbag1.enabled || Lit(day._sylviaLight1) || PlayerProxy.motor.freeze);
            Run("Day.A2D4.SpawnSaltTentacles");
            Run("Day.A2D4.CanHandbag");
            Assert.True(day._handbag1.enabled);

            // The handbag's shudder, then Sylvia's entrance with its cues, then her ledger.
            Run("Day.A2D4.FirstHandbagShudder");
            // Within two seconds the shudder hides the handbag, brings Harold to the concierge,
            // puts Sylvia at salt 1 with her light on, and switches the blackout effect on.
            WaitUntil(() => !day._handbag1.gameObject.activeSelf, 2);
            AssertPlaced(day._harold, day._haroldConciergeSpawn, day._haroldConversation);
            AssertAt(day._sylviaSalt1, day._sylvia);
            Assert.True(Lit(day._sylviaLight1) && PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled);
            // Sylvia's entrance is timed. 6.2 s later she is at salt 4 with its light on, and 2.2
            // s after that the salt and tentacles are gone, the body column, collision, her ledger
            // and her luggage are shown, and the player is moved for her conversation.
            Wait(6.2f);
            AssertAt(day._sylviaSalt4, day._sylvia);
            Shown(true, day._salt4);
            Assert.True(Lit(day._sylviaLight4));
            Wait(2.2f);
            Shown(false, day._salt4, day._saltTentacles);
            Shown(true, day._bodyColumn, day._conciergeCollision, day._sylviaLedger, day._sylviaLuggage1);
            Shown(false, day._haroldLedger);
            AssertAt(day._playerSylviaRelocate, PlayerProxy.motor);
            Talked(day._sylviaConversation);

            // SylviaElevatorEnter sends Sylvia back to salt 1, and her conversation opens again by
            // itself within ten seconds.
            Assert.Equal("SylviaElevatorEnter", Run("Day.A2D4.SylviaElevatorEnter"));
            AssertAt(day._sylviaSalt1, day._sylvia);
            WaitUntil(() => DialogueManager.isConversationActive, 10);
            Talked(day._sylviaConversation);

            // A guest's trigger: the shudder, then that guest's ledger and conversation.
            Run("Day.A2D4.HaroldTrigger");
            // The Harold trigger hides itself at once. Within two seconds his ledger replaces
            // Sylvia's, his first luggage appears and the player is moved for his conversation.
            Shown(false, day._haroldConciergeTrigger);
            WaitUntil(() => day._haroldLedger.gameObject.activeSelf, 2);
            Shown(false, day._sylviaLedger);
            Shown(true, day._haroldLuggage1);
            AssertAt(day._playerHaroldRelocate, PlayerProxy.motor);
            Talked(day._haroldConversation);
            // LedgerInteract switches Harold's ledger off within half a second.
            Assert.Equal("Ledger Interact", Run("Day.A2D4.LedgerInteract"));
            Wait(0.5f);
            Assert.False(day._haroldLedgerInteractive.enabled);
            Assert.Equal("BunkLuggage", Run("Day.A2D4.BunkLuggage"));
            Shown(true, day._bunkLuggage1);
            // SylviaLuggage is run twice. After the second call her fourth luggage is shown, and
            // Bunk and Sylvia stand at their argument spots.
            Run("Day.A2D4.SylviaLuggage");
            Run("Day.A2D4.SylviaLuggage");
            Shown(true, day._sylviaLuggage4);
            AssertAt(day._bunkArgumentRelocate, day._bunk);
            AssertAt(day._sylviaArgumentRelocate, day._sylvia);
            Assert.Equal("ConciergeArgument", Run("Day.A2D4.ConciergeArgument"));
            // After the argument and Bunk going idle, both guests' concierge triggers are shown
            // again.
            Run("Day.A2D4.BunkGoesIdle");
            Shown(true, day._haroldConciergeTrigger, day._sylviaConciergeTrigger);

            // Within two seconds, ending the sequence shows the revolver, removes Harold, Sylvia
            // and the concierge props, shows the second handbag and sets Global/Doors true.
            Run("Day.A2D4.ConciergeSequenceEnds");
            WaitUntil(() => day._revolver.gameObject.activeSelf, 2);
            Shown(false, day._harold, day._sylvia, day._haroldLedger, day._haroldConciergeTrigger, day._sylviaLuggage4, day._conciergeCollision);
            Shown(true, day._handbag2);
            Assert.True(DialogueLua.GetVariable("Global/Doors").asBool);
            // Picking up the revolver shows the keycard, and picking up the keycard places Sylvia
            // at the concierge with the revolver conversation.
            Run("Day.A2D4.PickupRevolver");
            Shown(false, day._revolver);
            Shown(true, day._keycard);
            Run("Day.A2D4.PickupKeycard");
            AssertPlaced(day._sylvia, day._sylviaConciergeSpawn, day._sylviaRevolverConversation);
            Talked(day._sylviaRevolverConversation);
            // Within two seconds, ending that conversation brings the carpark doors' setpiece in
            // place of the doors and places Harold and Sylvia for the aftermath.
            Run("Day.A2D4.EndSylviaConversation");
            WaitUntil(() => day._carparkDoorsSetpiece.gameObject.activeSelf, 2);
            AssertPlaced(day._harold, day._haroldAftermathSpawn, day._haroldAftermathConversation);
            AssertPlaced(day._sylvia, day._sylviaAftermathSpawn, day._sylviaAftermathConversation);
            Shown(false, day._carparkDoors);
            Shown(true, day._sylviaLuggageAftermath, day._sunlamp, day._haroldBlueBook);

            // The door push, the tentacles, the end.
            Run("Day.A2D4.OpenCarparkDoor");
            // The push hides the old trigger, Sylvia and the sunlamp, freezes the player with the
            // shudder lens distortion on, and starts "A2D4 Open" on the first door. Half a second
            // later both effects are off and the player is at the door's reposition point.
            Shown(false, day._oldTrigger, day._sylvia, day._sunlamp);
            Shown(true, day._trapTrigger);
            Assert.True(PlayerProxy.motor.freeze && PlayerProxy.cameraProxy._shudderLensDistortion.enabled);
            Assert.True(day._carparkDoorAnimator1.GetCurrentAnimatorStateInfo(0).IsName("A2D4 Open"));
            Wait(0.5f);
            Assert.False(PlayerProxy.motor.freeze || PlayerProxy.cameraProxy._shudderLensDistortion.enabled);
            AssertAt(day._carparkDoorReposition, PlayerProxy.motor);
            Shown(true, day._carparkTentacleTrigger);
            // The tentacle length is set before CarparkTentacles, which must teleport the player
            // to the left tentacle point and show the tentacle sequence within two seconds.
            day._tentacleLength = 60;
            Run("Day.A2D4.CarparkTentacles");
            AssertAt(day._tentacleTeleportL, PlayerProxy.motor);
            WaitUntil(() => day._tentacleSequence.gameObject.activeSelf, 2);
            // EndDay returns its name, and day 3.1 must follow.
            Assert.Equal("EndDay", Run("Day.A2D4.EndDay"));
            EndsIn("3.1");
        }
    }
}
