// Stand-in support for the Unity engine core (no Unity counterpart): object registry, lifecycle calls and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Internal
{
    // Lifecycle messages of one component type, found by reflection (any access level, most derived first).
    internal sealed class LifecycleMethods
    {
        private static readonly Dictionary<Type, LifecycleMethods> _cache = new Dictionary<Type, LifecycleMethods>();

        public MethodInfo Awake;
        public MethodInfo OnEnable;
        public MethodInfo Start;
        public MethodInfo Update;
        public MethodInfo LateUpdate;
        public MethodInfo OnDisable;
        public MethodInfo OnDestroy;
        public MethodInfo OnApplicationPause;
        public MethodInfo OnApplicationQuit;

        public static LifecycleMethods Of(Type type)
        {
            LifecycleMethods m;
            lock (_cache)
            {
                if (_cache.TryGetValue(type, out m))
                {
                    return m;
                }
            }
            {
                m = new LifecycleMethods();
                m.Awake = Find(type, "Awake", Type.EmptyTypes);
                m.OnEnable = Find(type, "OnEnable", Type.EmptyTypes);
                m.Start = Find(type, "Start", Type.EmptyTypes);
                m.Update = Find(type, "Update", Type.EmptyTypes);
                m.LateUpdate = Find(type, "LateUpdate", Type.EmptyTypes);
                m.OnDisable = Find(type, "OnDisable", Type.EmptyTypes);
                m.OnDestroy = Find(type, "OnDestroy", Type.EmptyTypes);
                m.OnApplicationPause = Find(type, "OnApplicationPause", new[] { typeof(bool) });
                m.OnApplicationQuit = Find(type, "OnApplicationQuit", Type.EmptyTypes);
                lock (_cache)
                {
                    _cache[type] = m;
                }
            }
            return m;
        }

        private static MethodInfo Find(Type type, string name, Type[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject))
                {
                    break;
                }
                MethodInfo mi = t.GetMethod(name, flags, null, args, null);
                if (mi != null && !mi.IsAbstract && !mi.ContainsGenericParameters)
                {
                    return mi;
                }
            }
            return null;
        }
    }

    internal static class Runtime
    {
        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<Component> _components = new List<Component>();
        private static readonly List<KeyValuePair<Object, double>> _destroyQueue = new List<KeyValuePair<Object, double>>();
        private static bool _needsCompaction;

        internal static void RegisterGameObject(GameObject go)
        {
            _gameObjects.Add(go);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (!go._coreDestroyed)
                {
                    yield return go;
                }
            }
        }

        internal static List<Component> ComponentsSnapshot()
        {
            return new List<Component>(_components);
        }

        // Objects and components of scene objects that are active in the hierarchy, in creation order.
        internal static IEnumerable<Object> FindLive(Type type, bool firstOnly)
        {
            bool wantGameObject = type == typeof(GameObject);
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (go._coreDestroyed || !go.IsLive)
                {
                    continue;
                }
                if (wantGameObject)
                {
                    yield return go;
                    if (firstOnly)
                    {
                        yield break;
                    }
                    continue;
                }
                foreach (Component c in go._components.ToArray())
                {
                    if (!c._coreDestroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                        if (firstOnly)
                        {
                            yield break;
                        }
                    }
                }
            }
        }

        internal static object Call(Object target, MethodInfo method, params object[] args)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static Component AddComponent(GameObject go, Type type, int depth, bool applyDefaults)
        {
            if (go == null || go._coreDestroyed)
            {
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go._transform;
            }
            if (type.IsAbstract || type.ContainsGenericParameters)
            {
                Debug.LogError("Cannot add component of abstract type " + type.FullName);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req != null && go.GetComponent(req) == null)
                    {
                        AddComponent(go, req, depth, applyDefaults);
                    }
                }
            }
            Component c = (Component)Serialization.CreateInstance(type);
            c._coreGameObject = go;
            go._components.Add(c);
            _components.Add(c);
            if (applyDefaults)
            {
                Serialization.ApplyDefaults(c, go, depth);
            }
            Refresh(c);
            return c;
        }

        // Attaches an already made component (Instantiate, prefab loading) without running anything.
        internal static void AttachSilently(GameObject go, Component c)
        {
            c._coreGameObject = go;
            go._components.Add(c);
            _components.Add(c);
        }

        // Brings a component's lifecycle in line with its state: Awake once when first live, OnEnable/OnDisable on changes.
        internal static void Refresh(Component c)
        {
            if (c._coreDestroyed || c._coreGameObject == null || c is Transform)
            {
                return;
            }
            GameObject go = c._coreGameObject;
            if (!go.IsLive)
            {
                if (c._coreLive)
                {
                    c._coreLive = false;
                    Call(c, LifecycleMethods.Of(c.GetType()).OnDisable);
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb._coreCoroutines.Count > 0)
                {
                    mb.StopAllCoroutines();
                }
                return;
            }
            LifecycleMethods m = LifecycleMethods.Of(c.GetType());
            if (!c._coreAwoken)
            {
                c._coreAwoken = true;
                Call(c, m.Awake);
                if (c._coreDestroyed || !go.IsLive)
                {
                    return;
                }
            }
            bool want = c.IsEnabledForLifecycle;
            if (want && !c._coreLive)
            {
                c._coreLive = true;
                Call(c, m.OnEnable);
            }
            else if (!want && c._coreLive)
            {
                c._coreLive = false;
                Call(c, m.OnDisable);
            }
        }

        // After an active-state or parent change: refresh every component below (and on) the object.
        internal static void RefreshTree(GameObject root)
        {
            List<Component> list = new List<Component>();
            CollectComponents(root, list);
            foreach (Component c in list)
            {
                Refresh(c);
            }
        }

        internal static void CollectComponents(GameObject go, List<Component> list)
        {
            list.AddRange(go._components);
            foreach (Transform child in go._transform._children)
            {
                CollectComponents(child.gameObject, list);
            }
        }

        private static void CollectObjects(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go._transform._children)
            {
                CollectObjects(child.gameObject, list);
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj._corePendingDestroy && delay <= 0f)
            {
                return;
            }
            if (delay <= 0f)
            {
                obj._corePendingDestroy = true;
            }
            _destroyQueue.Add(new KeyValuePair<Object, double>(obj, Engine.TimeNow + Math.Max(0f, delay)));
        }

        internal static void ProcessDestroyQueue()
        {
            if (_destroyQueue.Count == 0)
            {
                return;
            }
            List<KeyValuePair<Object, double>> due = new List<KeyValuePair<Object, double>>();
            for (int i = _destroyQueue.Count - 1; i >= 0; i--)
            {
                if (_destroyQueue[i].Value <= Engine.TimeNow + 1e-9)
                {
                    due.Add(_destroyQueue[i]);
                    _destroyQueue.RemoveAt(i);
                }
            }
            due.Reverse();
            foreach (KeyValuePair<Object, double> d in due)
            {
                DestroyObjectNow(d.Key);
            }
        }

        internal static void DestroyObjectNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._coreDestroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObjectNow(go);
                return;
            }
            ScriptableObject so = obj as ScriptableObject;
            if (so != null)
            {
                LifecycleMethods m = LifecycleMethods.Of(so.GetType());
                Call(so, m.OnDisable);
                Call(so, m.OnDestroy);
            }
            obj.DestroyNow();
        }

        private static void DestroyGameObjectNow(GameObject go)
        {
            List<GameObject> objects = new List<GameObject>();
            CollectObjects(go, objects);
            List<Component> comps = new List<Component>();
            CollectComponents(go, comps);
            foreach (Component c in comps)
            {
                if (c._coreLive && !c._coreDestroyed)
                {
                    c._coreLive = false;
                    Call(c, LifecycleMethods.Of(c.GetType()).OnDisable);
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    mb.StopAllCoroutines();
                    Scheduler.CancelInvoke(mb, null);
                }
            }
            foreach (Component c in comps)
            {
                if (c._coreAwoken && !c._coreDestroyed && !(c is Transform))
                {
                    Call(c, LifecycleMethods.Of(c.GetType()).OnDestroy);
                }
            }
            Transform t = go._transform;
            if (t._parent != null)
            {
                t._parent._children.Remove(t);
                t._parent = null;
            }
            foreach (Component c in comps)
            {
                c._coreDestroyed = true;
            }
            foreach (GameObject o in objects)
            {
                o._coreDestroyed = true;
            }
            _needsCompaction = true;
        }

        internal static void DestroyComponentNow(Component c)
        {
            if (c._coreDestroyed)
            {
                return;
            }
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (c._coreLive)
            {
                c._coreLive = false;
                Call(c, LifecycleMethods.Of(c.GetType()).OnDisable);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
                Scheduler.CancelInvoke(mb, null);
            }
            if (c._coreAwoken)
            {
                Call(c, LifecycleMethods.Of(c.GetType()).OnDestroy);
            }
            if (c._coreGameObject != null)
            {
                c._coreGameObject._components.Remove(c);
            }
            c._coreDestroyed = true;
            _needsCompaction = true;
        }

        internal static void Compact()
        {
            if (!_needsCompaction)
            {
                return;
            }
            _needsCompaction = false;
            _gameObjects.RemoveAll(g => g._coreDestroyed);
            _components.RemoveAll(c => c._coreDestroyed);
        }

        internal static void SendToLive(Func<LifecycleMethods, MethodInfo> pick, params object[] args)
        {
            foreach (Component c in ComponentsSnapshot())
            {
                if (!c._coreDestroyed && c._coreLive)
                {
                    Call(c, pick(LifecycleMethods.Of(c.GetType())), args);
                }
            }
        }

        // Destroys every object (roots first, so callbacks run), then forgets them.
        internal static void DestroyAll()
        {
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (!go._coreDestroyed && go._transform._parent == null)
                {
                    DestroyGameObjectNow(go);
                }
            }
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (!go._coreDestroyed)
                {
                    DestroyGameObjectNow(go);
                }
            }
            _gameObjects.Clear();
            _components.Clear();
            _destroyQueue.Clear();
            _needsCompaction = false;
        }

        // Roots of scene objects (not prefab templates) in a given scene.
        internal static List<GameObject> RootsOfScene(int handle)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in _gameObjects)
            {
                if (!go._coreDestroyed && go._transform._parent == null && !go._isAsset && go._sceneHandle == handle)
                {
                    list.Add(go);
                }
            }
            return list;
        }

        internal static void DestroyNow(GameObject go)
        {
            DestroyGameObjectNow(go);
        }
    }
}
