// Stand-in for the engine's PlayerPrefs: a string/int/float store kept in a JSON file (environment variable PLAYERPREFS_PATH, default playerprefs.json in the current directory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> ints;
        private static Dictionary<string, float> floats;
        private static Dictionary<string, string> strings;

        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; }
            public Dictionary<string, float> floats { get; set; }
            public Dictionary<string, string> strings { get; set; }
        }

        /// <summary>The file the store is kept in.</summary>
        public static string FilePath =>
            Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is { Length: > 0 } p ? p : Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.json");

        private static void EnsureLoaded()
        {
            if (ints != null) return;
            ints = new Dictionary<string, int>();
            floats = new Dictionary<string, float>();
            strings = new Dictionary<string, string>();
            var path = FilePath;
            if (!File.Exists(path)) return;
            try
            {
                // If the file isn't valid JSON, a warning is logged and the store starts empty,
                // and a later Save overwrites that file.
                var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path));
                if (store?.ints != null) ints = store.ints;
                if (store?.floats != null) floats = store.floats;
                if (store?.strings != null) strings = store.strings;
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs: " + path + " is not readable, starting empty (" + e.Message + ")");
            }
        }

        /// <summary>
        /// Stub-only: this drops the loaded store, so the next call reads the file again and any
        /// change not yet saved is lost.
        /// </summary>
        internal static void Reset() => ints = null;

        private static void Remove(string key)
        {
            ints.Remove(key);
            floats.Remove(key);
            strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            EnsureLoaded();
            Remove(key);
            ints[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            EnsureLoaded();
            Remove(key);
            floats[key] = value;
        }

        public static void SetString(string key, string value)
        {
            EnsureLoaded();
            Remove(key);
            strings[key] = value ?? "";
        }

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue)
        {
            EnsureLoaded();
            return ints.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static float GetFloat(string key, float defaultValue)
        {
            EnsureLoaded();
            return floats.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue)
        {
            EnsureLoaded();
            return strings.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static bool HasKey(string key)
        {
            EnsureLoaded();
            return ints.ContainsKey(key) || floats.ContainsKey(key) || strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            EnsureLoaded();
            Remove(key);
        }

        public static void DeleteAll()
        {
            EnsureLoaded();
            ints.Clear();
            floats.Clear();
            strings.Clear();
        }

        /// <summary>Writes the store to its file (also done by Application.Quit).</summary>
        public static void Save()
        {
            EnsureLoaded();
            var path = FilePath;
            // Save creates the file's folder if needed and rewrites the whole store as indented
            // JSON each time.
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            var json = JsonSerializer.Serialize(new Store { ints = ints, floats = floats, strings = strings }, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(path, json);
        }
    }
}
