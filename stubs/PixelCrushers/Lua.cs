// Stand-in for the Dialogue System's Lua layer (Lua.Run, Lua.Result, LuaTableWrapper): a real Lua state in MoonSharp holding Variable, Item, Actor and Quest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MoonSharp.Interpreter;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public static class Lua
    {
        public struct Result
        {
            internal DynValue value;

            internal Result(DynValue value)
            {
                this.value = value;
            }

            bool hasValue
            {
                get { return value != null && !value.IsNil(); }
            }

            /// <summary>The value as Lua's tostring gives it; "nil" for a missing value.</summary>
            public string asString
            {
                get
                {
                    if (value == null || value.IsNil()) return "nil";
                    if (value.Type == DataType.String) return value.String;
                    return value.ToPrintString();
                }
            }

            public bool asBool
            {
                get
                {
                    if (!hasValue) return false;
                    if (value.Type == DataType.Boolean) return value.Boolean;
                    return string.Equals(asString, "true", StringComparison.OrdinalIgnoreCase);
                }
            }

            public float asFloat
            {
                get
                {
                    if (!hasValue) return 0f;
                    if (value.Type == DataType.Number) return (float)value.Number;
                    float f;
                    return float.TryParse(asString, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
                }
            }

            public int asInt
            {
                get
                {
                    if (!hasValue) return 0;
                    if (value.Type == DataType.Number) return (int)value.Number;
                    int i;
                    if (int.TryParse(asString, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
                    double d;
                    return double.TryParse(asString, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
                }
            }

            public LuaTableWrapper AsTable
            {
                get { return new LuaTableWrapper(value != null && value.Type == DataType.Table ? value.Table : null); }
            }
        }

        static Script s_script;

        static Lua()
        {
            Engine.onReset.Add(() => s_script = null);
            StartMoonSharpQuietly();
        }

        /// <summary>The Lua state; made on first use with the dialogue database's starting values.</summary>
        internal static Script script
        {
            get
            {
                EnsureDatabase();
                return s_script;
            }
        }

        internal static void EnsureDatabase()
        {
            if (s_script == null) Initialize();
        }

        internal static Table GetTable(string name)
        {
            return script.Globals.Get(name).Table;
        }

        /// <summary>A new Lua state holding the dialogue database's starting values.</summary>
        static void Initialize()
        {
            s_script = new Script(CoreModules.Preset_SoftSandbox);
            LoadDatabase();
        }

        /// <summary>Empty Variable, Item, Actor and Quest tables, then Data/Dialogue.lua run over them.</summary>
        internal static void LoadDatabase()
        {
            EnsureDatabase();
            foreach (string name in new[] { "Variable", "Item", "Actor", "Quest" })
            {
                s_script.Globals[name] = new Table(s_script);
            }
            // Starting values come from a Lua file beside the program in this stub. The Dialogue
            // System instead loads them from the dialogue database asset that its Dialogue Manager
            // is given.
            string path = Path.Combine(AppContext.BaseDirectory, "Data", "Dialogue.lua");
            if (File.Exists(path))
            {
                Run(File.ReadAllText(path));
            }
            else
            {
                Debug.LogWarning("Dialogue System: no dialogue database at " + path);
            }
        }

        /// <summary>
        /// MoonSharp takes these stand-ins' UnityEngine types for Unity and prints an error when its Unity
        /// script loader finds no Unity assets (scripts here come from strings): start it with output muted.
        /// </summary>
        static void StartMoonSharpQuietly()
        {
            TextWriter output = Console.Out;
            Console.SetOut(TextWriter.Null);
            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Script).TypeHandle);
            }
            finally
            {
                Console.SetOut(output);
            }
        }

        public static Result Run(string luaCode, bool debug = false)
        {
            if (debug) Debug.Log("Dialogue System: Lua(" + luaCode + ")");
            try
            {
                return new Result(script.DoString(luaCode));
            }
            catch (InterpreterException e)
            {
                Debug.LogError("Dialogue System: Lua code '" + luaCode + "' threw exception '" + e.DecoratedMessage + "'");
                return new Result(DynValue.Nil);
            }
        }
    }

    /// <summary>A read-only view of a Lua table (string keys).</summary>
    public class LuaTableWrapper
    {
        readonly Table m_table;

        internal LuaTableWrapper(Table table)
        {
            m_table = table;
        }

        public IEnumerable<string> Keys
        {
            get
            {
                var keys = new List<string>();
                if (m_table == null) return keys;
                foreach (var pair in m_table.Pairs)
                {
                    keys.Add(pair.Key.Type == DataType.String ? pair.Key.String : pair.Key.ToPrintString());
                }
                return keys;
            }
        }

        public object this[string key]
        {
            get
            {
                if (m_table == null) return null;
                DynValue v = m_table.Get(key);
                switch (v.Type)
                {
                    case DataType.String: return v.String;
                    case DataType.Number: return v.Number;
                    case DataType.Boolean: return v.Boolean;
                    case DataType.Table: return new LuaTableWrapper(v.Table);
                    case DataType.Nil:
                    case DataType.Void: return null;
                    default: return v.ToPrintString();
                }
            }
        }
    }
}
