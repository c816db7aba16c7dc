using Xunit;

namespace Game.Tests
{
    public class SavesTests : GameTest
    {
        [Fact]
        public void ConsoleSaveAndLoadRefuseANonNumber()
        {
            Assert.Equal("SAVE FAILED: Please enter a valid integer.", Run("GameManager.Save x"));
            Assert.Equal("LOAD FAILED: Please enter a valid integer.", Run("GameManager.Load x"));
        }
    }
}
