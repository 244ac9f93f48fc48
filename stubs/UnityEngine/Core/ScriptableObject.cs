// Stand-in for UnityEngine.ScriptableObject and Resources (Unity engine): data assets, CreateInstance, Resources.Load from JSON.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine.Internal;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            return Create(type, null);
        }

        // Makes the instance, applies the serializer rule, fills fields from asset JSON if given, then Awake and OnEnable.
        internal static ScriptableObject Create(Type type, JObject fields)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + type + " couldn't be created because it is not a non-abstract ScriptableObject type.");
                return null;
            }
            ScriptableObject so = (ScriptableObject)Serialization.CreateInstance(type);
            Serialization.ApplyDefaults(so, null, 0);
            if (fields != null)
            {
                Serialization.Populate(so, fields, null);
                Serialization.ApplyDefaults(so, null, 0);
            }
            LifecycleMethods m = LifecycleMethods.Of(type);
            Runtime.Call(so, m.Awake);
            Runtime.Call(so, m.OnEnable);
            return so;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        // Reads <AppContext.BaseDirectory>/Resources/<path>.json: a ScriptableObject's (or other asset's) fields, or a prefab tree.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || systemTypeInstance == null)
            {
                return null;
            }
            string key = path.Replace('\\', '/').Trim('/');
            Object asset;
            if (!_cache.TryGetValue(key, out asset) || asset == null)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", key + ".json");
                if (!File.Exists(file))
                {
                    return null;
                }
                JObject json;
                try
                {
                    json = JObject.Parse(File.ReadAllText(file));
                }
                catch (Exception e)
                {
                    Debug.LogError("Resources.Load: cannot read " + file + ": " + e.Message);
                    return null;
                }
                string name = Path.GetFileName(key);
                if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
                {
                    asset = ScriptableObject.Create(systemTypeInstance, json);
                    if (asset == null)
                    {
                        return null;
                    }
                    asset.name = name;
                }
                else if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject)
                    || typeof(Component).IsAssignableFrom(systemTypeInstance) || systemTypeInstance.IsInterface)
                {
                    asset = PrefabLoader.FromJson(json, name);
                }
                else if (typeof(Object).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract)
                {
                    asset = Serialization.ReadAsset(json, systemTypeInstance, null);
                    asset.name = name;
                }
                else
                {
                    return null;
                }
                _cache[key] = asset;
            }
            if (systemTypeInstance.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                return go.GetComponent(systemTypeInstance);
            }
            return null;
        }

        internal static void ClearCache()
        {
            _cache.Clear();
        }
    }
}
