// Stand-in for the Dialogue System's QuestLog and QuestState: quest states kept as strings in the Lua table Quest (Quest["Name"].State).
using System.Collections.Generic;
using MoonSharp.Interpreter;

namespace PixelCrushers.DialogueSystem
{
    [System.Flags]
    public enum QuestState
    {
        Unassigned = 0x1,
        Active = 0x2,
        Success = 0x4,
        Failure = 0x8,
        Abandoned = 0x10,
        Grantable = 0x20,
        ReturnToNPC = 0x40
    }

    public static class QuestLog
    {
        /// <summary>The state of a quest; Unassigned for a quest never set.</summary>
        public static QuestState GetQuestState(string questName)
        {
            return StringToState(DialogueLua.GetTableField("Quest", questName, "State").asString);
        }

        public static void SetQuestState(string questName, QuestState state)
        {
            DialogueLua.SetTableField("Quest", questName, "State", StateToString(state));
        }

        /// <summary>The names of the quests whose state is one of the flags.</summary>
        public static string[] GetAllQuests(QuestState flags, bool sortByName = true)
        {
            var names = new List<string>();
            foreach (var pair in Lua.GetTable("Quest").Pairs)
            {
                if (pair.Value.Type != DataType.Table) continue;
                DynValue state = pair.Value.Table.Get("State");
                if ((StringToState(state.Type == DataType.String ? state.String : null) & flags) == 0) continue;
                DynValue name = pair.Value.Table.Get("Name");
                names.Add(name.Type == DataType.String ? name.String : pair.Key.ToPrintString());
            }
            if (sortByName) names.Sort(System.StringComparer.Ordinal);
            return names.ToArray();
        }

        static string StateToString(QuestState state)
        {
            switch (state)
            {
                case QuestState.Active: return "active";
                case QuestState.Success: return "success";
                case QuestState.Failure: return "failure";
                case QuestState.Abandoned: return "abandoned";
                case QuestState.Grantable: return "grantable";
                case QuestState.ReturnToNPC: return "returnToNPC";
                default: return "unassigned";
            }
        }

        static QuestState StringToState(string s)
        {
            switch (s)
            {
                case "active": return QuestState.Active;
                case "success":
                case "done": return QuestState.Success;
                case "failure": return QuestState.Failure;
                case "abandoned": return QuestState.Abandoned;
                case "grantable": return QuestState.Grantable;
                case "returnToNPC": return QuestState.ReturnToNPC;
                default: return QuestState.Unassigned;
            }
        }
    }
}
