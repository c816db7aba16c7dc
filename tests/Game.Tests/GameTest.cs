using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AM.Audio;
using AM.DaySystem;
using AM.GameManagement;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test starts the game as the host does: a fresh engine, its own PlayerPrefs folder, the boot
    /// scene built. Tests run one at a time (the game keeps static state).
    /// </summary>
    [Collection("Game")]
    public abstract class GameTest : IDisposable
    {
        readonly string m_prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly List<string> errors = new List<string>();
        /// <summary>Every message the game logged, in order.</summary>
        protected readonly List<string> log = new List<string>();

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("GAME_PREFS_DIR", m_prefs);
            Session.Start();
            Application.logMessageReceived += OnLog;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            if (Directory.Exists(m_prefs))
                Directory.Delete(m_prefs, true);
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            log.Add(condition);
            if (type == LogType.Exception)
                errors.Add(condition + "\n" + stackTrace);
        }

        protected static string Run(string line)
        {
            return Session.Run(line);
        }

        protected static void Wait(float seconds)
        {
            Session.Wait(seconds);
        }

        /// <summary>The emitter of a sting's StingManager entry.</summary>
        protected static FMODUnity.StudioEventEmitter StingEmitter(Sting sting)
        {
            return StingManager.instance._audioStings.First(s => s.sting == sting).eventEmitters[0];
        }

        protected static bool Playing(Sting sting)
        {
            return StingEmitter(sting).IsPlaying();
        }

        /// <summary>Steps frames until the condition holds; fails after the time given.</summary>
        protected static void WaitUntil(Func<bool> condition, float seconds = 30)
        {
            for (float t = 0; !condition(); t += Session.Frame)
            {
                Assert.True(t < seconds, "timed out waiting");
                Session.Step(1);
            }
        }

        /// <summary>The title menu, as a player reaches it: partner cards, then any key.</summary>
        protected static void ToTitleMenu()
        {
            Wait(11);
            Run("key Space");
            Wait(2);
        }

        /// <summary>New Game from the title menu, until the first day has started and the title card is over.</summary>
        protected static void NewGame()
        {
            ToTitleMenu();
            Run("click New Game");
            WaitUntil(() => GameManager.gamePlaying && DayManager.managerLoaded);
            Wait(6);
        }

        /// <summary>A running game moved to the given day through the console, past its title card.</summary>
        protected static void StartDay(string id)
        {
            NewGame();
            Run("DayManager.SetDay " + id);
            Wait(6);
        }
    }

    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection
    {
    }
}
