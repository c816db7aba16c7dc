using System.Linq;
using AM.DaySystem;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NpcTests : GameTest
    {
        static DayItemNPC Npc(string name)
        {
            return Object.FindObjectsOfType<DayItemNPC>().Single(n => n.name == name);
        }

        /// <summary>
        /// Job 35: day 1.2 places its NPCs with their conversations; Harold looks at the player, Betty
        /// may not; talking to Bunk freezes the player, turns the view to him, and the end of the
        /// conversation unfreezes the player.
        /// </summary>
        [Fact]
        public void TalkingToAnNpcFreezesThePlayerUntilTheConversationEnds()
        {
            StartDay("1.2");
            DayItemNPC harold = Npc("_harold");
            DayItemNPC bunk = Npc("_bunk");
            Assert.Equal(new Vector3(2, 0, 2.5f), bunk.transform.position);
            Assert.Equal(PlayerProxy.camera.transform.position, harold._animator.lookAtPosition);
            Assert.True(harold._animator.lookAtWeight > 0.9f);
            Assert.Equal(0, Npc("_betty")._animator.lookAtWeight);

            Run("hold D 1.33"); // beside Bunk, then up to him
            Run("hold W 1");
            Run("mouse 0");
            Assert.True(DialogueManager.isConversationActive);
            Assert.Equal("_bunkConversation", DialogueManager.lastConversationStarted);
            Assert.True(PlayerProxy.motor.freeze);
            Wait(0.5f);
            Transform view = PlayerProxy.camera.transform;
            Assert.True(Vector3.Angle(view.forward, bunk.conversationFocus.position - view.position) < 1);

            Run("key Return");
            Assert.False(DialogueManager.isConversationActive);
            Assert.False(PlayerProxy.motor.freeze);
            Assert.Empty(errors);
        }
    }
}
