// Stand-in for UnityEngine.PlayerPrefs: a real store in $GAME_PREFS_DIR/prefs.json (default ~/.local/share/resortgame).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_store;

        static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_PREFS_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "resortgame");
                return Path.Combine(dir, "prefs.json");
            }
        }

        static Store Data
        {
            get
            {
                if (s_store == null)
                {
                    string path = FilePath;
                    try
                    {
                        s_store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : null;
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
                    }
                    s_store = s_store ?? new Store();
                }
                return s_store;
            }
        }

        public static void Save()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(Data));
        }

        /// <summary>Drops the in-memory cache; the next call reloads from the file.</summary>
        internal static void Reset()
        {
            s_store = null;
        }

        public static bool HasKey(string key)
        {
            return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            s_store = new Store();
            Save();
        }

        /// <summary>
        /// Like DeleteKey and DeleteAll, each setter rewrites the whole file at once through Save.
        /// Unity keeps changes in memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            DeleteQuiet(key);
            Data.ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            DeleteQuiet(key);
            Data.floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            DeleteQuiet(key);
            Data.strings[key] = value;
            Save();
        }

        static void DeleteQuiet(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Data.floats.TryGetValue(key, out float v) ? v : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
        }
    }
}
