// Stands in for the engine's PlayerPrefs: real key/value storage kept in memory, written by Save
// to playerprefs.json in EngineHost.PrefsFolder and read at first use and at EngineHost.Reset.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        static Store s_store;

        static string FilePath { get { return Path.Combine(EngineHost.PrefsFolder, "playerprefs.json"); } }

        static Store Data
        {
            get
            {
                if (s_store == null)
                    Reload();
                return s_store;
            }
        }

        internal static void Reload()
        {
            s_store = new Store();
            if (!File.Exists(FilePath))
                return;
            try
            {
                s_store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), s_json) ?? new Store();
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs: unreadable " + FilePath + " (" + e.Message + "), starting empty");
            }
        }

        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            Data.Ints[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            DeleteKey(key);
            Data.Floats[key] = value;
        }

        public static void SetString(string key, string value)
        {
            DeleteKey(key);
            Data.Strings[key] = value ?? string.Empty;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            int v;
            return Data.Ints.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            float v;
            return Data.Floats.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue)
        {
            string v;
            return Data.Strings.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
            Data.Strings.Remove(key);
        }

        public static void DeleteAll() { s_store = new Store(); }

        /// <summary>
        /// Only this call writes the file, so values set without a later Save are lost at the next
        /// Reload; Unity also writes preferences to disk when the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(EngineHost.PrefsFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, s_json));
        }
    }
}
