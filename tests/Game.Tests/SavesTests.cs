/*
 * Checks saving, loading and the day chain, mostly through console commands passed to Run, whose
 * reply text is compared word for word. Variable reads a Dialogue System Lua variable as a string
 * for these comparisons. The slot test relies on the game saving on its own when a day starts. It
 * then changes a variable and writes a second slot, so the two slots can be told apart by that
 * variable alone.
 */
using AM.Bespoke;
using AM.DaySystem;
using AM.GameManagement;
using FMODUnity;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Save slots and the day cycle.</summary>
    public class SavesTests : GameTest
    {
        static string Variable(string name)
        {
            // asString gives Lua booleans as "true" and "false", which is how the assertions spell
            // them.
            return DialogueLua.GetVariable(name).asString;
        }

        [Fact]
        public void ConsoleSaveAndLoadRefuseANonNumber()
        {
            // Both commands refuse a slot that is not an integer, with the same message form.
            Assert.Equal("SAVE FAILED: Please enter a valid integer.", Run("GameManager.Save x"));
            Assert.Equal("LOAD FAILED: Please enter a valid integer.", Run("GameManager.Load x"));
        }

        [Fact]
        public void TheDayStartIsSavedAndTheConsoleSavesAndLoadsSlots()
        {
            NewGame();
            Run("DayManager.EndDay");
            Wait(1);
            Assert.True(PixelCrushers.SaveSystem.HasSavedGameInSlot(1));
            // The variable is set after slot 3 was written at the day's start and before slot 4 is
            // saved. Loading slot 3 must therefore read it as false, and loading slot 4 as true.
            Assert.Equal("A1/D2/SpokenToBunk: true", Run("Dialogue.SetVariable A1/D2/SpokenToBunk true"));
            Assert.Equal("Saved to 4", Run("GameManager.Save 4"));

            // Slot 3 was written when day 1.2 started.
            Assert.Equal("Loaded 3", Run("GameManager.Load 3"));
            Assert.Equal("Current Day: 1.2", Run("DayManager.GetDay"));
            Assert.Equal("false", Variable("A1/D2/SpokenToBunk"));
            Assert.Equal("Loaded 4", Run("GameManager.Load 4"));
            Assert.Equal("true", Variable("A1/D2/SpokenToBunk"));
        }

        [Fact]
        public void EndDayStartsTheNextDayOfTheChain()
        {
            NewGame();
            DayItem keycard = Object.FindObjectOfType<DayA1D1>()._keycard;
            // Day 1.1's keycard is active at first and must be switched off once the day ends.
            Assert.True(keycard.gameObject.activeSelf);

            Assert.Equal("Day ended.", Run("DayManager.EndDay"));
            Wait(0.5f);
            Assert.Equal("Current Day: 1.2", Run("DayManager.GetDay"));
            Assert.Equal("1", Variable("ZALBERIO_CurrentDayDisplay"));
            Assert.Equal("1", Object.FindObjectOfType<TitlecardDisplay>()._dayText.text);
            // The day change also reaches FMOD: the shared CurrentDay parameter becomes 1.2, day
            // 1.2's bank is loaded and day 1.1's bank is not.
            Assert.Equal(1.2f, StudioEventEmitter.sharedParameters[StudioEventEmitter.GetSharedParamIndex("CurrentDay")].value);
            Assert.True(RuntimeManager.HasBankLoaded("Day 1.2"));
            Assert.False(RuntimeManager.HasBankLoaded("Day 1.1"));
            Assert.False(keycard.gameObject.activeSelf);
        }

        [Fact]
        public void DayConsoleSetsTheDayShowsEventsAndMovesThePlayer()
        {
            NewGame();
            Assert.Equal("Loaded day 3.2", Run("DayManager.SetDay 3.2"));
            // Six seconds of waiting lets the new day load before it is queried.
            Wait(6);
            Assert.Equal("Current Day: 3.2", Run("DayManager.GetDay"));
            Assert.Equal("3.2", Variable("DayItem_WorldControl"));
            Assert.Equal("Setting Show Events to True", Run("Debug.ShowEvents true"));
            Assert.True(DayManager.showDebug);

            DayManager manager = Object.FindObjectOfType<DayManager>();
            foreach ((string place, Transform location) in new[]
            {
                ("Bar", manager._barLocation), ("Pool", manager._poolLocation), ("Lobby", manager._lobbyLocation),
                ("Concierge", manager._conciergeLocation), ("Villas", manager._villasLocation), ("Boardwalk", manager._boardwalkLocation),
                ("Terrace", manager._terraceLocation), ("Courtyard", manager._courtyardLocation),
            })
            {
                Assert.Equal("Move " + place, Run("Player.Move" + place));
                Vector3 at = PlayerProxy.motor.transform.position;
                // Only x and z are compared, within 0.1, because the motor's y is the capsule
                // centre above the ground rather than the location's own height.
                Assert.True(Vector2.Distance(new Vector2(at.x, at.z), new Vector2(location.position.x, location.position.z)) < 0.1f, place + " " + at);
            }
        }
    }
}
