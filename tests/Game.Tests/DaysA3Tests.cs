/*
 * Drives story days 3.1 through 3.5 end to end. Each test starts a new game, finds the day
 * component and switches to that day through the console. It then runs the steps as console
 * commands, direct calls to public steps, or player input through InteractiveTests, asserting
 * positions, animations, quest states and Lua variables as it goes. Talked returns the
 * conversation that opened and closes it with the Return key, so each test compares the name
 * itself. Mix drives the bar's mixing station through the console's mouse and click commands. Each
 * test finishes by waiting for the next day with NextDay and asserting that the errors list from
 * GameTest is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AM.Audio;
using AM.DaySystem;
using AM.Interactives;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Story days 3.1 to 3.5 (jobs F42–F46): each day set from the console, its steps run from their
    /// console commands (or, where none exists, the public step its scene trigger or dialogue calls),
    /// through to the start of the next day.
    /// </summary>
    public class DaysA3Tests : GameTest
    {
        /// <summary>A new game set to the day from the console, past its title card.</summary>
        static T Begin<T>() where T : Day
        {
            // The day is found by type anywhere in the scene and switched to by its own dayID, so
            // the tests write no ids here. The six-second wait goes past the title card.
            NewGame();
            T day = UnityEngine.Object.FindObjectOfType<T>();
            Run("DayManager.SetDay " + day.dayID);
            Wait(6);
            return day;
        }

        static bool On(Component item)
        {
            return item.gameObject.activeSelf;
        }

        static bool Lua(string variable)
        {
            return DialogueLua.GetVariable(variable).asBool;
        }

        static QuestState Quest(string quest)
        {
            return QuestLog.GetQuestState(quest);
        }

        static void At(Transform spot, DayItemNPC npc, string animation, string conversation = null)
        {
            // The position is compared exactly, height included, unlike PlayerAt. The animation is
            // checked on layer 0 only, and both the animation and the conversation checks are
            // skipped when null.
            Assert.True(npc.gameObject.activeSelf, npc.name + " shown");
            Assert.Equal(spot.position, npc.transform.position);
            if (animation != null)
                Assert.True(npc._animator.GetCurrentAnimatorStateInfo(0).IsName(animation), npc.name + " plays " + animation);
            if (conversation != null)
                Assert.Equal(conversation, npc._dialogueTrigger.conversation);
        }

        static void PlayerAt(Transform spot)
        {
            // Only x and z are compared, each rounded to two decimals first, so 3.141 and 3.138
            // both become 3.14 and match. Height is ignored.
            Vector3 p = PlayerProxy.motor.transform.position;
            Assert.Equal(spot.position.x, p.x, 2);
            Assert.Equal(spot.position.z, p.z, 2);
        }

        /// <summary>Waits for a conversation to start, and ends it as the player does.</summary>
        static string Talked(float seconds = 10)
        {
            // Waits for any conversation, up to ten seconds by default, and records which one
            // started before the Return key ends it. The conversation must be over right after the
            // key.
            WaitUntil(() => DialogueManager.isConversationActive, seconds);
            string conversation = DialogueManager.lastConversationStarted;
            Run("key Return");
            Assert.False(DialogueManager.isConversationActive);
            return conversation;
        }

        static void NextDay(string id)
        {
            // Waits up to five seconds for the id, then one second more before the test's last
            // checks.
            WaitUntil(() => DayManager.currentDay == id, 5);
            Wait(1);
        }

        /// <summary>
        /// The player goes to the bar and turns to the mixing station (`look` as the README gives it), clicks it, mixes
        /// the glass, liquor and mixer first shown and collects the drink.
        /// </summary>
        static void Mix(int look)
        {
            // The look value goes to InteractiveTests.Go together with the bar. The click opens
            // the station's panel, and "Mix a drink" starts mixing.
            InteractiveTests.Go("Bar", look);
            Run("mouse 0");
            Wait(0.5f);
            Run("click Mix a drink");
            // Seven clicks one second apart step through the glass, liquor and mixer and collect
            // the drink, and a final second follows.
            for (int i = 0; i < 7; i++)
            {
                Wait(1);
                Run("mouse 0");
            }
            Wait(1);
        }

        [Fact]
        public void Day31KaraAppearsAndTheChaseEndsInTheVillas()
        {
            // Day 3.1 is a jump day. It starts with the hand, the second shut door, the Kara
            // trigger and the animated door shown, the old jumps and doors hidden, and the player
            // free at the spawn.
            DayA3D1 day = Begin<DayA3D1>();
            Assert.True(DayManager.jumpDay);
            Assert.True(On(day._hand) && On(day._shutDoor2) && On(day._primeKaraAppearanceTrigger) && On(day._animatedDoor));
            Assert.False(On(day._oldJumpTriggers) || On(day._oldDoor2) || On(day._oldDoor) || PlayerProxy.motor.freeze);
            PlayerAt(day._playerSpawn);

            // Priming swaps the prime trigger for the show trigger. Showing Kara places her with
            // her animation and conversation, opens her door and plays her sting.
            Run("Day.A3D1.PrimeKaraAppearance");
            Assert.False(On(day._primeKaraAppearanceTrigger));
            Assert.True(On(day._showKaraTrigger));
            Run("Day.A3D1.ShowKara");
            Run("");
            At(day._karaSpawn, day._kara, day._karaAnimation, day._karaConversation);
            Assert.True(On(day._karaConversationMSpaceTrigger) && On(day._karaConversationTrigger) && Playing(Sting.A3D1KaraAppears));
            Assert.True(day._karaDoor.GetCurrentAnimatorStateInfo(0).IsName("Open"));
            Run("Day.A3D1.StartConversation");
            Assert.Equal(day._karaConversation, Talked());

            // Each jump step moves Kara on. After KaraJump1 she is at position 2, still in her
            // first animation, and half a second later at 2a in the second; after KaraJump2 the
            // third trigger shows, and half a second on she is at 3a.
            Run("Day.A3D1.KaraGoesToUmbillical");
            At(day._kara1Position, day._kara, day._kara1Animation);
            Assert.True(On(day._jumpTriggers) && On(day._kara1Trigger));
            Run("Day.A3D1.KaraJump1");
            At(day._kara2Position, day._kara, day._kara1Animation);
            Wait(0.5f);
            At(day._kara2aPosition, day._kara, day._kara2Animation);
            Run("Day.A3D1.KaraJump2");
            Assert.True(On(day._kara3Trigger));
            Wait(0.5f);
            At(day._kara3aPosition, day._kara, day._kara3Animation);
            // The last jump puts Kara at position 4 with her villa conversation. A second later
            // the player is at the second villa jump with the shudder off.
            Run("Day.A3D1.KaraJump3");
            At(day._kara4Position, day._kara, day._kara4Animation, day._karaVillaConversation);
            Wait(1);
            PlayerAt(day._secondVillaJump);
            Assert.False(PlayerProxy.cameraProxy._shudderLensDistortion.enabled);

            Run("Day.A3D1.EndDay");
            NextDay("3.2");
            Assert.Empty(errors);
        }

        [Fact]
        public void Day32LobbyBooksCocktailRetryAndPoolFilter()
        {
            // Day 3.2 opens with Global/Doors true, Harold and Sylvia placed, nobody lookable and
            // the mixing station unusable. Kara's conversation opens by itself.
            DayA3D2 day = Begin<DayA3D2>();
            Assert.True(Lua("Global/Doors"));
            At(day._haroldSpawn, day._harold, day._haroldAnimation, day._haroldConversation);
            At(day._sylviaSpawn, day._sylvia, day._sylviaAnimation, day._sylviaConversation);
            Assert.False(day._harold._headLook._canPlayerLook || day._betty._headLook._canPlayerLook || day._mixingSetpieceInteractive.enabled);
            Assert.True(On(day._conciergeDeskShudders) && On(day._mspaceMotifTrigger) && On(day._mixingSetpeice));
            Assert.Equal(day._karaConversation, Talked());

            // Kara shudders out within 1.5 s and the player is free. PlayerToLobby then moves the
            // player to the concierge in 1.2 s, shows the ledger and restriction triggers, hides
            // the desk shudders and opens Harold's conversation.
            Run("Day.A3D2.KaraShudderOut");
            Wait(1.5f);
            Assert.False(On(day._kara) || PlayerProxy.motor.freeze);
            Run("Day.A3D2.PlayerToLobby");
            Wait(1.2f);
            PlayerAt(day._playerConciergeRelocate);
            Assert.True(On(day._ledger) && On(day._conciergeRestrictionTriggers) && !On(day._conciergeDeskShudders));
            Assert.Equal(day._haroldConversation, Talked());
            // HaroldToBetty removes the restriction triggers and moves Harold to the bar with his
            // bar conversation.
            Run("Day.A3D2.HaroldToBetty");
            Wait(1.2f);
            Assert.False(On(day._conciergeRestrictionTriggers));
            At(day._haroldBarRelocate, day._harold, day._haroldBarAnimation, day._haroldBarConversation);

            // Event logging is switched on so that the book quest step shows up in the log as the
            // event it calls.
            Run("Debug.ShowEvents true");
            Run("Day.A3D2.GetHaroldBookQuest");
            Assert.Contains("Calling: A3/D2/GetHaroldBookQuest", log);
            // Each book step shows its book and sets its variable.
            Run("Day.A3D2.CollectBookA");
            Run("Day.A3D2.CollectBookB");
            Assert.True(On(day._haroldBookA) && On(day._haroldBookB) && Lua(day._bookAVariable) && Lua(day._bookBVariable));

            // A wrong cocktail (no green mixer) uses the station up; the retry makes it usable again.
            Run("Day.A3D2.PrimeBettyCocktails");
            // Mixing at look 0 must set only the wrong-cocktail variable.
            Mix(0);
            Assert.True(Lua(day._hasWrongCocktailVar));
            Assert.False(Lua(day._hasRightCocktailVar) || day._mixingSetpieceInteractive.interactive.isActiveAndEnabled);
            Run("Day.A3D2.ResetBettyCocktails");
            Assert.True(day._mixingSetpieceInteractive.interactive.isActiveAndEnabled);

            // Priming the filter swaps the old filter for the pool one and lights the truss.
            // FixFilter then completes the pool quest, disables the filter and moves Kara to the
            // lobby with her final conversation.
            Run("Day.A3D2.PrimeFilter");
            Assert.True(!On(day._oldFilter) && On(day._poolFilter) && day._trussLight._lights[0].gameObject.activeSelf);
            Run("Day.A3D2.FixFilter");
            Assert.Equal(QuestState.Success, Quest(day._fixPoolQuest));
            Assert.False(day._poolFilterInteractive.enabled);
            At(day._karaLobbyRelocate, day._kara, day._karaLobbyAnimation, day._karaFinalConversation);

            // The truss light is checked after the day change, because ending 3.2 must turn it
            // off.
            Run("Day.A3D2.EndDay");
            NextDay("3.3");
            Assert.False(day._trussLight._lights[0].gameObject.activeSelf);
            Assert.Empty(errors);
        }

        [Fact]
        public void Day33PackagesLuggageBoilerAndCourtyard()
        {
            // Day 3.3 keeps Global/Doors, swaps the standard luggage dump for Bunk's, and shows
            // the head, the Kara trigger, the concierge jump and the ledger, with the boiler idle.
            DayA3D3 day = Begin<DayA3D3>();
            Assert.True(Lua("Global/Doors") && !On(day._standardLuggageDump) && On(day._bunkLuggageDump) && On(day._head));
            Assert.True(On(day._karaLobbyRelocateTrigger) && On(day._conciergeJump) && On(day._ledger));
            Assert.Equal(Interactive_BoilerPanel.BoilerStage.Idle, day._boilerInteractive.boilerStage);
            At(day._bunkSpawn, day._bunk, day._bunkAnimation, day._bunkConversation);
            Assert.Equal(day._karaConversation, Talked());

            Run("Day.A3D3.PostVillas");
            At(day._karaLobbyRelocate, day._kara, day._karaLobbyRelocateAnimation, day._karaLobbyConversation);

            // SylviaPackageInteract takes an integer index. With 0 it returns its name and
            // disables package 0, while "x" fails in the console; the check count of 1 shows that
            // the failed call did not count.
            Run("Day.A3D3.PrimeSylviaPackage");
            Assert.True(!On(day._oldPackages) && On(day._sylviaPackages));
            Assert.Equal("SylviaPackageInteract", Run("Day.A3D3.SylviaPackageInteract 0"));
            Assert.Equal("Failed: Please specify a valid integer", Run("Day.A3D3.SylviaPackageInteract x"));
            Assert.Equal(1, DialogueLua.GetVariable(day._luggageCheckCountVariable).asInt);
            Assert.False(day._sylviaIndividualPackages[0].enabled);

            // Wrong luggage sets the has-luggage variable and disables the first luggage.
            // Delivering it clears the variable, makes the luggage usable again and shows only the
            // first wrong prop. The right luggage then sets its variable, shows its prop and plays
            // the delivery sting.
            Run("Day.A3D3.PrimeLuggage");
            Assert.True(On(day._bunkLuggageHolder));
            Run("Day.A3D3.GetWrongLuggage");
            Assert.True(Lua(day._hasLuggageVariable) && !Lua(day._rightLugaggeVariable) && !day._luggageInteractives[0].enabled);
            Run("Day.A3D3.DeliverWrongLuggage");
            Assert.True(!Lua(day._hasLuggageVariable) && day._luggageInteractives[0].enabled && On(day._wrongLuggageProp1) && !On(day._wrongLuggageProp2));
            Run("Day.A3D3.GetRightLuggage");
            Run("Day.A3D3.CompleteBunkLuggage");
            Assert.True(Lua(day._rightLugaggeVariable) && On(day._rightLuggageProp) && Playing(Sting.A3D3DeliverLuggage));

            // The boiler goes from Idle to Pressure1 when primed, and to Heat1 once pressure is
            // done and heat primed. FixHeat completes both quests and moves Kara to her second
            // lobby spot.
            Run("Day.A3D3.PrimePressureQuest");
            Assert.Equal(Interactive_BoilerPanel.BoilerStage.Pressure1, day._boilerInteractive.boilerStage);
            Run("Day.A3D3.FixPressure");
            Run("Day.A3D3.PrimeHeat");
            Assert.Equal(Interactive_BoilerPanel.BoilerStage.Heat1, day._boilerInteractive.boilerStage);
            Run("Day.A3D3.FixHeat");
            Assert.Equal(QuestState.Success, Quest(day._fixPressureQuest));
            Assert.Equal(QuestState.Success, Quest(day._fixHeatQuest));
            At(day._karaLobbyRelocate2, day._kara, day._karaLobby2RelocateAnimation);

            // The courtyard set-up places Kara, Harold and Sylvia on Kara's courtyard
            // conversation, with Harold and Sylvia in "Idle A", and swaps the head for the arm.
            Run("Day.A3D3.InitializeCourtyardConversation");
            Run("");
            At(day._karaRelocateCourtyard, day._kara, day._karaCourtyardAnimation, day._karaConversationCourtyard);
            At(day._haroldRelocateCourtyard, day._harold, "Idle A", day._karaConversationCourtyard);
            At(day._sylviaRelocateCourtyard, day._sylvia, "Idle A", day._karaConversationCourtyard);
            Assert.True(On(day._courtyardConversationTrigger) && On(day._courtyardStingTrigger) && On(day._arm) && !On(day._head));
            // Starting the conversation activates the courtyard quest and hides its trigger. The
            // conversation opens within two seconds, the player ends up at the boomer jump target,
            // and Kara's focus is the boomer courtyard focus.
            Run("Day.A3D3.StartCourtyardConversation");
            Assert.Equal(QuestState.Active, Quest(day._courtyardQuest));
            Assert.False(On(day._courtyardConversationTrigger));
            Assert.Equal(day._karaConversationCourtyard, Talked(2));
            PlayerAt(day._boomerCourtyardJumpTarget);
            Assert.Same(day._boomerCourtyardFocus, day._kara.conversationFocus);
            Run("Day.A3D3.CourtyardSting");
            Assert.True(Playing(Sting.A3D3CourtyardMeanings));

            // EndDay stops the courtyard sting before the day changes.
            Run("Day.A3D3.EndDay");
            Assert.False(Playing(Sting.A3D3CourtyardMeanings));
            NextDay("3.4");
            Assert.Empty(errors);
        }

        [Fact]
        public void Day34TowelKeycardDrinksAndTheBullet()
        {
            // Day 3.4 starts with Bunk placed, the old liquor hidden and the bar trigger, Kara
            // trigger and ledger shown.
            DayA3D4 day = Begin<DayA3D4>();
            At(day._bunkSpawn, day._bunk, day._bunkAnimation, day._bunkConversation);
            Assert.True(!On(day._oldLiquor) && On(day._barAreaTrigger) && On(day._karaRelocateTrigger) && On(day._ledger));
            Assert.Equal(day._karaConversation, Talked());

            // Priming swaps the old towels for two towels, with the second one usable. Getting a
            // towel completes the quest and disables both.
            Run("Day.A3D4.PrimeTowel");
            Assert.True(!On(day._oldTowels) && On(day._towel1) && On(day._towel2) && day._towel2Interactive.interactive.enabled);
            Run("Day.A3D4.GetTowel");
            Assert.Equal(QuestState.Success, Quest(day._getTowelQuest));
            Assert.False(day._towel1Interactive.interactive.enabled || day._towel2Interactive.interactive.enabled);
            day.KaraRelocate(); // the relocate trigger's enter event
            Run("");
            At(day._karaCourtyardRelocate, day._kara, day._karaCourtyardAnimation, day._karaCourtyardConversation);
            // The keycard steps show Sylvia's keycard and complete its quest.
            Run("Day.A3D4.PrimeSylviaKeycard");
            Run("Day.A3D4.CollectSylviaKeycard");
            Assert.True(On(day._sylviaKeycard));
            Assert.Equal(QuestState.Success, Quest(day._keycardQuest));

            // GetDrinks shows the liquor box and completes the quest named here, and EnterBar sets
            // A3/D4/BehindBar.
            Run("Day.A3D4.GetDrinks");
            Assert.True(On(day._liquorBox));
            Assert.Equal(QuestState.Success, Quest("A3/D4/BunkLiquor"));
            Run("Day.A3D4.EnterBar");
            Assert.True(Lua("A3/D4/BehindBar"));
            // PrimeBottle shows Bunk's drink and slides the bottle. 1.2 s later the bottle must be
            // at its end point with the slide sound still playing.
            Run("Day.A3D4.PrimeBottle");
            Assert.True(On(day._bunkDrink));
            Wait(1.2f);
            Assert.True(day._bottleInteractive.gameObject.activeSelf && day._bottleSlideEmitter.IsPlaying());
            Assert.Equal(day._bottleEnd.position, day._bottleInteractive.position);
            // Using the bottle hides it, counts one drink, sets the on-drink variable and opens
            // Bunk's conversation within a second.
            Run("Day.A3D4.UseBottle");
            Assert.False(day._bottleInteractive.gameObject.activeSelf);
            Assert.True(DialogueLua.GetVariable(day._bunkDrinkCountVar).asInt == 1 && Lua(day._onDrinkVar));
            Assert.Equal(day._bunkConversation, Talked(1));
            // Leaving the bar and ending the drinks clear BehindBar and hide the bar trigger and
            // Bunk's drink. The chamber click plays its sting.
            Run("Day.A3D4.ExitBar");
            Run("Day.A3D4.EndDrinks");
            Run("Day.A3D4.ChamberClick");
            Assert.False(Lua("A3/D4/BehindBar") || On(day._barAreaTrigger) || On(day._bunkDrink));
            Assert.True(Playing(Sting.A3D4BunkChamberClick));

            // The bullet slides over, is picked up, and Collect shows the sulfur.
            Run("Day.A3D4.GiveBullet");
            Assert.True(day._bullet.gameObject.activeSelf && Playing(Sting.A3D4BulletSlide));
            // Two seconds after the slide, the panel lists Collect as option 2. After collecting,
            // one more click hides the bullet and frees the player.
            Wait(2);
            Assert.Contains("Option 2 Text: Collect", Run("screen"));
            Run("click Collect");
            Wait(0.5f);
            Assert.True(On(day._bullet._sulfur));
            Run("mouse 0");
            Wait(0.5f);
            Assert.False(day._bullet.gameObject.activeSelf || PlayerProxy.motor.freeze);

            Run("Day.A3D4.EndDay");
            NextDay("3.5");
            Assert.Empty(errors);
        }

        [Fact]
        public void Day35PoisonSixFetchesAndTheFinale()
        {
            // Day 3.5 starts with the door variable set, the mixing station shown but unusable,
            // Bunk's bottle and manuscript out, and Sylvia placed.
            DayA3D5 day = Begin<DayA3D5>();
            Assert.True(Lua(day._doorVar) && On(day._drinkMixing) && On(day._bunkBottle) && On(day._bunkManuscript) && On(day._karaRelocateTrigger));
            Assert.False(day._drinkMixingInteractive.interactive.enabled);
            At(day._sylviaSpawn, day._sylvia, day._sylviaAnimation, day._sylviaConversation);
            Assert.Equal(day._karaConversation, Talked());

            // Dialogue steps: Bunk's drink mixed (wrong: no whiskey), Kara hands it over, the poison left.
            day.PrimeBunkMixing();
            // Mixing at look 45 makes the mix-results quest active, and Kara's conversation
            // follows within a second.
            Mix(45);
            Assert.Equal(QuestState.Active, Quest("A3/D5/BunkMixResults"));
            Assert.Equal(day._karaConversation, Talked(1));
            // These steps are called directly. Leaving the drink shows it with the poison, plays
            // its sting and keeps the station unusable.
            day.EndDrinkMixing();
            day.KaraGivesBunkDrink();
            day.LeaveBunkDrink();
            Run("");
            Assert.True(On(day._bunkDrink) && On(day._bunkPoison) && Playing(Sting.A3D5LeaveBunkDrink));
            Assert.False(day._drinkMixingInteractive.interactive.enabled);
            Run("Day.A3D5.RelocateKara");
            At(day._karaRelocateBar, day._kara, day._karaAnimationBar, day._karaConversationBar);

            // Scene delays that differ, so each wait shows which one it reads.
            day._fetch4BeginDelay = 20;
            day._fetch5BeginDelay = 1;
            day._fetch6BeginDelay = 3;
            // Within 1.2 s, PostPoison clears Kara, Bunk, Betty and the manuscript and moves the
            // player to the first fetch at the bar. Sylvia's first fetch conversation then opens
            // with the poison sting.
            Run("Day.A3D5.PostPoison");
            Wait(1.2f);
            Assert.False(On(day._kara) || On(day._bunk) || On(day._betty) || On(day._bunkManuscript));
            PlayerAt(day._fetch1BarRelocate);
            Assert.True(On(day._sylvia) && Playing(Sting.A3D5PoisonSylvia));
            Assert.Equal(day._fetch1SylviaConversation, Talked());
            // Each fetch is answered with Accept or Reject, and Goto then moves the player within
            // 1.2 s to that answer's spot. Accepting Fetch 1 shows the whiskey and its triggers,
            // hides Sylvia and leaves the player free.
            Run("Day.A3D5.Fetch1Accept");
            Run("Day.A3D5.Fetch1Goto");
            Wait(1.2f);
            PlayerAt(day._fetch1AcceptRelocateBar);
            Assert.True(On(day._fetch1Whiskey) && On(day._fetch1Triggers) && !On(day._sylvia) && !PlayerProxy.motor.freeze);
            // Fetch1End hides its triggers and opens Bunk's Fetch 2 conversation, with him at the
            // bar.
            Run("Day.A3D5.Fetch1End");
            Assert.Equal(day._fetch2BunkConversation, Talked());
            At(day._fetch2BunkBarLocation, day._bunk, day._fetchBunkBarAnimation);
            Assert.False(On(day._fetch1Triggers));

            // Rejecting Fetch 2 sends the player, frozen, to the lobby with the keycard shown.
            // After 1.2 s the panel choice ends the fetch and Sylvia's Fetch 3 conversation opens.
            Run("Day.A3D5.Fetch2Reject");
            Run("Day.A3D5.Fetch2Goto");
            Wait(1.2f);
            PlayerAt(day._fetch2RejectRelocateLobby);
            Assert.True(On(day._fetch2Keycard) && PlayerProxy.motor.freeze);
            Wait(1.2f);
            InteractiveTests.Choose(1); // the keycard, handed over on its panel, is collected: its event ends the fetch
            Assert.Equal(day._fetch3SylviaConversation, Talked());
            At(day._fetch3SylviaLocationLobby, day._sylvia, day._fetch3SylviaAnimation);
            Run("Day.A3D5.Fetch3Accept");
            Run("Day.A3D5.Fetch3Goto");
            Wait(1.2f);
            PlayerAt(day._fetch3AcceptRelocatePool);
            // Within 2.2 s, Fetch3End brings up the charred manuscript under the manuscript camera
            // with its burning sting. Bunk's Fetch 4 conversation follows within five seconds
            // more.
            Run("Day.A3D5.Fetch3End");
            Wait(2.2f);
            Assert.True(On(day._fetch5ManuscriptCharred) && Playing(Sting.A3D5BurningManuscript));
            Assert.Equal(day._manuscriptCamera.position, PlayerProxy.camera.transform.position);
            Assert.Equal(day._fetch4BunkConversation, Talked(5));

            // Fetch 4 turned down: after its end delay, Fetch 5 begins and Bunk talks after the Fetch 5 delay.
            Run("Day.A3D5.Fetch4Reject");
            // Waits Fetch 4's own end delay plus 2.2 s. Bunk is then at his Fetch 5 spot and, with
            // the 1 s Fetch 5 delay, talks within 1.5 s while the manuscript is still charred.
            Wait(day._fetch4RejectEndDelay + 2.2f);
            At(day._fetch5BunkLocation, day._bunk, day._fetchBunkBarAnimation, day._fetch5BunkConversation);
            Assert.Equal(day._fetch5BunkConversation, Talked(1.5f));
            Assert.True(On(day._fetch5ManuscriptCharred) && !On(day._fetch5ManuscriptExtinguished));
            // Rejecting Fetch 5 sends the player, frozen, to the lobby with the package shown.
            // After 1.2 s the panel choice ends that fetch.
            Run("Day.A3D5.Fetch5Reject");
            Run("Day.A3D5.Fetch5Goto");
            Wait(1.2f);
            PlayerAt(day._fetch5RejectRelocateLobby);
            Assert.True(On(day._fetch5Package) && PlayerProxy.motor.freeze);
            Wait(1.2f);
            InteractiveTests.Choose(1);

            // Fetch 6: the package shot is held for the Fetch 6 delay, then Bunk talks.
            Wait(3);
            // The three-second wait matches the Fetch 6 delay: the package camera holds and the
            // burning sting has stopped. Bunk's Fetch 6 conversation then opens within two
            // seconds.
            Assert.True(On(day._packageProp) && On(day._fetch6Keys) && !Playing(Sting.A3D5BurningManuscript));
            Assert.Equal(day._packageCamera.position, PlayerProxy.camera.transform.position);
            Assert.Equal(day._fetch6BunkConversation, Talked(2));
            // Getting the keys is called directly. Fetch6Goto then moves the player to the
            // boardwalk, where Kara is placed for the finale with her animation left unchecked.
            day.Fetch6GetKeys();
            Run("Day.A3D5.Fetch6Goto");
            Wait(1.2f);
            PlayerAt(day._finaleRelocationBoardwalk);
            At(day._karaFinaleBoardwalk, day._kara, null, day._karaFinaleConversation);
            Assert.Equal(day._karaFinaleConversation, Talked(3));

            // Throwing the keys swaps the poison sting for the leave-drink sting and leads to day
            // 4.1.
            Run("Day.A3D5.FinaleThrowKeys");
            Assert.False(Playing(Sting.A3D5PoisonSylvia));
            Assert.True(Playing(Sting.A3D5LeaveSylviaDrink));
            NextDay("4.1");
            Assert.Empty(errors);
        }
    }
}
