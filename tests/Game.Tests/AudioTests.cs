/*
 * Checks the sound layer in a running game: stings playing and stopping, stings pausing while the
 * pause menu is open, and what happens to banks and the "CurrentDay" parameter when one day ends
 * and the next begins. The two helpers read state straight from each emitter's FMOD event
 * instance, so the assertions see what FMOD holds rather than a flag kept by the game.
 */
using System.Linq;
using AM.Audio;
using AM.DaySystem;
using AM.GameManagement;
using FMODUnity;
using Xunit;

namespace Game.Tests
{
    public class AudioTests : GameTest
    {
        static bool Paused(StudioEventEmitter emitter)
        {
            // FMOD reports the pause state through the out parameter.
            emitter.EventInstance.getPaused(out bool paused);
            return paused;
        }

        static float Parameter(StudioEventEmitter emitter, string name)
        {
            // Looks the parameter up by name on the event instance, then reads its current value,
            // e.g. 2.2 while day 2.2 runs.
            emitter.EventInstance.getParameter(name, out FMOD.Studio.ParameterInstance parameter);
            parameter.getValue(out float value);
            return value;
        }

        /// <summary>Job 31: a sting plays and stops its table entry (ShudderGeneric the camera's too), and pauses with the game.</summary>
        [Fact]
        public void StingsPlayAndStopTheirEmittersAndPauseWithTheGame()
        {
            StartDay("1.2");
            StudioEventEmitter shudder = StingEmitter(Sting.ShudderGeneric);
            Stings.Play(Sting.ShudderGeneric);
            Assert.True(shudder.IsPlaying());
            Assert.True(PlayerProxy.cameraProxy._shudderEmitter.IsPlaying());
            Assert.False(StingEmitter(Sting.Jump).IsPlaying());

            // Escape opens the pause menu. The one-second wait lets the pause settle before the
            // second Escape resumes.
            Run("key Escape");
            WaitUntil(() => GameManager.gamePaused);
            Assert.True(Paused(shudder));
            Wait(1);
            Run("key Escape");
            WaitUntil(() => !GameManager.gamePaused);
            Assert.False(Paused(shudder));

            Stings.Stop(Sting.ShudderGeneric);
            Assert.False(shudder.IsPlaying());
            Assert.False(PlayerProxy.cameraProxy._shudderEmitter.IsPlaying());
        }

        /// <summary>Job 32: the next day unloads the old day's banks, loads its own and sets "CurrentDay" on a playing emitter.</summary>
        [Fact]
        public void NextDaySwapsBanksAndSetsCurrentDayOnPlayingEmitters()
        {
            StartDay("2.2");
            Assert.True(RuntimeManager.HasBankLoaded("Day 2.2"));
            Stings.Play(Sting.A2D2CarparkDoorL);
            StudioEventEmitter emitter = StingEmitter(Sting.A2D2CarparkDoorL);
            Assert.Equal(2.2f, Parameter(emitter, "CurrentDay"));

            // The same emitter object is read before and after the day change. Its value moving
            // from 2.2 to 2.3 shows the parameter was pushed to an emitter that was already
            // playing.
            Run("DayManager.EndDay");
            WaitUntil(() => DayManager.currentDay == "2.3");
            Assert.False(RuntimeManager.HasBankLoaded("Day 2.2"));
            Assert.True(RuntimeManager.HasBankLoaded("Day 2.3"));
            Assert.Equal(2.3f, Parameter(emitter, "CurrentDay"));
        }
    }
}
