// Stand-in for Unity's UnityEngine.PlayerPrefs: key/value settings kept in prefs.json under
// Application.persistentDataPath (read lazily, written on each Set and on Save).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Lacks Unity's GetFloat, SetFloat, DeleteKey and DeleteAll. Unity writes to disk on Save or
    /// on quitting, but here every Set rewrites the whole file through a temporary file.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly object Sync = new object();
        private static Dictionary<string, object> _values;
        private static string _loadedDir;

        private static string FilePath(string dir) => Path.Combine(dir, "prefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                string dir = Application.persistentDataPath;
                if (_values == null || dir != _loadedDir) Load(dir);
                return _values;
            }
        }

        private static void Load(string dir)
        {
            _loadedDir = dir;
            _values = new Dictionary<string, object>();
            string path = FilePath(dir);
            if (!File.Exists(path)) return;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    JsonElement v = p.Value;
                    if (v.ValueKind == JsonValueKind.String) _values[p.Name] = v.GetString();
                    else if (v.ValueKind == JsonValueKind.Number)
                        _values[p.Name] = v.TryGetInt32(out int i) ? i : (object)v.GetSingle();
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
        }

        /// <summary>Forgets the loaded values; the next call rereads the file (EngineLoop.Reset).</summary>
        internal static void Invalidate()
        {
            lock (Sync)
            {
                _values = null;
                _loadedDir = null;
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue)
        {
            lock (Sync) return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static string GetString(string key) => GetString(key, string.Empty);

        public static string GetString(string key, string defaultValue)
        {
            lock (Sync) return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            lock (Sync) return Values.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            lock (Sync)
            {
                Values[key] = value;
                Write();
            }
        }

        public static void SetString(string key, string value)
        {
            lock (Sync)
            {
                Values[key] = value ?? string.Empty;
                Write();
            }
        }

        public static void Save()
        {
            lock (Sync) Write();
        }

        private static void Write()
        {
            Dictionary<string, object> values = Values;
            string path = FilePath(_loadedDir);
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, path, true);
        }
    }
}
