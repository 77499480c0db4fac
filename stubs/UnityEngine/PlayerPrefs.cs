// Stand-in for the Unity engine: PlayerPrefs — int and string values by key, kept in
// Application.persistentDataPath/playerprefs.json (written on every change).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only int and string values are kept here; Unity's PlayerPrefs also has SetFloat, GetFloat
    /// and DeleteAll.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly object s_lock = new object();
        static Dictionary<string, string[]> s_values; // key -> [type, value]

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, string[]> Values
        {
            get
            {
                if (s_values == null)
                    s_values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string[]>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string[]>()
                        : new Dictionary<string, string[]>();
                return s_values;
            }
        }

        static void Set(string key, string type, string value)
        {
            lock (s_lock) { Values[key] = new[] { type, value }; Save(); }
        }

        static string Get(string key, string type)
        {
            lock (s_lock) return Values.TryGetValue(key, out var v) && v[0] == type ? v[1] : null;
        }

        public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "string", value);

        public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") => Get(key, "string") ?? defaultValue;

        public static bool HasKey(string key) { lock (s_lock) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_lock) { if (Values.Remove(key)) Save(); } }

        public static void Save()
        {
            lock (s_lock) File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        // Forget the values read; they are read again from the file (of the current persistentDataPath) when next asked.
        internal static void Reset() { lock (s_lock) s_values = null; }
    }
}
