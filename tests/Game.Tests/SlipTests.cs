using AM.GameManagement;
using AM.DaySystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Plain slips (issue 9) that no job's test passes through, one group per class they live in.
    /// </summary>
    public class SlipTests : GameTest
    {
        // GameManager (F20): with a single shader pack the warm-up must still fill the dials.
        [Fact]
        public void GameManagerFillsTheDialsWithOneShaderPack()
        {
            GameManager gm = Object.FindObjectOfType<GameManager>();
            gm._shaderVariantPacks = new[] { new ShaderVariantCollection() };
            ToTitleMenu();
            Run("click New Game");
            WaitUntil(() => GameManager.gamePlaying && DayManager.managerLoaded);

            Assert.Equal(1f, gm._loadingDialA.fillAmount);
            Assert.Equal(1f, gm._loadingDialB.fillAmount);
        }

        // DialogueDebug (F25, E2): the documented lower-case quest states, and the item replies
        // show the value set.
        [Fact]
        public void DialogueDebugTakesLowerCaseStatesAndPrintsItemValues()
        {
            Assert.Equal("Set to Active", Run("Dialogue.SetQuest A3/D2/HaroldWantsBetty active"));
            Assert.Equal("Active", Run("Dialogue.GetQuest A3/D2/HaroldWantsBetty"));
            Assert.Equal("Set to Success", Run("Dialogue.SetQuest A3/D2/HaroldWantsBetty success"));

            Assert.Equal("Set Screwdriver collected field to true", Run("Dialogue.SetItemCollected Screwdriver true"));
            Assert.Equal("Set Screwdriver consumed field to false", Run("Dialogue.SetItemConsumed Screwdriver false"));
        }
    }
}
