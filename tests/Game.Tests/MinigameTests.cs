/*
 * Plays the minigames, the ledger, the wall map and the set pieces of several days through input
 * commands. After each step it checks the interaction text, arrow hints, animator states, dialogue
 * variables, quest states and the player's freeze flag. Each test starts a day, gets past its
 * opening conversation, primes the day's state with a debug command or a direct call, and walks
 * the player to the object with InteractiveTests.Go. Pick and Arrows turn row navigation and arrow
 * visibility into values that can be compared. Every test ends by asserting that no errors were
 * logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AM.DaySystem;
using AM.Interactives;
using AM.UI;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs C26–C30: the minigames, the ledger, the wall map and the set pieces.</summary>
    public class MinigameTests : GameTest
    {
        static string Shown()
        {
            // Delegates to InteractiveTests so that both test classes read the on-screen
            // interaction text the same way.
            return InteractiveTests.Shown();
        }

        /// <summary>The opening conversation of the day, continued past as the player does.</summary>
        static void PastOpeningConversation()
        {
            WaitUntil(() => DialogueManager.isConversationActive);
            // Space moves the conversation on, and the wait lets the next screen settle.
            Run("key Space");
            Wait(0.5f);
        }

        /// <summary>Past the day's opening, any conversation continued, until the player walks free.</summary>
        internal static void Free()
        {
            // Each poll presses Space while a conversation is open, so chained conversations are
            // advanced too. The wait ends only when no conversation runs and the motor is
            // unfrozen, within the limit of 15 passed to WaitUntil.
            WaitUntil(() =>
            {
                if (DialogueManager.isConversationActive)
                    Run("key Space");
                return !PlayerProxy.motor.freeze && !DialogueManager.isConversationActive;
            }, 15);
        }

        static bool[] Arrows()
        {
            MixingArrows arrows = UnityEngine.Object.FindObjectOfType<MixingArrows>();
            // The order is up, down, left, right, matching the arrays the tests compare; for
            // example {false,false,false,true} means only the right arrow is offered.
            // activeInHierarchy counts an arrow hidden by a parent as not shown.
            return new[] { arrows._up, arrows._down, arrows._left, arrows._right }.Select(a => a.activeInHierarchy).ToArray();
        }

        /// <summary>Steps right along the stage's row, picks, and reads the message the pick brings.</summary>
        static string Pick(int right)
        {
            // Each D press moves one step right along the row, with a wait so the move lands
            // before the next one.
            for (int i = 0; i < right; i++)
            {
                Run("key D");
                Wait(0.4f);
            }
            // The first click picks the item and brings up its message, which is read before the
            // second click dismisses it.
            Run("mouse 0");
            Wait(0.8f);
            string message = Shown();
            Run("mouse 0");
            Wait(0.5f);
            return message;
        }

        [Theory]
        [InlineData("3.2")]
        [InlineData("3.5")]
        public void DrinkMixingJudgesTheDrinkForTheDayAndCanBeRetried(string day)
        {
            StartDay(day);
            PastOpeningConversation();
            DayA3D2 a3d2 = UnityEngine.Object.FindObjectOfType<DayA3D2>();
            DayA3D5 a3d5 = UnityEngine.Object.FindObjectOfType<DayA3D5>();
            // On 3.2 the cocktail is primed through debug commands once a character has left. On
            // 3.5 the day's own method primes the mixing.
            if (day == "3.2")
            {
                Run("Day.A3D2.KaraShudderOut");
                Wait(2);
                Run("Day.A3D2.PrimeBettyCocktails");
            }
            else
                a3d5.PrimeBunkMixing();
            Interactive_Drinkmixing station = day == "3.2" ? a3d2._mixingSetpieceInteractive : a3d5._drinkMixingInteractive;
            InteractiveTests.Go("Bar", day == "3.2" ? 0 : 45);
            Vector3 drinkAt = station._activeItem.position;

            // A click followed by a right click backs out before anything is chosen, so the drink
            // stays in place and the player is free again.
            Run("mouse 0");
            Wait(0.5f);
            Run("mouse 1");
            Wait(1.5f);
            Assert.Equal(drinkAt, station._activeItem.position);
            Assert.False(PlayerProxy.motor.freeze);
            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal("DrinkMixing\nExamine\nMix a drink", Shown());
            InteractiveTests.Choose(1);
            Wait(0.5f);
            // At the first item only the right arrow shows. One step right also brings up the left
            // arrow.
            Assert.Equal(new[] { false, false, false, true }, Arrows());
            Run("key D");
            Wait(0.4f);
            Assert.Equal(new[] { false, false, true, true }, Arrows());
            // Day 3.2 takes three picks: glass, liquor and mixer. Day 3.5 takes two, the second
            // being whiskey three steps to the right.
            if (day == "3.2")
            {
                Assert.Equal("Selected a glass...", Pick(0));
                Assert.Equal("Selected a liquor...", Pick(0));
                Assert.Equal("Selected a mixer...", Pick(2)); // Green
            }
            else
            {
                Assert.Equal("Selected a glass...", Pick(0));
                Assert.Equal("Whiskey", Pick(3));
            }
            // After the last pick the drink is collected, and one more click clears the text.
            Assert.Equal("Collected Item", Shown());
            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal(string.Empty, Shown());
            if (day == "3.2")
            {
                // On 3.2 the first mix is the right cocktail, so only the right flag is set. The
                // reset command then clears the result for a second try.
                Assert.True(DialogueLua.GetVariable(a3d2._hasRightCocktailVar).asBool);
                Assert.False(DialogueLua.GetVariable(a3d2._hasWrongCocktailVar).asBool);
                Run("Day.A3D2.ResetBettyCocktails");
            }
            else
            {
                // On 3.5 the first mix sets the results quest active and starts a conversation.
                // Space moves past that conversation before the mixing is primed again.
                Assert.Equal(QuestState.Active, QuestLog.GetQuestState("A3/D5/BunkMixResults"));
                Assert.True(DialogueManager.isConversationActive);
                Run("key Space");
                Wait(0.5f);
                a3d5.PrimeBunkMixing();
            }
            Assert.False(PlayerProxy.motor.freeze);
            InteractiveTests.Go("Bar", day == "3.2" ? 0 : 45); // back at the station after Kara's word

            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal("DrinkMixing\nExamine\nMix a drink", Shown());
            InteractiveTests.Choose(1);
            Wait(0.5f);
            // The retry mixes a different drink. On 3.2 it sets the wrong-cocktail flag, and on
            // 3.5 it completes the results quest.
            Assert.Equal("Selected a glass...", Pick(day == "3.2" ? 0 : 3));
            Assert.Equal("Whiskey", Pick(3));
            Run("mouse 0");
            Wait(0.5f);
            if (day == "3.2")
                Assert.True(DialogueLua.GetVariable(a3d2._hasWrongCocktailVar).asBool);
            else
                Assert.Equal(QuestState.Success, QuestLog.GetQuestState("A3/D5/BunkMixResults"));
            Assert.Empty(errors);
        }

        [Fact]
        public void BoilerDialsTurnThroughTheStagesAndGiveTheMercuryOnce()
        {
            StartDay("3.3");
            PastOpeningConversation();
            Run("Day.A3D3.PrimePressureQuest");
            DayA3D3 a3d3 = UnityEngine.Object.FindObjectOfType<DayA3D3>();
            Interactive_BoilerPanel boiler = a3d3._boilerInteractive;
            InteractiveTests.Go("Villas");
            int pressure = 0, mercury = 0;
            // Counters on the two complete events prove that each fires exactly once, even when
            // the finished panel is used again.
            boiler._pressureCompleteEvent.AddListener(() => pressure++);
            boiler._completeEvent.AddListener(() => mercury++);
            Animator dials = boiler._animator;

            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal("BoilerPanel\nExamine\nAdjust Controls", Shown());
            InteractiveTests.Choose(1);
            Wait(0.2f);
            // At the pressure stage only the left and right arrows are offered.
            Assert.Equal(new[] { false, false, true, true }, Arrows());
            // A click starts a dial turn. The arrows hide while the animation runs, and the wait
            // lets it finish before the next click.
            Run("mouse 0");
            Wait(0.2f);
            Assert.True(dials.GetCurrentAnimatorStateInfo(0).IsName("Pressure1"));
            Assert.Equal(new[] { false, false, false, false }, Arrows());
            Wait(1);
            Run("mouse 0");
            Wait(1.2f);
            Assert.True(dials.GetCurrentAnimatorStateInfo(0).IsName("Pressure2"));
            // Two turns complete the pressure stage: the event fires once and the pressure quest
            // succeeds.
            Assert.Equal(1, pressure);
            Assert.Equal(QuestState.Success, QuestLog.GetQuestState(a3d3._fixPressureQuest));
            // The first right click returns to the panel's options. The second leaves the panel
            // and unfreezes the player.
            Run("mouse 1");
            Wait(0.2f);
            Assert.Equal("BoilerPanel\nExamine\nAdjust Controls", Shown());
            Run("mouse 1");
            Wait(1.5f);
            Assert.False(PlayerProxy.motor.freeze);

            // Priming the heat stage and pressing A moves to the heat dials. Their three turns,
            // Heat1 to Heat3, reveal the mercury.
            Run("Day.A3D3.PrimeHeat");
            Run("mouse 0");
            Wait(0.5f);
            InteractiveTests.Choose(1);
            Wait(0.2f);
            Run("key A");
            Wait(0.5f);
            Assert.Equal(new[] { false, false, true, true }, Arrows());
            foreach (string turn in new[] { "Heat1", "Heat2", "Heat3" })
            {
                Run("mouse 0");
                Wait(0.2f);
                Assert.True(dials.GetCurrentAnimatorStateInfo(0).IsName(turn));
                Wait(1);
            }
            Assert.True(boiler._item.gameObject.activeSelf);
            Assert.Equal("Collect Mercury", Shown());
            // Collecting the mercury fires the complete event once, completes the heat quest,
            // hides the item and frees the player.
            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal(1, mercury);
            Assert.Equal(QuestState.Success, QuestLog.GetQuestState(a3d3._fixHeatQuest));
            Assert.False(boiler._item.gameObject.activeSelf);
            Assert.False(PlayerProxy.motor.freeze);
            Assert.Equal(new[] { false, false, false, false }, Arrows());

            // Using the panel again only shows a closing remark. The mercury count stays at 1 and
            // the player stays free.
            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal("Best to not touch this any more.", Shown());
            Run("mouse 0");
            Wait(0.2f);
            Assert.Equal(string.Empty, Shown());
            Assert.Equal(1, mercury);
            Assert.False(PlayerProxy.motor.freeze);
            Assert.Empty(errors);
        }

        /// <summary>
        /// Each row gives a day, the quest the option completes (null when none is primed), the
        /// option label and the page text. On 2.4 the page is unused because that day's path ends
        /// early.
        /// </summary>
        [Theory]
        [InlineData("3.2", "A3/D2/BunkParty1", "Party Guest List.", "Bunk's name is conspicuously absent.")]
        [InlineData("3.3", "A3/D3/HaroldSauna", "Book a sauna appointment for Betty.", "Appointment booked. With a male masseur.")]
        [InlineData("3.4", "A3/D4/BunkLiquor", "Order a liquor restock for the bar.", "A liquor delivery has been arranged.")]
        [InlineData("4.3", null, "Guest Activity", "_A4D3Daily")]
        [InlineData("2.4", "A2/D4/OnSylvia", "Write: Checking in - Again.", null)]
        public void LedgerOffersTheDaysPagesAndEachOptionStartsItsPart(string day, string state, string option, string page)
        {
            StartDay(day);
            // On 3.2 the day's opening scenes and the move to the lobby must be played through
            // before the ledger can be reached. The move starts a conversation, which Free then
            // advances.
            if (day == "3.2")
            {
                PastOpeningConversation();
                Run("Day.A3D2.KaraShudderOut");
                Free();
                Run("Day.A3D2.PlayerToLobby"); // the day takes the player to the concierge and shows its ledger; Harold talks
                WaitUntil(() => DialogueManager.isConversationActive);
            }
            Free();
            // The current day is found by its id. On 2.4 the ledger comes from a dedicated field;
            // on other days it comes from a public _ledger field read by reflection on the day's
            // concrete type.
            Day current = UnityEngine.Object.FindObjectsOfType<Day>().Single(d => d.dayID == day);
            LedgerInteractive ledger = day == "2.4" ? ((DayA2D4)current)._sylviaLedgerInteractive
                : ((DayItem)current.GetType().GetField("_ledger").GetValue(current)).GetComponent<LedgerInteractive>();
            if (day == "2.4")
            {
                // On 2.4 a relocation starts the day's conversation, with a limit of 60 given to
                // WaitUntil. Two dialogue variables are then set so that the ledger offers the
                // extra writing options.
                Run("Day.A2D4.FirstHandbagShudderRelocate");
                WaitUntil(() => DialogueManager.isConversationActive, 60);
                Assert.Equal("_sylviaConversation", DialogueManager.lastConversationStarted);
                Run("key Space");
                Run("Dialogue.SetVariable A2/D4/OnSylvia true");
                Run("Dialogue.SetVariable A2/D4/SylviaCount 2");
                Run("Day.A2D4.LedgerInteract");
                Wait(2);
                Assert.Equal("Ledger\nExamine\nWrite: Checking in - Sylvia.\n" + option + "\nWrite nothing.", Shown());
                // On this day a right click leaves the ledger options open: the menu shows the
                // same text before and after.
                Run("mouse 1");
                Wait(1.5f);
                Assert.Equal("Ledger\nExamine\nWrite: Checking in - Sylvia.\n" + option + "\nWrite nothing.", Shown());
                // Choosing the second option starts a conversation and plays the ledger's Close
                // animation.
                InteractiveTests.Choose(2);
                Wait(0.2f);
                Assert.True(DialogueManager.isConversationActive);
                Assert.True(ledger._animator.GetCurrentAnimatorStateInfo(0).IsName("Close"));
                Assert.Empty(errors);
                return;
            }
            if (state != null)
                Run("Dialogue.SetQuest " + state + " active");
            InteractiveTests.Go("Concierge");

            Run("mouse 0");
            Wait(1.5f);
            Assert.True(PlayerProxy.motor.freeze);
            Assert.Equal("Ledger\nExamine\n" + option + (state != null ? "\nGuest Activity" : ""), Shown());
            InteractiveTests.Choose(1);
            Wait(0.2f);
            // Choosing the option shows its page and completes the quest. A click then returns to
            // a menu that lists only Guest Activity.
            Assert.Equal(page, Shown());
            if (state != null)
                Assert.Equal(QuestState.Success, QuestLog.GetQuestState(state));
            Run("mouse 0");
            Wait(0.2f);
            Assert.Equal("Ledger\nExamine\nGuest Activity", Shown());
            // The right click closes the ledger with its Close animation and frees the player.
            Run("mouse 1");
            Wait(1.5f);
            Assert.Equal(string.Empty, Shown());
            Assert.True(ledger._animator.GetCurrentAnimatorStateInfo(0).IsName("Close"));
            Assert.False(PlayerProxy.motor.freeze);
            Assert.Empty(errors);
        }

        [Fact]
        public void WallMapMovesBetweenPlacesWithTheArrows()
        {
            StartDay("1.2");
            // The map is taken from the DayA2D2 object while day 1.2 runs. Its places are indexed
            // by name, and ToDictionary throws if two places share a name.
            InteractiveMap map = UnityEngine.Object.FindObjectOfType<DayA2D2>()._map;
            Dictionary<string, MapItem> places = map.GetComponentsInChildren<MapItem>().ToDictionary(i => i._name);
            InteractiveTests.Go("Lobby");
            // The camera's starting position is kept so the test can check that leaving the map
            // puts it back exactly.
            Vector3 eye = PlayerProxy.camera.transform.position;

            Run("mouse 0");
            Wait(0.5f);
            // Examining puts the camera at the map's reverse target. Just after View Map it is
            // still within 0.2 of that point, and it reaches the Lobby target within 0.3 seconds.
            Assert.Equal(map._cameraTargetReverse.position, PlayerProxy.camera.transform.position);
            Assert.Equal("Map\nExamine\nView Map", Shown());
            InteractiveTests.Choose(1);
            Assert.Equal("Lobby", Shown());
            Assert.True(Vector3.Distance(map._cameraTargetReverse.position, PlayerProxy.camera.transform.position) < 0.2f);
            Wait(0.3f);
            Assert.Equal(places["Lobby"]._cameraTarget.position, PlayerProxy.camera.transform.position);
            // From Lobby only right is offered, Pool offers up and left, and Bar offers only down.
            Assert.Equal(new[] { false, false, false, true }, Arrows());
            Run("key D");
            Wait(0.3f);
            Assert.Equal("Pool", Shown());
            Assert.Equal(new[] { true, false, true, false }, Arrows());
            Run("key S"); // the pool leads nowhere down
            // S is pressed first to show that a direction with no place is ignored: W still leads
            // to Bar.
            Run("key W");
            Wait(0.3f);
            Assert.Equal("Bar", Shown());
            Assert.Equal(places["Bar"]._cameraTarget.position, PlayerProxy.camera.transform.position);
            Assert.Equal(new[] { false, true, false, false }, Arrows());
            // The first right click returns to the map's options with all arrows hidden. The
            // second leaves the map.
            Run("mouse 1");
            Wait(0.2f);
            Assert.Equal("Map\nExamine\nView Map", Shown());
            Assert.Equal(new[] { false, false, false, false }, Arrows());
            Run("mouse 1");
            Wait(1.5f);
            Assert.Equal(string.Empty, Shown());
            Assert.False(PlayerProxy.motor.freeze);
            Assert.Equal(eye, PlayerProxy.camera.transform.position);
            Assert.Empty(errors);
        }

        [Theory]
        [InlineData("Bullet")]
        [InlineData("DoorA2D2")]
        [InlineData("PoolFilter")]
        [InlineData("Tentacles")]
        public void SetPiecesPlayToTheirEnd(string piece)
        {
            // Each piece runs on its own day: Bullet on 3.4, Tentacles on 2.1, DoorA2D2 on 2.2 and
            // PoolFilter on 3.2.
            StartDay(piece == "Bullet" ? "3.4" : piece == "Tentacles" ? "2.1" : piece == "DoorA2D2" ? "2.2" : "3.2");
            Free();
            // done counts completion events, and the final assert needs exactly 1. The Tentacles
            // case sets it directly because no event is hooked there.
            int done = 0;
            switch (piece)
            {
                case "Bullet":
                    Interactive_SetpieceBullet bullet = UnityEngine.Object.FindObjectOfType<DayA3D4>()._bullet;
                    bullet._completeEvent.AddListener(() => done++);
                    // A right click does not dismiss the bullet's options, so Collect can still be
                    // chosen afterwards. That choice shows the sulfur at its camera target, and a
                    // click then hides the bullet.
                    Run("Day.A3D4.GiveBullet");
                    Wait(0.5f);
                    Assert.Equal("Bullet\nExamine\nCollect", Shown());
                    Run("mouse 1");
                    Wait(1.5f);
                    InteractiveTests.Choose(1);
                    Wait(0.2f);
                    Assert.True(bullet._sulfur.gameObject.activeSelf);
                    Assert.Equal(bullet._sulfurCameraTarget.position, PlayerProxy.camera.transform.position);
                    Assert.Equal("Collect ...sulfur?", Shown());
                    Run("mouse 0");
                    Wait(0.2f);
                    Assert.False(bullet.gameObject.activeSelf);
                    break;
                case "DoorA2D2":
                    // The set piece shows once the toolbox is collected.
                    DayA2D2 a2d2 = UnityEngine.Object.FindObjectOfType<DayA2D2>();
                    Run("Day.A2D2.CollectToolbox");
                    Interactive_SetpieceDoorA2D2 door = a2d2._carparkDoorsSetpiece.GetComponent<Interactive_SetpieceDoorA2D2>();
                    // The use event counts the single use of the door.
                    door._useEvent.AddListener(() => done++);
                    InteractiveTests.Go("Boardwalk", 45);
                    Run("mouse 0");
                    Wait(0.5f);
                    Assert.True(door._item.gameObject.activeSelf);
                    // The first click shows the use message and the second uses the door. The item
                    // hides, the deactivate component turns off, the activate object turns on, and
                    // the expired message stays up.
                    Assert.Equal(door._useMessage, Shown());
                    Run("mouse 0");
                    Wait(0.2f);
                    Assert.Equal(1, done);
                    Assert.False(door._item.gameObject.activeSelf || door._useDeactivate.enabled);
                    Assert.True(door._useActivate.activeSelf);
                    Assert.Equal(door._expiredMessage, Shown());
                    Wait(1.2f);
                    Assert.Equal(door._expiredMessage, Shown());
                    Run("mouse 0");
                    Wait(0.2f);
                    Assert.False(PlayerProxy.motor.freeze);
                    // Using the door again only repeats the expired message.
                    Run("mouse 0");
                    Wait(0.5f);
                    Assert.Equal(door._expiredMessage, Shown());
                    Run("mouse 0");
                    Wait(0.2f);
                    break;
                case "PoolFilter":
                    DayA3D2 a3d2 = UnityEngine.Object.FindObjectOfType<DayA3D2>();
                    Run("Day.A3D2.PrimeFilter");
                    // The cast is needed because the day holds the filter in a more general field
                    // type.
                    Interactive_SetpiecePoolFilterA3D2 filter = (Interactive_SetpiecePoolFilterA3D2)a3d2._poolFilterInteractive;
                    filter._collectEvent.AddListener(() => done++);
                    InteractiveTests.Go("Pool");
                    Run("mouse 0");
                    Wait(0.5f);
                    Assert.Equal("PoolFilter\nExamine\nOpen Filter", Shown());
                    InteractiveTests.Choose(1);
                    Wait(0.2f);
                    // The filter opens, then shows the salt message, then plays Salt. The salt
                    // then appears, and collecting it completes the pool quest and fires the
                    // collect event once.
                    Assert.True(filter._filterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Open"));
                    Wait(1);
                    Assert.Equal(filter._saltMessage, Shown());
                    Run("mouse 0");
                    Wait(0.2f);
                    Assert.True(filter._filterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Salt"));
                    Wait(1.2f);
                    Assert.True(filter._salt.gameObject.activeSelf);
                    Assert.Equal("Collect Salt", Shown());
                    Run("mouse 0");
                    Wait(0.5f);
                    Assert.False(filter._salt.gameObject.activeSelf);
                    Assert.Equal(QuestState.Success, QuestLog.GetQuestState(a3d2._fixPoolQuest));
                    break;
                case "Tentacles":
                    DayA2D1 day = UnityEngine.Object.FindObjectOfType<DayA2D1>();
                    // The skybox is kept so the test can check that it is restored after the
                    // flare.
                    Material sky = RenderSettings.skybox;
                    // The set piece swaps in the flare sun and sky and moves the player to the mid
                    // relocation point. It then ends: the piece and sun are off, the skybox and
                    // clear flags are restored, and the player is inside. Only x is compared, to
                    // two decimals.
                    Run("Day.A2D1.TentacleSetpiece");
                    Assert.True(day._tentacleSetpiece._flareSun.activeSelf);
                    Assert.Equal(day._tentacleSetpiece._flareSkyMaterial, RenderSettings.skybox);
                    Wait(2.2f);
                    Assert.Equal(day._midTentacleRelocate.position.x, PlayerProxy.motor.transform.position.x, 2);
                    Wait(2);
                    Assert.False(day._tentacleSetpiece.gameObject.activeSelf || day._tentacleSetpiece._flareSun.activeSelf);
                    Assert.Equal(sky, RenderSettings.skybox);
                    Assert.Equal(CameraClearFlags.Skybox, PlayerProxy.camera.clearFlags);
                    Assert.Equal(day._playerRelocateInside.position.x, PlayerProxy.motor.transform.position.x, 2);
                    done = 1;
                    break;
            }
            Assert.Equal(1, done);
            // Every piece must end with no interaction text and the player free.
            Assert.Equal(string.Empty, Shown());
            Assert.False(PlayerProxy.motor.freeze);
            Assert.Empty(errors);
        }
    }
}
