/*
 * Drives the running game through its menus with input commands and timed waits, then checks
 * scenes, time scale, cursor, saves, player prefs and live player state to confirm each menu path
 * works end to end. Each test begins from a base-class helper that reaches either the title menu
 * or a given day. The static properties below look up the menu, game manager and player again on
 * every read, so they stay usable after scenes are unloaded and reloaded. Pause and ClickOption
 * pair a command with the wait the menu animations need before the next assertion can see the
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using AM.Bespoke;
using AM.DaySystem;
using AM.GameManagement;
using AM.GameManagement.InputManagement;
using AM.GameManagement.Menues;
using AM.UI;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Program flow from the menu: boot, new game, continue, pause, exit, options, key bindings, input, credits.</summary>
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Resources.FindObjectsOfTypeAll also returns inactive objects, so the menu is found even
        /// while it is hidden. Index 0 throws if no Menu exists at all.
        /// </summary>
        static Menu menu => Resources.FindObjectsOfTypeAll<Menu>()[0];
        /// <summary>
        /// FindObjectOfType only sees active objects and returns null when there is none.
        /// </summary>
        static GameManager manager => Object.FindObjectOfType<GameManager>();
        /// <summary>
        /// Goes through the player's motor, which is gone after exit to menu, so this can only be
        /// read while a day is running.
        /// </summary>
        static Transform player => PlayerProxy.motor.transform;

        static bool Shown(string label)
        {
            // Compares the whole label text exactly, and only against active labels. A label that
            // exists but is inactive, or that differs in case or spacing, counts as not shown.
            return Object.FindObjectsOfType<TMPro.TextMeshProUGUI>().Any(t => t.text == label);
        }

        /// <summary>The value shown next to an option's label.</summary>
        static string Value(string label)
        {
            // Single throws when no option pair carries the label, or when more than one does, so
            // a wrong label fails the test here rather than yielding a null value.
            return Object.FindObjectsOfType<MenuOptionPair>().Single(p => p._label.text == label)._value.text;
        }

        static void Pause()
        {
            // Escape toggles the pause menu, so two calls in a row open it and close it again. The
            // wait lets the menu finish animating before anything is checked.
            Run("key Escape");
            Wait(1.5f);
        }

        /// <summary>A submenu click holds its colour for a moment before it acts; a second click too soon cancels it.</summary>
        static void ClickOption(string label)
        {
            Run("click " + label);
            Wait(0.4f);
        }

        [Fact]
        public void BootShowsTheTitleMenuAfterTheCardsWithTimeSuspendedAndMenuMusic()
        {
            // Waits out the opening cards. The title options must still be absent until Space
            // moves past them.
            Wait(11);
            Assert.False(Shown("New Game"));
            Run("key Space");
            Wait(2);

            Assert.True(Shown("New Game") && Shown("Quit"));
            // Continue stays hidden on a first boot. In the exit-to-menu test it shows once a game
            // has been played.
            Assert.False(Shown("Continue"));
            // The title menu keeps scaled time frozen and leaves the cursor confined and visible.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
            Assert.True(Cursor.visible);
            Assert.True(menu._titleAudioProxy._mainMusic.IsPlaying());
        }

        [Fact]
        public void NewGameLoadsTheScenesAndStartsDayOneAtItsSpawnWithTheTitleCard()
        {
            ToTitleMenu();
            GameManager gm = manager;
            TitlecardDisplay card = gm._titlecardDisplay;
            var texts = new HashSet<string>();
            Run("click New Game");
            // Records the loading caption on every poll until the title card appears. The set
            // therefore proves that each stage was shown at least once, whatever the order or
            // however long each lasted.
            WaitUntil(() =>
            {
                texts.Add(gm._loadingText.text);
                return card.gameObject.activeSelf;
            });

            // SetEquals ignores order and repeats, but the set must hold the blank caption and the
            // four stage captions, and nothing else.
            Assert.True(texts.SetEquals(new[] { "", "Loading Systems", "Loading Environment", "Loading Audio", "Loading Shaders" }), string.Join(", ", texts));
            Assert.Equal(1f, gm._loadingDialA.fillAmount);
            Assert.Equal(1f, gm._loadingDialB.fillAmount);
            Assert.False(gm._loadingCanvas.activeSelf);
            // Starting a new game leaves a save in slot 2.
            Assert.True(PixelCrushers.SaveSystem.HasSavedGameInSlot(2));
            Assert.Equal("Current Day: 1.1", Run("DayManager.GetDay"));
            Vector3 spawn = Object.FindObjectOfType<DayA1D1>()._playerSpawn.position;
            // Only the horizontal position is compared, so the player's height relative to the
            // spawn point doesn't matter.
            Assert.True(Vector2.Distance(new Vector2(spawn.x, spawn.z), new Vector2(player.position.x, player.position.z)) < 0.01f);
            // The card's day text reads "0" at this point, while the day manager reports 1.1.
            Assert.Equal("0", card._dayText.text);

            // The fade from white runs on unscaled time: it ends while the game is paused.
            WaitUntil(() => !card.gameObject.activeSelf);
            Assert.True(gm._whiteFade.gameObject.activeSelf);
            Pause();
            Assert.Equal(0f, Time.timeScale);
            // Waiting exactly the fade's configured duration while time is frozen must be enough
            // for the white fade to close.
            Wait(gm._whiteTime);
            Assert.False(gm._whiteFade.gameObject.activeSelf);
            // Once the fade has closed, the crosshair is shown.
            Assert.True(Object.FindObjectOfType<Crosshair>()._crosshair.activeSelf);
        }

        [Fact]
        public void ContinueAfterARestartResumesTheSavedDay()
        {
            NewGame();
            // Ending day 1.1 moves the game to 1.2. The wait lasts until the day manager reports
            // that day, before the restart begins.
            Run("DayManager.EndDay");
            WaitUntil(() => DayManager.currentDay == "1.2");

            Session.Start();
            ToTitleMenu();
            Run("click Continue");
            // Both flags are awaited so that GetDay is only asked once the day manager has loaded.
            WaitUntil(() => GameManager.gamePlaying && DayManager.managerLoaded);

            Assert.Equal("Current Day: 1.2", Run("DayManager.GetDay"));
        }

        [Fact]
        public void EscapePausesOutsideTheTitleCardAndReturnOrEscapeResumes()
        {
            ToTitleMenu();
            Run("click New Game");
            WaitUntil(() => manager._titlecardDisplay.gameObject.activeSelf);
            // While the title card is up, Escape neither sets the pause flag nor shows the pause
            // menu.
            Pause();
            Assert.False(GameManager.gamePaused);
            Assert.False(Shown("Return"));

            WaitUntil(() => !manager._titlecardDisplay.gameObject.activeSelf);
            Pause();
            Assert.True(GameManager.gamePaused);
            Assert.Equal(0f, Time.timeScale);
            // The pause menu shows its in-game items instead of the title ones and plays the
            // in-game music.
            Assert.True(Shown("Return") && Shown("Exit to Menu") && !Shown("New Game"));
            Assert.True(menu._ingameAudioProxy._mainMusic.IsPlaying());

            // Return resumes play and restores a time scale of 1.
            Run("click Return");
            Wait(1.5f);
            Assert.False(GameManager.gamePaused);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Shown("Return"));

            // Two presses of Escape open and then close the pause menu, so Escape also resumes
            // play.
            Pause();
            Pause();
            Assert.False(GameManager.gamePaused);
            Assert.False(Shown("Return"));
        }

        [Fact]
        public void ExitToMenuUnloadsTheScenesAndANewGameStartsAgainFromTheBaseline()
        {
            StartDay("1.2");
            Pause();
            Run("click Exit to Menu");
            WaitUntil(() => Shown("New Game"));

            // Every scene the manager lists must be unloaded, and the player and crosshair must be
            // gone with them. Continue now shows because a game has been played.
            Assert.All(manager._sceneNames, s => Assert.False(SceneManager.GetSceneByName(s).isLoaded));
            Assert.True(Shown("Continue"));
            // Uses == rather than Assert.Null because Unity's overloaded equality treats a
            // destroyed object as null even while the reference is still set.
            Assert.True(PlayerProxy.motor == null);
            Assert.Null(Object.FindObjectOfType<Crosshair>());

            // A new game started after exiting begins at day 1.1 again, not at the day that was
            // just left.
            Run("click New Game");
            WaitUntil(() => GameManager.gamePlaying);
            Assert.Equal("Current Day: 1.1", Run("DayManager.GetDay"));
        }

        [Fact]
        public void SaveAndQuitKeepsTheDayStartInTheContinueSlotAndEndsTheProgram()
        {
            StartDay("1.2");
            // The variable is set to true before both saves, yet slot 1 must read it back as
            // false. The slot holds the state from the start of day 1.2, not the state at the
            // moment of saving.
            Run("Dialogue.SetVariable A1/D2/SpokenToBunk true");
            Run("GameManager.Save 1");
            Pause();
            Run("click Save and Quit");

            // The quit request is checked with no wait, so Save and Quit must request it at once.
            Assert.True(Engine.quitRequested);
            PixelCrushers.SaveSystem.LoadFromSlot(1);
            Assert.Equal("1.2", PixelCrushers.DialogueSystem.DialogueLua.GetVariable("ZALBERIO_CurrentDay").asString);
            Assert.False(PixelCrushers.DialogueSystem.DialogueLua.GetVariable("A1/D2/SpokenToBunk").asBool);
        }

        [Fact]
        public void OptionsChangeTheirLabelAreSavedAndApplied()
        {
            StartDay("1.2");
            Pause();
            Run("click Controls");
            Wait(1.5f);
            // Each option is clicked exactly once. The values below show one step from the
            // starting value, for example field of view goes from 65 to 70.
            Assert.Equal("65", Value("Field of View"));
            foreach (string option in new[] { "Field of View", "Invert Mouse", "Mouse Sensitivity", "Toggle Run", "Toggle Crouch" })
                ClickOption(option);

            // Sensitivity steps up by 5 percent, from 100% to 105%, and the two toggles flip: run
            // turns on and crouch turns off.
            Assert.Equal(new[] { "70", "Yes", "105%", "Enabled", "Disabled" },
                new[] { "Field of View", "Invert Mouse", "Mouse Sensitivity", "Toggle Run", "Toggle Crouch" }.Select(Value));
            // The new values are stored in PlayerPrefs. Sensitivity is stored as the fraction 1.05
            // and compared to three decimals; the toggles are stored as 0 or 1.
            Assert.Equal(70, PlayerPrefs.GetInt("ZALBERIO_s_fov"));
            Assert.Equal(1, PlayerPrefs.GetInt("ZALBERIO_inv"));
            Assert.Equal(1.05f, PlayerPrefs.GetFloat("ZALBERIO_sens"), 3);
            Assert.Equal(0, PlayerPrefs.GetInt("ZALBERIO_crouchToggle"));
            // The values are also applied at once to the live camera, the input settings and the
            // motor, not just stored.
            Assert.Equal(70f, PlayerProxy.camera.fieldOfView);
            Assert.True(GlobalInput.settingInvert);
            Assert.Equal(1.05f, GlobalInput.settingMouseSensitivity, 3);
            Assert.True(PlayerProxy.motor.properties.movement.runToggle);
            Assert.False(PlayerProxy.motor.properties.crouch.crouchToggle);
            ClickOption("right Mouse Sensitivity"); // a right click lowers it a step
            Assert.Equal("100%", Value("Mouse Sensitivity"));

            // Escape leaves the Controls page and returns to the pause menu, where System is
            // opened.
            Run("key Escape");
            Wait(1.5f);
            Run("click System");
            Wait(1.5f);
            Assert.Equal("Yes", Value("Windowed"));
            foreach (string option in new[] { "Volume", "Windowed", "Resolution", "Volumetric Light" })
                ClickOption(option);

            // Volume steps down to 0% and Resolution shows the current screen size. The volumetric
            // light option's label carries a restart note, so its value is looked up under that
            // longer label.
            Assert.Equal(new[] { "0%", "No", Screen.width + "x" + Screen.height, "Disabled" },
                new[] { "Volume", "Windowed", "Resolution", "Volumetric Light (Requires Restart)" }.Select(Value));
            // The volume is read back from the FMOD VCA that the option drives.
            FMODUnity.RuntimeManager.GetVCA("vca:/SubMasterVCA").getVolume(out float volume);
            Assert.Equal(0f, volume);
            Assert.False(Screen.fullScreen);
            Assert.Equal(1, PlayerPrefs.GetInt("ZALBERIO_window"));
            Assert.Equal(Screen.width, PlayerPrefs.GetInt("ZALBERIO_resWidth"));
            // Even though the label asks for a restart, the camera's aura component is turned off
            // immediately.
            Assert.Equal(0, PlayerPrefs.GetInt("ZALBERIO_isAura"));
            Assert.False(PlayerProxy.cameraProxy._aura.enabled);
        }

        [Fact]
        public void SettingsApplyInFullWhenThePlayerCameraHasNoAura()
        {
            NewGame();
            // Leaves the camera proxy with no aura. Applying the Windowed setting must still
            // complete and log no errors.
            PlayerProxy.cameraProxy._aura = null;
            Pause();
            Run("click System");
            Wait(1.5f);
            ClickOption("Windowed");

            Assert.Empty(errors);
            Assert.False(Screen.fullScreen);
            Assert.Equal("No", Value("Windowed"));
        }

        [Fact]
        public void RebindingTakesTheNextKeySwapsADuplicateCancelsOnEscapeAndMovesThePlayer()
        {
            StartDay("1.2");
            Pause();
            Run("click Keybinds");
            Wait(1.5f);
            // Clicking an action puts it in listening mode, shown as "...", until the next key or
            // mouse button arrives.
            ClickOption("Forward");
            Assert.Equal("...", Value("Forward"));
            Run("key UpArrow");
            Wait(0.2f);
            // Left is bound to D, which Right already used, so the two swap and Right takes Left's
            // old A. Interact takes the right mouse button. Escape pressed while Run is listening
            // cancels the rebind and keeps L shift.
            foreach ((string action, string input) in new[] { ("Left", "key D"), ("Interact", "mouse 1"), ("Run", "key Escape") })
            {
                ClickOption(action);
                Run(input);
                Wait(0.2f);
            }

            Assert.Equal(new[] { "Up", "D", "A", "R Mouse", "L shift" }, new[] { "Forward", "Left", "Right", "Interact", "Run" }.Select(Value));
            // Keys are stored as KeyCode integers, and a mouse binding is flagged with isMouse set
            // to 1.
            Assert.Equal((int)KeyCode.UpArrow, PlayerPrefs.GetInt("ZALBERIO_kb_Forward_key"));
            Assert.Equal((int)KeyCode.A, PlayerPrefs.GetInt("ZALBERIO_kb_Right_key"));
            Assert.Equal(1, PlayerPrefs.GetInt("ZALBERIO_kb_Interact_isMouse"));
            Assert.True(Shown("Cancel"));

            // Two presses of Escape leave the menus and resume play.
            Pause();
            Pause();
            Assert.False(GameManager.gamePaused);
            Vector3 start = player.position;
            // With Forward rebound, W no longer moves the player, while the up arrow walks forward
            // along z.
            Run("hold W 0.5");
            Assert.True(Vector3.Distance(start, player.position) < 0.01f);
            Run("hold UpArrow 0.5");
            Assert.True((player.position - start).z > 0.3f);
        }

        [Fact]
        public void RebindingAMouseActionToATakenKeyHandsTheMouseButtonOver()
        {
            NewGame();
            Pause();
            Run("click Keybinds");
            Wait(1.5f);
            ClickOption("Interact");
            Run("key W");
            Wait(0.2f);

            // Interact and Forward swap: Interact takes W and Forward takes the left mouse button
            // that Interact had.
            Assert.Equal(new[] { "W", "L Mouse" }, new[] { "Interact", "Forward" }.Select(Value));
            Assert.Equal(0, PlayerPrefs.GetInt("ZALBERIO_kb_Forward_isMouse"));
        }

        [Fact]
        public void KeyboardAndMouseDriveThePlayerAndTheDebugCommandsTuneIt()
        {
            StartDay("1.2");
            Vector3 start = player.position;
            Run("hold W 0.5");
            // The distance walked serves as the baseline that running with shift must beat by more
            // than 20 percent.
            float walked = (player.position - start).z;
            Assert.True(walked > 0.3f);
            Run("hold D 0.5");
            Assert.True(player.position.x - start.x > 0.3f);

            float yaw = player.eulerAngles.y;
            // A horizontal look input changes the player's yaw.
            Run("look 10 0");
            Wait(0.5f);
            Assert.NotEqual(yaw, player.eulerAngles.y);

            start = player.position;
            Run("hold W+LeftShift 0.5");
            Assert.True((player.position - start).magnitude > walked * 1.2f);

            // Each input sets its GlobalInput flag: control sets crouch, the left mouse button
            // sets interact and the right mouse button sets cancel.
            Run("key LeftControl");
            Assert.True(GlobalInput.crouchDown);
            Run("mouse 0");
            Assert.True(GlobalInput.interactDown);
            Run("mouse 1");
            Assert.True(GlobalInput.cancelDown);

            // Debug commands return a confirmation text. The fast player command sets run speed to
            // 15, and the fast dialogue command turns on the menu animator lock override.
            Assert.Equal("Player set to fast", Run("Player.FastPlayer"));
            Assert.Equal(15f, PlayerProxy.motor.properties.movement.runSpeed);
            Assert.Equal("Fast Dialogue set to True", Run("Player.FastDialogue true"));
            Assert.True(MenuAnimatorLock.lockOverride);
        }

        [Fact]
        public void CreditsFreezeThePlayerScrollAndEndTheProgram()
        {
            StartDay("1.2");
            Credits credits = Object.FindObjectOfType<Credits>();
            // Shortens the credits to 2 seconds, so the check at 1 second falls midway and the
            // check at 2.1 seconds falls after the end.
            credits._creditsTime = 2;
            Assert.Equal("Credits", Run("Day.A1D1.Credits"));

            Assert.True(PlayerProxy.motor.freeze);
            Assert.True(credits._creditsHolder.activeSelf);
            Assert.True(Object.FindObjectsOfType<FMODUnity.StudioEventEmitter>().Single(e => e.name == "Credits").IsPlaying());
            Wait(1);
            // After one second the text has scrolled partway, and no quit has been requested yet.
            Assert.InRange(credits._creditsText.anchoredPosition.y, 1000, 3000);
            Assert.False(Engine.quitRequested);
            Wait(1.1f);
            Assert.True(Engine.quitRequested);
        }
    }
}
