using UnityEngine;
using UnityEngine.UI;
using PixelCrushers.DialogueSystem;

namespace AM
{
    public static class DialogueHooks
    {
        /// <summary>
        /// Thin wrapper so callers need no reference to the dialogue system's QuestLog.
        /// </summary>
        public static QuestState FetchQuestState(string questName)
        {
            return QuestLog.GetQuestState(questName);
        }
    }
}
