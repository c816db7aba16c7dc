// Stand-in for PixelCrushers' SaveSystem: save slots in PlayerPrefs holding the Lua tables Variable, Item, Actor and Quest as a Lua chunk.
using System.Globalization;
using System.Text;
using MoonSharp.Interpreter;
using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace PixelCrushers
{
    public class SaveSystem : MonoBehaviour
    {
        static readonly string[] Tables = { "Variable", "Item", "Actor", "Quest" };

        /// <summary>Kept for the callers; no scene is saved or loaded here.</summary>
        public static bool saveCurrentScene { get; set; } = true;

        static string Key(int slotNumber)
        {
            return "Save" + slotNumber;
        }

        public static bool HasSavedGameInSlot(int slotNumber)
        {
            return PlayerPrefs.HasKey(Key(slotNumber));
        }

        public static void SaveToSlot(int slotNumber)
        {
            // This stub stores the Lua chunk itself under the slot's key. The real SaveSystem
            // stores a SavedGameData, gathered from its Saver components, through its data
            // serializer and storer components.
            PlayerPrefs.SetString(Key(slotNumber), GetSaveData());
            PlayerPrefs.Save();
        }

        /// <summary>Restores the slot's Lua state at once: the database's starting values, then the saved ones.</summary>
        public static void LoadFromSlot(int slotNumber)
        {
            if (!HasSavedGameInSlot(slotNumber))
            {
                Debug.LogWarning("Save System: LoadFromSlot(" + slotNumber + ") can't find saved game data.");
                return;
            }
            Lua.LoadDatabase();
            Lua.Run(PlayerPrefs.GetString(Key(slotNumber)));
        }

        /// <summary>Lua assignments, one per value: Variable["k"] = v; Item["x"]["f"] = v (element made if missing).</summary>
        static string GetSaveData()
        {
            var sb = new StringBuilder();
            foreach (string table in Tables)
            {
                foreach (var pair in Lua.GetTable(table).Pairs)
                {
                    string key = LuaKey(pair.Key);
                    if (key == null) continue;
                    string path = table + key;
                    if (pair.Value.Type == DataType.Table && table != "Variable")
                    {
                        sb.Append(path).Append(" = ").Append(path).Append(" or {}\n");
                        foreach (var field in pair.Value.Table.Pairs)
                        {
                            string fieldKey = LuaKey(field.Key);
                            string value = LuaValue(field.Value);
                            if (fieldKey == null || value == null) continue;
                            sb.Append(path).Append(fieldKey).Append(" = ").Append(value).Append('\n');
                        }
                    }
                    else
                    {
                        string value = LuaValue(pair.Value);
                        if (value != null) sb.Append(path).Append(" = ").Append(value).Append('\n');
                    }
                }
            }
            return sb.ToString();
        }

        static string LuaKey(DynValue key)
        {
            string k = LuaValue(key);
            return k == null ? null : "[" + k + "]";
        }

        /// <summary>A value as Lua source; null for what a save can't hold (functions and the like).</summary>
        static string LuaValue(DynValue v)
        {
            switch (v.Type)
            {
                case DataType.String:
                    return Quote(v.String);
                case DataType.Boolean:
                    return v.Boolean ? "true" : "false";
                case DataType.Number:
                    if (double.IsNaN(v.Number)) return "(0/0)";
                    if (double.IsInfinity(v.Number)) return v.Number > 0 ? "(1/0)" : "(-1/0)";
                    return v.Number.ToString("R", CultureInfo.InvariantCulture);
                case DataType.Table:
                    var sb = new StringBuilder("{");
                    foreach (var pair in v.Table.Pairs)
                    {
                        string key = LuaKey(pair.Key);
                        string value = LuaValue(pair.Value);
                        if (key != null && value != null) sb.Append(key).Append(" = ").Append(value).Append(", ");
                    }
                    return sb.Append('}').ToString();
                default:
                    return null;
            }
        }

        static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    default:
                        if (c < ' ') sb.Append('\\').Append(((int)c).ToString("000", CultureInfo.InvariantCulture));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }
}
