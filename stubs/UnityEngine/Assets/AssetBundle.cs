// Stand-in for UnityEngine.AssetBundle, AssetBundleCreateRequest and AssetBundleRequest (Unity engine): a bundle is UTF-8 JSON {"assets": {"<name>": <prefab tree>}}, its prefabs built by PrefabLoader.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine.Internal;

namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }

        public Object[] allAssets { get; internal set; } = new Object[0];
    }

    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> _loaded = new List<AssetBundle>();
        private static readonly List<KeyValuePair<int, Action>> _pending = new List<KeyValuePair<int, Action>>();

        private readonly Dictionary<string, JObject> _trees = new Dictionary<string, JObject>();
        private readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

        static AssetBundle()
        {
            Engine.OnFrame += RunPending;
            Engine.OnReset += () =>
            {
                _pending.Clear();
                _loaded.Clear();
            };
        }

        private AssetBundle()
        {
        }

        // Finished on a later frame, as Unity's async loads are.
        private static void Later(Action finish)
        {
            _pending.Add(new KeyValuePair<int, Action>(Engine.InFrame ? Engine.Frame : Engine.Frame + 1, finish));
        }

        private static void RunPending()
        {
            foreach (KeyValuePair<int, Action> item in _pending.ToArray())
            {
                if (Engine.Frame > item.Key)
                {
                    _pending.Remove(item);
                    item.Value();
                }
            }
        }

        // Null (with an error, as for a corrupt bundle) when the bytes are not a bundle's JSON.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null)
            {
                throw new ArgumentNullException("binary");
            }
            JObject assets;
            try
            {
                string json = Encoding.UTF8.GetString(binary).TrimStart('\uFEFF');
                assets = JObject.Parse(json)["assets"] as JObject;
            }
            catch (Exception)
            {
                assets = null;
            }
            if (assets == null)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
            // Loading the same bytes twice gives a second bundle in this stub, whereas Unity logs
            // an error and returns null for a bundle whose contents are already loaded.
            AssetBundle bundle = new AssetBundle { name = "Memory" };
            foreach (JProperty property in assets.Properties())
            {
                if (property.Value is JObject)
                {
                    bundle._trees[property.Name] = (JObject)property.Value;
                }
            }
            _loaded.Add(bundle);
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            if (binary == null)
            {
                throw new ArgumentNullException("binary");
            }
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            Later(() =>
            {
                request.assetBundle = LoadFromMemory(binary);
                request.SetDone();
            });
            return request;
        }

        public string[] GetAllAssetNames()
        {
            // Names come back exactly as the JSON keys are written, whereas Unity returns
            // lower-case asset paths.
            return _trees.Keys.ToArray();
        }

        private string FindName(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (_trees.ContainsKey(name))
            {
                return name;
            }
            return _trees.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase))
                ?? _trees.Keys.FirstOrDefault(k => string.Equals(System.IO.Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase));
        }

        // The prefab (an inactive template) of that name, or its component of type T; null when absent.
        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (_trees.Count == 0 && !_loaded.Contains(this))
            {
                Debug.LogError("AssetBundle has been unloaded.");
                return null;
            }
            string key = FindName(name);
            if (key == null)
            {
                return null;
            }
            GameObject prefab;
            if (!_prefabs.TryGetValue(key, out prefab) || prefab == null)
            {
                try
                {
                    prefab = PrefabLoader.FromJson(_trees[key].ToString());
                }
                catch (Exception e)
                {
                    Debug.LogError("AssetBundle: cannot build asset '" + key + "': " + e.Message);
                    return null;
                }
                _prefabs[key] = prefab;
            }
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                return prefab;
            }
            // Only prefab trees are stored, so this stub gives null for any other asset type, such
            // as a Texture2D or AudioClip, whereas Unity loads those from a bundle too.
            return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            AssetBundleRequest request = new AssetBundleRequest();
            Later(() =>
            {
                request.asset = LoadAsset(name, typeof(T));
                request.allAssets = request.asset != null ? new[] { request.asset } : new Object[0];
                request.SetDone();
            });
            return request;
        }

        // Frees the bundle; with unloadAllLoadedObjects the prefabs loaded from it go too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            _loaded.Remove(this);
            if (unloadAllLoadedObjects)
            {
                foreach (GameObject prefab in _prefabs.Values)
                {
                    if (prefab != null)
                    {
                        DestroyImmediate(prefab);
                    }
                }
            }
            _prefabs.Clear();
            _trees.Clear();
            Destroy(this);
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle bundle in _loaded.ToArray())
            {
                bundle.Unload(unloadAllObjects);
            }
        }
    }
}
