// Stand-in for Unity's PlayerPrefs: a JSON file (KLONDIKE_PREFS, default ~/.klondike/playerprefs.json), read once, written on every change.
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static JsonObject _prefs;
        private static string _path;

        private static JsonObject Prefs
        {
            get
            {
                if (_prefs == null)
                {
                    _path = Environment.GetEnvironmentVariable("KLONDIKE_PREFS");
                    if (string.IsNullOrEmpty(_path))
                    {
                        _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".klondike", "playerprefs.json");
                    }
                    _path = Path.GetFullPath(_path);
                    _prefs = File.Exists(_path) ? JsonNode.Parse(File.ReadAllText(_path)).AsObject() : new JsonObject();
                }
                return _prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Prefs[key] is JsonValue v && v.TryGetValue(out int value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Prefs[key] is JsonValue v && v.TryGetValue(out float value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Prefs[key] is JsonValue v && v.TryGetValue(out string value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, JsonValue.Create(value));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, JsonValue.Create(value));
        }

        public static void SetString(string key, string value)
        {
            Set(key, JsonValue.Create(value));
        }

        public static bool HasKey(string key)
        {
            return Prefs.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }

        public static void Save()
        {
            string json = Prefs.ToJsonString();
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, json);
        }

        // Forgets the in-memory copy: the next use reads the path and the file again.
        internal static void DropCache()
        {
            _prefs = null;
        }

        /// <summary>
        /// Every set, like DeleteAll, rewrites the whole file at once, while Unity keeps changes in
        /// memory until Save is called or the application quits normally.
        /// </summary>
        private static void Set(string key, JsonNode value)
        {
            Prefs[key] = value;
            Save();
        }
    }
}
