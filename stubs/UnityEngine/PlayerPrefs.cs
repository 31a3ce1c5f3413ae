// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): kept in a JSON file named by UNITY_PLAYERPREFS (default PlayerPrefs.json in the working folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only ints and strings are held; Unity's PlayerPrefs also has SetFloat, GetFloat, HasKey,
    /// DeleteKey and getters that take a default value.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly object _lock = new object();
        private static Dictionary<string, int> _ints;
        private static Dictionary<string, string> _strings;

        private class Store
        {
            public Dictionary<string, int> ints { get; set; }
            public Dictionary<string, string> strings { get; set; }
        }

        private static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return string.IsNullOrEmpty(path) ? "PlayerPrefs.json" : path;
            }
        }

        // Read on first use and on EngineLoop.Reset.
        internal static void Reload()
        {
            lock (_lock)
            {
                Store store = null;
                if (File.Exists(FilePath))
                {
                    store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath));
                }
                _ints = store != null && store.ints != null ? store.ints : new Dictionary<string, int>();
                _strings = store != null && store.strings != null ? store.strings : new Dictionary<string, string>();
            }
        }

        private static void EnsureLoaded()
        {
            if (_ints == null)
            {
                Reload();
            }
        }

        public static void Save()
        {
            lock (_lock)
            {
                EnsureLoaded();
                Store store = new Store();
                store.ints = _ints;
                store.strings = _strings;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
            }
        }

        private static void Remove(string key)
        {
            _ints.Remove(key);
            _strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            lock (_lock)
            {
                EnsureLoaded();
                Remove(key);
                _ints[key] = value;
                // Each set writes the whole file at once, unlike Unity, which keeps changes in
                // memory until Save is called or the application quits.
                Save();
            }
        }

        public static void SetString(string key, string value)
        {
            lock (_lock)
            {
                EnsureLoaded();
                Remove(key);
                _strings[key] = value;
                Save();
            }
        }

        public static int GetInt(string key)
        {
            lock (_lock)
            {
                EnsureLoaded();
                int value;
                return _ints.TryGetValue(key, out value) ? value : 0;
            }
        }

        public static string GetString(string key)
        {
            lock (_lock)
            {
                EnsureLoaded();
                string value;
                return _strings.TryGetValue(key, out value) ? value : "";
            }
        }

        public static void DeleteAll()
        {
            lock (_lock)
            {
                EnsureLoaded();
                _ints.Clear();
                _strings.Clear();
                Save();
            }
        }
    }
}
