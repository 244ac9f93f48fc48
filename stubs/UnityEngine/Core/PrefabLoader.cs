// Stand-in only (no Unity counterpart): builds a prefab template (a GameObject tree that runs no lifecycle) from JSON.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Internal
{
    public static class PrefabLoader
    {
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        // {"name","active","layer","tag","position","rotation","scale","anchoredPosition","sizeDelta","anchorMin","anchorMax",
        //  "pivot","components":[{"type","enabled","fields":{..}}],"children":[..]}
        public static GameObject FromJson(string json)
        {
            return FromJson(JObject.Parse(json), null);
        }

        internal static GameObject FromJson(JObject rootNode, string defaultName)
        {
            List<KeyValuePair<Component, JObject>> pending = new List<KeyValuePair<Component, JObject>>();
            GameObject root = Build(rootNode, null, pending, defaultName);
            Serialization.RefResolver resolver = path =>
            {
                if (string.IsNullOrEmpty(path) || path == "/")
                {
                    return root;
                }
                Transform t = root._transform.Find(path.Trim('/'));
                return t != null ? t.gameObject : null;
            };
            foreach (KeyValuePair<Component, JObject> p in pending)
            {
                Serialization.Populate(p.Key, p.Value, resolver);
            }
            List<Component> all = new List<Component>();
            Runtime.CollectComponents(root, all);
            foreach (Component c in all)
            {
                if (!(c is Transform))
                {
                    Serialization.ApplyDefaults(c, c.gameObject, 0);
                }
            }
            return root;
        }

        private static Vector3 V3(JToken t, Vector3 fallback)
        {
            if (t == null || t.Type != JTokenType.Array)
            {
                return fallback;
            }
            JArray a = (JArray)t;
            return new Vector3(
                a.Count > 0 ? a[0].Value<float>() : fallback.x,
                a.Count > 1 ? a[1].Value<float>() : fallback.y,
                a.Count > 2 ? a[2].Value<float>() : fallback.z);
        }

        private static GameObject Build(JObject node, GameObject parent, List<KeyValuePair<Component, JObject>> pending, string defaultName)
        {
            string name = node.Value<string>("name") ?? defaultName ?? "GameObject";
            GameObject go = new GameObject(name, parent == null);
            Transform t = go._transform;
            if (parent != null)
            {
                t._parent = parent._transform;
                parent._transform._children.Add(t);
            }
            if (node["active"] != null)
            {
                go._activeSelf = node.Value<bool>("active");
            }
            if (node["layer"] != null)
            {
                JToken l = node["layer"];
                go.layer = l.Type == JTokenType.String ? Math.Max(0, LayerMask.NameToLayer(l.Value<string>())) : l.Value<int>();
            }
            if (node["tag"] != null)
            {
                go.tag = node.Value<string>("tag");
            }
            if (node["anchorMin"] != null)
            {
                t._anchorMin = V3(node["anchorMin"], Vector3.zero);
            }
            if (node["anchorMax"] != null)
            {
                t._anchorMax = V3(node["anchorMax"], Vector3.zero);
            }
            if (node["pivot"] != null)
            {
                t._pivot = V3(node["pivot"], Vector3.zero);
            }
            if (node["sizeDelta"] != null)
            {
                t._sizeDelta = V3(node["sizeDelta"], Vector3.zero);
            }
            if (node["position"] != null)
            {
                t.localPosition = V3(node["position"], Vector3.zero);
            }
            if (node["anchoredPosition"] != null)
            {
                t._anchoredPosition = V3(node["anchoredPosition"], Vector3.zero);
            }
            if (node["rotation"] != null)
            {
                t._localRotation = Quaternion.Euler(V3(node["rotation"], Vector3.zero));
            }
            if (node["scale"] != null)
            {
                t._localScale = V3(node["scale"], Vector3.one);
            }
            JArray comps = node["components"] as JArray;
            if (comps != null)
            {
                foreach (JToken ct in comps)
                {
                    JObject cn = ct as JObject;
                    if (cn == null)
                    {
                        continue;
                    }
                    string typeName = cn.Value<string>("type");
                    Type type = FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                    {
                        // Unity keeps a placeholder for a script it cannot find, but here the
                        // entry and its fields are dropped.
                        Debug.LogWarning("Prefab data: unknown component type '" + typeName + "' on '" + name + "'");
                        continue;
                    }
                    Component c;
                    if (typeof(Transform).IsAssignableFrom(type))
                    {
                        c = t;
                    }
                    else
                    {
                        foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                        {
                            foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                            {
                                if (req != null && !req.IsAbstract && go.GetComponent(req) == null && !typeof(Transform).IsAssignableFrom(req))
                                {
                                    Runtime.AttachSilently(go, (Component)Serialization.CreateInstance(req));
                                }
                            }
                        }
                        c = (Component)Serialization.CreateInstance(type);
                        Runtime.AttachSilently(go, c);
                    }
                    Behaviour b = c as Behaviour;
                    if (b != null && cn["enabled"] != null)
                    {
                        b.SetEnabledSilently(cn.Value<bool>("enabled"));
                    }
                    JObject fields = cn["fields"] as JObject;
                    if (fields != null)
                    {
                        pending.Add(new KeyValuePair<Component, JObject>(c, fields));
                    }
                }
            }
            JArray children = node["children"] as JArray;
            if (children != null)
            {
                foreach (JToken ch in children)
                {
                    if (ch is JObject)
                    {
                        Build((JObject)ch, go, pending, null);
                    }
                }
            }
            return go;
        }

        // A type by full name (or, failing that, by short name) from the loaded assemblies.
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            Type found;
            lock (_types)
            {
                if (_types.TryGetValue(name, out found))
                {
                    return found;
                }
            }
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly a in assemblies)
            {
                found = a.GetType(name, false);
                if (found != null)
                {
                    break;
                }
            }
            if (found == null)
            {
                foreach (Assembly a in assemblies)
                {
                    Type[] types;
                    try
                    {
                        types = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = Array.FindAll(e.Types, x => x != null);
                    }
                    foreach (Type t in types)
                    {
                        if (t.Name == name && typeof(Component).IsAssignableFrom(t))
                        {
                            found = t;
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
            }
            if (found != null)
            {
                lock (_types)
                {
                    _types[name] = found;
                }
            }
            return found;
        }
    }
}
