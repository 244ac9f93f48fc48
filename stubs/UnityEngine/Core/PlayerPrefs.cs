// Stand-in for UnityEngine.PlayerPrefs (Unity engine): key/value settings kept in <persistentDataPath>/PlayerPrefs.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// The lock lets any thread call these methods, while Unity allows PlayerPrefs only on the
        /// main thread.
        /// </summary>
        private static readonly object _lock = new object();
        private static Dictionary<string, object> _values;
        private static string _loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        // Loads the file again whenever the persistent path has changed.
        private static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (_values == null || _loadedFrom != path)
                {
                    _loadedFrom = path;
                    _values = new Dictionary<string, object>();
                    if (File.Exists(path))
                    {
                        try
                        {
                            JObject o = JObject.Parse(File.ReadAllText(path));
                            foreach (KeyValuePair<string, JToken> p in o)
                            {
                                switch (p.Value.Type)
                                {
                                    case JTokenType.Integer:
                                        _values[p.Key] = p.Value.Value<int>();
                                        break;
                                    case JTokenType.Float:
                                        _values[p.Key] = p.Value.Value<float>();
                                        break;
                                    default:
                                        _values[p.Key] = p.Value.ToString();
                                        break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message);
                        }
                    }
                }
                return _values;
            }
        }

        private static void Write()
        {
            JObject o = new JObject();
            foreach (KeyValuePair<string, object> p in _values)
            {
                if (p.Value is int)
                {
                    o[p.Key] = (int)p.Value;
                }
                else if (p.Value is float)
                {
                    o[p.Key] = new JValue((double)(float)p.Value);
                }
                else
                {
                    o[p.Key] = (string)p.Value;
                }
            }
            File.WriteAllText(_loadedFrom, o.ToString(Formatting.Indented));
        }

        private static void Set(string key, object value)
        {
            lock (_lock)
            {
                Values[key] = value;
                // Unity would keep this change in memory and write it to disk only on Save or on
                // application quit.
                Write();
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                object v;
                return key != null && Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
            }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static bool HasKey(string key)
        {
            lock (_lock)
            {
                return key != null && Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (_lock)
            {
                if (key != null && Values.Remove(key))
                {
                    Write();
                }
            }
        }

        public static void DeleteAll()
        {
            lock (_lock)
            {
                Values.Clear();
                Write();
            }
        }

        // Values are written on every change; Save makes sure the file exists.
        public static void Save()
        {
            lock (_lock)
            {
                Dictionary<string, object> v = Values;
                Write();
            }
        }

        // Drops the in-memory copy (Engine.Reset); the next access reads the file again.
        internal static void Forget()
        {
            lock (_lock)
            {
                _values = null;
                _loadedFrom = null;
            }
        }
    }
}
