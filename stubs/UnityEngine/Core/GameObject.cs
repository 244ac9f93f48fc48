// Stand-in for UnityEngine.GameObject (Unity engine): hierarchy, components, active state, layers, tags, Find.
using System;
using System.Collections.Generic;
using UnityEngine.Internal;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal readonly RectTransform _transform;
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _dontDestroyOnLoad;
        internal int _sceneHandle;
        private int _layer;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components ?? new Type[0])
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            _isAsset = isAsset;
            _sceneHandle = SceneManager.ActiveSceneHandle;
            _transform = new RectTransform();
            _transform._coreGameObject = this;
            _components.Add(_transform);
            Runtime.RegisterGameObject(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public int layer
        {
            get { return _layer; }
            // Any int is stored here. Unity rejects a layer outside 0 to 31 with an error.
            set { _layer = value; }
        }

        public string tag
        {
            get { return _tag; }
            // Any string is accepted here, and null becomes Untagged. Unity reports an error for a
            // tag that is not defined in the project.
            set { _tag = value ?? "Untagged"; }
        }

        public Scene scene
        {
            get { return SceneManager.SceneFromHandle(transform.root.gameObject._sceneHandle); }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        // Like Unity on a prefab asset, this follows activeSelf up the tree; lifecycle only runs for scene objects (IsLive).
        public bool activeInHierarchy
        {
            get
            {
                if (_coreDestroyed)
                {
                    return false;
                }
                Transform p = _transform._parent;
                return _activeSelf && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        internal bool IsAssetTree
        {
            get { return _transform.root.gameObject._isAsset; }
        }

        internal bool IsLive
        {
            get { return activeInHierarchy && !IsAssetTree; }
        }

        public bool CompareTag(string tag)
        {
            // This is a plain string compare, so an undefined tag just gives false. Unity reports
            // an error for it.
            return _tag == tag;
        }

        public void SetActive(bool value)
        {
            if (_coreDestroyed || _activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Runtime.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Runtime.AddComponent(this, componentType, 0, true);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._coreDestroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && (object)component is Object o && o;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in Collect(typeof(T), false, true, false))
            {
                list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return Collect(type, false, true, false).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = Collect(type, true, includeInactive, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (Component c in Collect(typeof(T), true, includeInactive, false))
            {
                list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Collect(type, true, includeInactive, false).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type)
        {
            return GetComponentInParent(type, false);
        }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            List<Component> list = CollectParents(type, includeInactive, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (Component c in CollectParents(typeof(T), includeInactive, false))
            {
                list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            return CollectParents(type, includeInactive, false).ToArray();
        }

        private List<Component> Collect(Type type, bool children, bool includeInactive, bool firstOnly)
        {
            List<Component> result = new List<Component>();
            CollectInto(this, type, children, includeInactive, firstOnly, result);
            return result;
        }

        private static void CollectInto(GameObject go, Type type, bool children, bool includeInactive, bool firstOnly, List<Component> result)
        {
            if (go._coreDestroyed || (!includeInactive && !go.activeInHierarchy))
            {
                return;
            }
            foreach (Component c in go._components)
            {
                if (!c._coreDestroyed && type.IsInstanceOfType(c))
                {
                    result.Add(c);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            if (!children)
            {
                return;
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                CollectInto(child.gameObject, type, true, includeInactive, firstOnly, result);
                if (firstOnly && result.Count > 0)
                {
                    return;
                }
            }
        }

        private List<Component> CollectParents(Type type, bool includeInactive, bool firstOnly)
        {
            List<Component> result = new List<Component>();
            for (Transform t = _transform; t != null; t = t._parent)
            {
                GameObject go = t.gameObject;
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go._components)
                {
                    if (!c._coreDestroyed && type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                        if (firstOnly)
                        {
                            return result;
                        }
                    }
                }
            }
            return result;
        }

        // Finds an active scene object by name, or by a path "a/b/c" from a root.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string path = name.TrimStart('/');
            bool isPath = path.Contains("/");
            foreach (GameObject go in Runtime.AllGameObjects())
            {
                if (!go.IsLive)
                {
                    continue;
                }
                if (!isPath)
                {
                    if (go.name == name)
                    {
                        return go;
                    }
                }
                else if (go._transform._parent == null)
                {
                    string[] parts = path.Split('/');
                    if (go.name != parts[0])
                    {
                        continue;
                    }
                    Transform found = parts.Length > 1 ? go._transform.Find(string.Join("/", parts, 1, parts.Length - 1)) : go._transform;
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A tag with no matching live object gives null here. Unity throws when the tag is not
        /// defined in the project.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Runtime.AllGameObjects())
            {
                if (go.IsLive && go._tag == tag)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
