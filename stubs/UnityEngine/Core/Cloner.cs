// Stand-in support for Object.Instantiate (no Unity counterpart): deep copy of a GameObject tree with references remapped.
using System;
using System.Collections.Generic;

namespace UnityEngine.Internal
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (comp != null)
            {
                go = comp.gameObject;
            }
            if (go == null)
            {
                Object copy = original.CloneObject();
                copy.name = original.name + "(Clone)";
                ScriptableObject so = copy as ScriptableObject;
                if (so != null)
                {
                    LifecycleMethods m = LifecycleMethods.Of(so.GetType());
                    Runtime.Call(so, m.Awake);
                    Runtime.Call(so, m.OnEnable);
                }
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyTree(go, null, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                Serialization.CopyFields(p.Key, p.Value, map);
            }
            root.name = go.name + "(Clone)";
            Transform rt = root._transform;
            if (parent != null && !parent._coreDestroyed)
            {
                rt._parent = parent;
                parent._children.Add(rt);
            }
            else
            {
                root._sceneHandle = SceneManagement.SceneManager.ActiveSceneHandle;
            }
            if (position.HasValue)
            {
                rt.rotation = rotation ?? Quaternion.identity;
                rt.position = position.Value;
            }
            else if (worldPositionStays && parent != null)
            {
                rt.rotation = go.transform.rotation;
                rt.position = go.transform.position;
            }
            root._isAsset = false;
            Runtime.RefreshTree(root);
            return comp != null ? map[comp] : root;
        }

        private static GameObject CopyTree(GameObject src, GameObject parentCopy, Dictionary<Object, Object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name, parentCopy == null);
            dst._activeSelf = src._activeSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            Transform s = src._transform;
            Transform d = dst._transform;
            d._anchoredPosition = s._anchoredPosition;
            d._localZ = s._localZ;
            d._localRotation = s._localRotation;
            d._localScale = s._localScale;
            d._anchorMin = s._anchorMin;
            d._anchorMax = s._anchorMax;
            d._pivot = s._pivot;
            d._sizeDelta = s._sizeDelta;
            if (parentCopy != null)
            {
                d._parent = parentCopy._transform;
                parentCopy._transform._children.Add(d);
            }
            map[src] = dst;
            map[s] = d;
            foreach (Component c in src._components)
            {
                if (c is Transform || c._coreDestroyed)
                {
                    continue;
                }
                Component nc = (Component)Serialization.CreateInstance(c.GetType());
                Runtime.AttachSilently(dst, nc);
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)nc).SetEnabledSilently(b.enabled);
                }
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in s._children)
            {
                if (!child._coreDestroyed)
                {
                    CopyTree(child.gameObject, dst, map, pairs);
                }
            }
            return dst;
        }
    }
}
