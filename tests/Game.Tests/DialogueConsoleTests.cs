/*
 * Checks the replies of the Dialogue, Events and Settings console commands against the Dialogue
 * System's Lua variables, its quest log and the save slots. Commands that return one value are
 * compared by their reply. Listing commands write their lines to the console log and reply
 * "[END]", so Logged clears the log first and then reads it. These tests never call NewGame.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The dialogue, quest, settings and event-logging console commands.</summary>
    public class DialogueConsoleTests : GameTest
    {
        /// <summary>
        /// Clears the shared console log first, so the returned text holds only this command's
        /// output.
        /// </summary>
        static string Logged(string line)
        {
            ConsoleLog.Instance.log = string.Empty;
            Assert.Equal("[END]", Run(line));
            return ConsoleLog.Instance.log;
        }

        [Fact]
        public void VariablesAreReadSearchedAndWritten()
        {
            Assert.Equal("ZALBERIO_CurrentDay: 1.1", Run("Dialogue.GetVariable ZALBERIO_CurrentDay"));
            // An unknown name gives "<name> not found." for both reading and writing.
            Assert.Equal("No Such Thing not found.", Run("Dialogue.GetVariable No Such Thing"));
            Assert.Equal("A1/D1/SpokenToBunk: yes", Run("Dialogue.SetVariable A1/D1/SpokenToBunk yes"));
            Assert.Equal("nothing not found.", Run("Dialogue.SetVariable nothing 1"));
            Assert.Equal("yes", DialogueLua.GetVariable("A1/D1/SpokenToBunk").asString);
            Assert.Equal("A1/D1/SpokenToBunk: yes", Run("Dialogue.LogVariable A1/D1/SpokenToBunk"));

            // The filter A1/D1 lists the A1/D1 variables, including the value just written, and
            // none from A1/D2.
            string found = Logged("Dialogue.GetVariables A1/D1");
            Assert.Contains("A1/D1/SpokenToBunk: yes", found);
            Assert.Contains("A1/D1/SpokenToCouple", found);
            Assert.DoesNotContain("A1/D2", found);
        }

        [Fact]
        public void QuestsAreReadListedAndSet()
        {
            Assert.Equal("Unassigned", Run("Dialogue.GetQuest A3/D2/BunkParty1"));
            Assert.Equal("Set to Active", Run("Dialogue.SetQuest A3/D2/BunkParty1 active"));
            // An unknown state word such as "someday" is set as Unassigned rather than refused.
            Assert.Equal("Set to Unassigned", Run("Dialogue.SetQuest A3/D2/BunkParty2 someday"));
            Assert.Equal(QuestState.Active, QuestLog.GetQuestState("A3/D2/BunkParty1"));

            string found = Logged("Dialogue.GetQuests A3/D2");
            Assert.Contains("A3/D2/BunkParty1: Active", found);
            Assert.Contains("A3/D2/HaroldWantsBetty: Unassigned", found);
            Assert.DoesNotContain("A3/D3", found);
            // AllQuests lists quests from every day, while AllActiveQuests lists exactly the one
            // quest set to Active earlier in this test.
            Assert.Contains("A3/D3/HaroldSauna: Unassigned", Logged("Dialogue.AllQuests"));
            Assert.Equal("A3/D2/BunkParty1: Active", Logged("Dialogue.AllActiveQuests").Trim());
        }

        [Fact]
        public void ItemsSettingsAndEventLoggingAreSet()
        {
            // SetItemCollected accepts lowercase "true", while SetItemConsumed refuses capitalised
            // "True" with its help text, so Consumed stays false.
            Assert.Equal("Set _keyInventoryItemVariable collected field to true", Run("Dialogue.SetItemCollected _keyInventoryItemVariable true"));
            Assert.Equal("Please use \"True\" or \"False\" when setting an item bool", Run("Dialogue.SetItemConsumed _keyInventoryItemVariable True"));
            Assert.Equal("Item _keyInventoryItemVariable: Collected: true, Consumed: false", Run("Dialogue.GetItem _keyInventoryItemVariable"));

            // Events.SetLogging accepts "TRUE" and answers "True", but refuses "on".
            Assert.Equal("Set Event logging to True", Run("Events.SetLogging TRUE"));
            Assert.True(AM.EventBridge.logEvents);
            Assert.Equal("Please send true or false parameter.", Run("Events.SetLogging on"));

            // Saves to slot 4 so that DeleteAll can be seen to remove it: afterwards the save
            // system reports no game in that slot.
            Run("GameManager.Save 4");
            Assert.Equal("Deleted all player prefs.", Run("Settings.DeleteAll"));
            Assert.False(PixelCrushers.SaveSystem.HasSavedGameInSlot(4));
        }
    }
}
