using System;
using System.Collections.Generic;
using System.Linq;
using AM.DaySystem;
using AM.Interactives;
using AM.UI;
using Host;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;
using Ingredient = AM.Interactives.Interactive_Drinkmixing.Ingredient;

namespace Game.Tests
{
    /// <summary>Jobs C26–C30: the minigames, the ledger, the wall map and the set pieces.</summary>
    public class MinigameTests : GameTest
    {
        static string Shown()
        {
            return InteractiveTests.Shown();
        }

        /// <summary>The opening conversation of the day, continued past as the player does.</summary>
        static void PastOpeningConversation()
        {
            WaitUntil(() => DialogueManager.isConversationActive);
            Run("key Space");
            Wait(0.5f);
        }

        /// <summary>Past the day's opening, any conversation continued, until the player walks free.</summary>
        static void Free()
        {
            WaitUntil(() =>
            {
                if (DialogueManager.isConversationActive)
                    Run("key Space");
                return !PlayerProxy.motor.freeze && !DialogueManager.isConversationActive;
            }, 15);
        }

        /// <summary>The day's own interactive, stood before the player's eyes as the scene lays it out.</summary>
        static T Before<T>(T interactive, InteractiveItem item) where T : Interactive_OneState
        {
            PlayerProxy.motor.SetLocation(new Vector3(10, 0, 10));
            Session.Step(2);
            Transform eye = PlayerProxy.camera.transform;
            interactive.transform.position = eye.position + eye.forward;
            interactive.transform.rotation = eye.rotation;
            typeof(T).GetField("_interactiveItem").SetValue(interactive, item);
            Wait(0.2f);
            return interactive;
        }

        /// <summary>A row of bottles or glasses on the counter, linked left and right.</summary>
        static List<MixingIngredient> Row(Transform counter, float z, params Ingredient[] kinds)
        {
            List<MixingIngredient> row = kinds.Select((k, i) =>
            {
                MixingIngredient m = new GameObject(k.ToString()).AddComponent<MixingIngredient>();
                m.transform.SetParent(counter, false);
                m.transform.localPosition = new Vector3(i * 0.2f, 0, z);
                m._selection = k;
                return m;
            }).ToList();
            for (int i = 0; i < row.Count; i++)
            {
                row[i]._leftIngredient = i > 0 ? row[i - 1] : null;
                row[i]._rightIngredient = i < row.Count - 1 ? row[i + 1] : null;
            }
            return row;
        }

        static bool[] Arrows()
        {
            MixingArrows arrows = UnityEngine.Object.FindObjectOfType<MixingArrows>();
            return new[] { arrows._up, arrows._down, arrows._left, arrows._right }.Select(a => a.activeInHierarchy).ToArray();
        }

        /// <summary>Steps right along the stage's row, picks, and reads the message the pick brings.</summary>
        static string Pick(int right)
        {
            for (int i = 0; i < right; i++)
            {
                Run("key D");
                Wait(0.4f);
            }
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
            FIXEDDayA3D5 a3d5 = UnityEngine.Object.FindObjectOfType<FIXEDDayA3D5>();
            if (day == "3.2")
            {
                Run("Day.A3D2.KaraShudderOut");
                Wait(2);
                Run("Day.A3D2.PrimeBettyCocktails");
            }
            else
                a3d5.PrimeBunkMixing();
            Interactive_Drinkmixing station = Before(day == "3.2" ? a3d2._mixingSetpieceInteractive : a3d5._drinkMixingInteractive, InteractiveItem.DrinkMixing);
            station._glassIngredients = Row(station.transform, 0.3f, Ingredient.Glass1, Ingredient.Glass2, Ingredient.Glass3, Ingredient.Glass4);
            station._liquorIngredients = Row(station.transform, 0.5f, Ingredient.Clear, Ingredient.Whiskey);
            station._flavourIngredients = Row(station.transform, 0.7f, Ingredient.Orange, Ingredient.Green);
            station._defaultGlass = station._glassIngredients[0];
            station._defaultLiquor = station._liquorIngredients[0];
            station._defaultFlavour = station._flavourIngredients[0];
            station._flavourReferences = new List<Interactive_Drinkmixing.SelectionReference>
            {
                new Interactive_Drinkmixing.SelectionReference { ingredients = new Ingredient[0], gameObject = new GameObject("Drink") },
            };
            station._interactAnimationTime = station._pickupTime = station._collectTime = 0.1f;
            Vector3 drinkAt = station._activeItem.position;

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
            Assert.Equal(new[] { false, false, false, true }, Arrows());
            Run("key D");
            Wait(0.4f);
            Assert.Equal(new[] { false, false, true, true }, Arrows());
            if (day == "3.2")
            {
                Assert.Equal("Selected a glass...", Pick(0));
                Assert.Equal("Selected a liquor...", Pick(0));
                Assert.Equal("Selected a mixer...", Pick(1));
            }
            else
            {
                Assert.Equal("Selected a glass...", Pick(0));
                Assert.Equal("Whiskey", Pick(1));
            }
            Assert.Equal("Collected Item", Shown());
            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal(string.Empty, Shown());
            if (day == "3.2")
            {
                Assert.True(DialogueLua.GetVariable(a3d2._hasRightCocktailVar).asBool);
                Assert.False(DialogueLua.GetVariable(a3d2._hasWrongCocktailVar).asBool);
                Run("Day.A3D2.ResetBettyCocktails");
            }
            else
            {
                Assert.Equal(QuestState.Active, QuestLog.GetQuestState("A3/D5/BunkMixResults"));
                Assert.True(DialogueManager.isConversationActive);
                Run("key Space");
                Wait(0.5f);
                a3d5.PrimeBunkMixing();
            }
            Assert.False(PlayerProxy.motor.freeze);
            Before(station, InteractiveItem.DrinkMixing);

            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal("DrinkMixing\nExamine\nMix a drink", Shown());
            InteractiveTests.Choose(1);
            Wait(0.5f);
            Assert.Equal("Selected a glass...", Pick(day == "3.2" ? 0 : 3));
            Assert.Equal("Whiskey", Pick(1));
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
            Interactive_BoilerPanel boiler = Before(UnityEngine.Object.FindObjectOfType<DayA3D3>()._boilerInteractive, InteractiveItem.BoilerPanel);
            boiler._item.gameObject.SetActive(false);
            boiler._pickupTime = boiler._collectTime = 0.1f;
            int pressure = 0, mercury = 0;
            boiler._pressureCompleteEvent.AddListener(() => pressure++);
            boiler._completeEvent.AddListener(() => mercury++);
            Animator dials = boiler._animator;

            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal("BoilerPanel\nExamine\nAdjust Controls", Shown());
            InteractiveTests.Choose(1);
            Wait(0.2f);
            Assert.Equal(new[] { false, false, true, true }, Arrows());
            Run("mouse 0");
            Wait(0.2f);
            Assert.True(dials.GetCurrentAnimatorStateInfo(0).IsName("Pressure1"));
            Assert.Equal(new[] { false, false, false, false }, Arrows());
            Wait(1);
            Run("mouse 0");
            Wait(1.2f);
            Assert.True(dials.GetCurrentAnimatorStateInfo(0).IsName("Pressure2"));
            Assert.Equal(1, pressure);
            Run("mouse 1");
            Wait(0.2f);
            Assert.Equal("BoilerPanel\nExamine\nAdjust Controls", Shown());
            Run("mouse 1");
            Wait(1.5f);
            Assert.False(PlayerProxy.motor.freeze);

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
            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal(1, mercury);
            Assert.False(boiler._item.gameObject.activeSelf);
            Assert.False(PlayerProxy.motor.freeze);
            Assert.Equal(new[] { false, false, false, false }, Arrows());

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

        [Theory]
        [InlineData("3.2", "A3/D2/BunkParty1", "Party Guest List.", "Bunk's name is conspicuously absent.")]
        [InlineData("3.3", "A3/D3/HaroldSauna", "Book a sauna appointment for Betty.", "Appointment booked. With a male masseur.")]
        [InlineData("3.4", "A3/D4/BunkLiquor", "Order a liquor restock for the bar.", "A liquor delivery has been arranged.")]
        [InlineData("4.3", null, "Guest Activity", "_A4D3Daily")]
        [InlineData("2.4", "A2/D4/OnSylvia", "Write: Checking in - Again.", null)]
        public void LedgerOffersTheDaysPagesAndEachOptionStartsItsPart(string day, string state, string option, string page)
        {
            StartDay(day);
            if (day == "3.2")
            {
                PastOpeningConversation();
                Run("Day.A3D2.KaraShudderOut");
            }
            Free();
            LedgerInteractive ledger = day == "2.4" ? UnityEngine.Object.FindObjectOfType<DayA2D4>()._sylviaLedgerInteractive
                : UnityEngine.Object.FindObjectOfType<LedgerInteractive>();
            ledger._animator = ledger.gameObject.AddComponent<Animator>();
            ledger._interactiveItem = InteractiveItem.Ledger;
            if (day == "2.4")
            {
                Run("Day.A2D4.FirstHandbagShudderRelocate");
                WaitUntil(() => DialogueManager.isConversationActive, 60);
                Assert.Equal("_sylviaConversation", DialogueManager.lastConversationStarted);
                Run("key Space");
                Run("Dialogue.SetVariable A2/D4/OnSylvia true");
                Run("Dialogue.SetVariable A2/D4/SylviaCount 2");
                Run("Day.A2D4.LedgerInteract");
                Wait(2);
                Assert.Equal("Ledger\nExamine\nWrite: Checking in - Sylvia.\n" + option + "\nWrite nothing.", Shown());
                Run("mouse 1");
                Wait(1.5f);
                Assert.Equal("Ledger\nExamine\nWrite: Checking in - Sylvia.\n" + option + "\nWrite nothing.", Shown());
                InteractiveTests.Choose(2);
                Wait(0.2f);
                Assert.True(DialogueManager.isConversationActive);
                Assert.True(ledger._animator.GetCurrentAnimatorStateInfo(0).IsName("Close"));
                Assert.Empty(errors);
                return;
            }
            if (state != null)
                Run("Dialogue.SetQuest " + state + " active");
            Before(ledger, InteractiveItem.Ledger);

            Run("mouse 0");
            Wait(1.5f);
            Assert.True(PlayerProxy.motor.freeze);
            Assert.Equal("Ledger\nExamine\n" + option + (state != null ? "\nGuest Activity" : ""), Shown());
            InteractiveTests.Choose(1);
            Wait(0.2f);
            Assert.Equal(page, Shown());
            if (state != null)
                Assert.Equal(QuestState.Success, QuestLog.GetQuestState(state));
            Run("mouse 0");
            Wait(0.2f);
            Assert.Equal("Ledger\nExamine\nGuest Activity", Shown());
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
            GameObject go = InteractiveTests.Spot("Wall Map");
            InteractiveMap map = go.AddComponent<InteractiveMap>();
            map._interactiveItem = InteractiveItem.Map;
            map._lookAtTime = 0.2f;
            map._moveAnim = AnimationCurve.Linear(0, 0, 1, 1);
            Dictionary<string, MapItem> places = new[] { "Beach", "Lobby", "Pool", "Villas" }.Select((name, i) =>
            {
                MapItem item = new GameObject(name).AddComponent<MapItem>();
                item._name = name;
                item._cameraTarget = new GameObject(name + " View").transform;
                item._cameraTarget.position = go.transform.position + new Vector3(i, 0, -0.5f);
                return item;
            }).ToDictionary(i => i._name);
            places["Lobby"]._right = places["Pool"];
            places["Pool"]._left = places["Lobby"];
            places["Pool"]._up = places["Villas"];
            places["Villas"]._down = places["Pool"];
            map._defaultItem = places["Beach"];
            map._defaultItemReverse = places["Lobby"];
            InteractiveTests.Ready(go);
            map._cameraTargetReverse.position = go.transform.position + new Vector3(0, 0, -0.8f);
            map._cameraTarget.position = go.transform.position + new Vector3(0, 0, 0.8f);
            Vector3 eye = PlayerProxy.camera.transform.position;

            Run("mouse 0");
            Wait(0.5f);
            Assert.Equal(map._cameraTargetReverse.position, PlayerProxy.camera.transform.position);
            Assert.Equal("Map\nExamine\nView Map", Shown());
            InteractiveTests.Choose(1);
            Assert.Equal("Lobby", Shown());
            Assert.True(Vector3.Distance(map._cameraTargetReverse.position, PlayerProxy.camera.transform.position) < 0.2f);
            Wait(0.3f);
            Assert.Equal(places["Lobby"]._cameraTarget.position, PlayerProxy.camera.transform.position);
            Assert.Equal(new[] { false, false, false, true }, Arrows());
            Run("key D");
            Wait(0.3f);
            Assert.Equal("Pool", Shown());
            Assert.Equal(new[] { true, false, true, false }, Arrows());
            Run("key S");
            Run("key W");
            Wait(0.3f);
            Assert.Equal("Villas", Shown());
            Assert.Equal(places["Villas"]._cameraTarget.position, PlayerProxy.camera.transform.position);
            Assert.Equal(new[] { false, true, false, false }, Arrows());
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
            StartDay(piece == "Bullet" ? "3.4" : piece == "Tentacles" ? "2.1" : "1.2");
            Free();
            int done = 0;
            switch (piece)
            {
                case "Bullet":
                    Interactive_SetpieceBullet bullet = UnityEngine.Object.FindObjectOfType<DayA3D4>()._bullet;
                    bullet._interactiveItem = InteractiveItem.Bullet;
                    bullet._completeEvent.AddListener(() => done++);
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
                    GameObject go = InteractiveTests.Spot("Screwdriver Panel");
                    Interactive_SetpieceDoorA2D2 door = go.AddComponent<Interactive_SetpieceDoorA2D2>();
                    door._useMessage = "The screwdriver fits.";
                    door._expiredMessage = "It's open now.";
                    door._pickupTime = 0.1f;
                    InteractiveTests.Ready(go);
                    door._item.gameObject.SetActive(false);
                    door._useActivate.SetActive(false);
                    door._useEvent.AddListener(() => done++);
                    Run("mouse 0");
                    Wait(0.5f);
                    Assert.True(door._item.gameObject.activeSelf);
                    Assert.Equal("The screwdriver fits.", Shown());
                    Run("mouse 0");
                    Wait(0.2f);
                    Assert.Equal(1, done);
                    Assert.False(door._item.gameObject.activeSelf || door._useDeactivate.enabled);
                    Assert.True(door._useActivate.activeSelf);
                    Assert.Equal("It's open now.", Shown());
                    Wait(1.2f);
                    Assert.Equal("It's open now.", Shown());
                    Run("mouse 0");
                    Wait(0.2f);
                    Assert.False(PlayerProxy.motor.freeze);
                    Run("mouse 0");
                    Wait(0.5f);
                    Assert.Equal("It's open now.", Shown());
                    Run("mouse 0");
                    Wait(0.2f);
                    break;
                case "PoolFilter":
                    GameObject filterGo = InteractiveTests.Spot("Pool Filter");
                    Interactive_SetpiecePoolFilterA3D2 filter = filterGo.AddComponent<Interactive_SetpiecePoolFilterA3D2>();
                    filter._interactiveItem = InteractiveItem.PoolFilter;
                    filter._saltMessage = "Salt in the filter.";
                    filter._pickupTime = filter._collectTime = 0.1f;
                    InteractiveTests.Ready(filterGo);
                    filter._salt.gameObject.SetActive(false);
                    filter._collectEvent.AddListener(() => done++);
                    Run("mouse 0");
                    Wait(0.5f);
                    Assert.Equal("PoolFilter\nExamine\nOpen Filter", Shown());
                    InteractiveTests.Choose(1);
                    Wait(0.2f);
                    Assert.True(filter._filterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Open"));
                    Wait(1);
                    Assert.Equal("Salt in the filter.", Shown());
                    Run("mouse 0");
                    Wait(0.2f);
                    Assert.True(filter._filterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Salt"));
                    Wait(1.2f);
                    Assert.True(filter._salt.gameObject.activeSelf);
                    Assert.Equal("Collect Salt", Shown());
                    Run("mouse 0");
                    Wait(0.5f);
                    Assert.False(filter._salt.gameObject.activeSelf);
                    break;
                case "Tentacles":
                    DayA2D1 day = UnityEngine.Object.FindObjectOfType<DayA2D1>();
                    day._midTentacleRelocate.position = new Vector3(5, 0, 5);
                    day._playerRelocateInside.position = new Vector3(-5, 0, -5);
                    Material sky = RenderSettings.skybox;
                    Run("Day.A2D1.TentacleSetpiece");
                    Assert.True(day._tentacleSetpiece._flareSun.activeSelf);
                    Assert.Equal(day._tentacleSetpiece._flareSkyMaterial, RenderSettings.skybox);
                    Wait(2.2f);
                    Assert.Equal(5, PlayerProxy.motor.transform.position.x, 2);
                    Wait(2);
                    Assert.False(day._tentacleSetpiece.gameObject.activeSelf || day._tentacleSetpiece._flareSun.activeSelf);
                    Assert.Equal(sky, RenderSettings.skybox);
                    Assert.Equal(CameraClearFlags.Skybox, PlayerProxy.camera.clearFlags);
                    Assert.Equal(-5, PlayerProxy.motor.transform.position.x, 2);
                    done = 1;
                    break;
            }
            Assert.Equal(1, done);
            Assert.Equal(string.Empty, Shown());
            Assert.False(PlayerProxy.motor.freeze);
            Assert.Empty(errors);
        }
    }
}
