// Stand-in for the Dialogue System's DialogueLua: variables and item fields in the Lua tables Variable and Item, keys with spaces and hyphens as underscores.
using MoonSharp.Interpreter;

namespace PixelCrushers.DialogueSystem
{
    public static class DialogueLua
    {
        /// <summary>The Lua table key for a name: spaces and hyphens become underscores.</summary>
        internal static string StringToTableIndex(string s)
        {
            if (string.IsNullOrEmpty(s)) return string.Empty;
            return s.Replace(' ', '_').Replace('-', '_');
        }

        public static bool DoesVariableExist(string variable)
        {
            return !Lua.GetTable("Variable").Get(StringToTableIndex(variable)).IsNil();
        }

        public static Lua.Result GetVariable(string variable)
        {
            return new Lua.Result(Lua.GetTable("Variable").Get(StringToTableIndex(variable)));
        }

        public static void SetVariable(string variable, object value)
        {
            Lua.GetTable("Variable")[StringToTableIndex(variable)] = ToLua(value);
        }

        public static Lua.Result GetItemField(string item, string field)
        {
            return GetTableField("Item", item, field);
        }

        public static void SetItemField(string item, string field, object value)
        {
            SetTableField("Item", item, field, value);
        }

        internal static Lua.Result GetTableField(string table, string element, string field)
        {
            DynValue record = Lua.GetTable(table).Get(StringToTableIndex(element));
            if (record.Type != DataType.Table) return new Lua.Result(DynValue.Nil);
            return new Lua.Result(record.Table.Get(StringToTableIndex(field)));
        }

        /// <summary>Sets a field, making the element (with its Name) if the table has none.</summary>
        internal static void SetTableField(string table, string element, string field, object value)
        {
            Table t = Lua.GetTable(table);
            string key = StringToTableIndex(element);
            DynValue record = t.Get(key);
            if (record.Type != DataType.Table)
            {
                record = DynValue.NewTable(Lua.script);
                record.Table["Name"] = element;
                t[key] = record;
            }
            record.Table[StringToTableIndex(field)] = ToLua(value);
        }

        static DynValue ToLua(object value)
        {
            if (value == null) return DynValue.Nil;
            if (value is string) return DynValue.NewString((string)value);
            if (value is bool) return DynValue.NewBoolean((bool)value);
            if (value is int || value is float || value is double || value is long)
            {
                return DynValue.NewNumber(System.Convert.ToDouble(value));
            }
            return DynValue.NewString(value.ToString());
        }
    }
}
