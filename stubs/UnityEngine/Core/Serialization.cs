// Stand-in support for Unity's serializer (no public Unity counterpart): which fields are serialized, the never-null rule,
// reading field values from JSON and copying fields for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Internal
{
    /// <summary>
    /// Decides which instance fields count as serialized, fills null ones with empty values, sets
    /// fields and properties from JSON tokens, and copies field values between objects for cloning.
    /// SerializedFields lists a type's fields base class first, stopping at the engine's base
    /// classes. CopiedFields builds on that list, and both cache one array per type under a lock.
    /// ApplyDefaults and MakeDefault recurse into each other, and CopyFields drives CloneValue and
    /// CopyAllFields; both of these recursions stop past MaxNesting levels. While reading, object
    /// references go through ReadObjectRef, which uses the caller's RefResolver or Resources.Load.
    /// While copying, references are swapped for their entries in the caller's map.
    /// </summary>
    internal static class Serialization
    {
        private const int MaxNesting = 10;
        private const int MaxViewDepth = 3;
        private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, FieldInfo[]> _serializedFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> _copiedFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly _stubAssembly = typeof(Object).Assembly;

        internal static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        private static bool IsCoreBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform);
        }

        private static bool IsStubType(Type t)
        {
            return t.Assembly == _stubAssembly;
        }

        private static bool HasAttributeNamed(MemberInfo m, params string[] names)
        {
            foreach (object a in m.GetCustomAttributes(true))
            {
                string n = a.GetType().Name;
                foreach (string want in names)
                {
                    if (n == want)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static bool IsUnityObject(Type t)
        {
            return typeof(Object).IsAssignableFrom(t);
        }

        // A class or struct Unity would serialize by value: [Serializable], not a UnityEngine.Object, not a delegate or System type.
        internal static bool IsSerializableClass(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsInterface || t.IsAbstract || t.IsArray || t.IsPointer)
            {
                return false;
            }
            if (IsUnityObject(t) || typeof(Delegate).IsAssignableFrom(t) || t.ContainsGenericParameters)
            {
                return false;
            }
            string ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System."))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>
        /// Arrays and lists are checked by recursing on their element type, so jagged arrays such
        /// as int[][] and nested lists such as List&lt;List&lt;int&gt;&gt; count as serializable
        /// here, unlike Unity, whose serializer does not serialize nested containers.
        /// </summary>
        private static bool IsSerializableFieldType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || IsUnityObject(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableFieldType(t.GetElementType());
            }
            if (IsList(t))
            {
                return IsSerializableFieldType(t.GetGenericArguments()[0]);
            }
            return IsSerializableClass(t);
        }

        // Unity's rule: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type; [Inject] skipped.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            lock (_serializedFields)
            {
                if (_serializedFields.TryGetValue(type, out result))
                {
                    return result;
                }
            }
            List<FieldInfo> list = new List<FieldInfo>();
            List<Type> chain = new List<Type>();
            for (Type t = type; !IsCoreBase(t); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(DeclaredInstance))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral)
                    {
                        continue;
                    }
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    // A field carrying an attribute whose type name is InjectAttribute,
                    // InjectOptionalAttribute or InjectLocalAttribute is dropped here even if it
                    // is public and of a serializable type, unlike Unity, whose serialization rule
                    // does not look at these attributes.
                    if (HasAttributeNamed(f, "InjectAttribute", "InjectOptionalAttribute", "InjectLocalAttribute"))
                    {
                        continue;
                    }
                    if (IsSerializableFieldType(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            result = list.ToArray();
            lock (_serializedFields)
            {
                _serializedFields[type] = result;
            }
            return result;
        }

        // Fields Instantiate copies: Unity's serialized fields for the game's types; every non-delegate field for the
        // stand-ins' own types (they stand for Unity's native serialized state).
        private static FieldInfo[] CopiedFields(Type type)
        {
            FieldInfo[] result;
            lock (_copiedFields)
            {
                if (_copiedFields.TryGetValue(type, out result))
                {
                    return result;
                }
            }
            List<FieldInfo> list = new List<FieldInfo>();
            HashSet<FieldInfo> serialized = new HashSet<FieldInfo>(SerializedFields(type));
            for (Type t = type; !IsCoreBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(DeclaredInstance))
                {
                    if (f.IsLiteral)
                    {
                        continue;
                    }
                    if (serialized.Contains(f))
                    {
                        list.Add(f);
                    }
                    else if (IsStubType(t) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            result = list.ToArray();
            lock (_copiedFields)
            {
                _copiedFields[type] = result;
            }
            return result;
        }

        // The never-null rule, applied before Awake: strings, [Serializable] classes, lists and arrays get empty values; for the
        // game's own components a null Component/GameObject field gets a new child object holding that component.
        internal static void ApplyDefaults(object target, GameObject owner, int depth)
        {
            ApplyDefaults(target, owner, depth, 0, owner != null && !IsStubType(target.GetType()));
        }

        private static void ApplyDefaults(object target, GameObject owner, int depth, int nest, bool fillViews)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type ft = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    object made = MakeDefault(ft, f.Name, owner, depth, nest, fillViews);
                    if (made != null)
                    {
                        f.SetValue(target, made);
                    }
                }
                else if (!(value is Object) && IsSerializableClass(ft) && nest < MaxNesting)
                {
                    ApplyDefaults(value, owner, depth, nest + 1, fillViews);
                    if (ft.IsValueType)
                    {
                        f.SetValue(target, value);
                    }
                }
                else if (value is IList && (ft.IsArray || IsList(ft)) && nest < MaxNesting)
                {
                    Type et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                    if (IsSerializableClass(et))
                    {
                        IList items = (IList)value;
                        for (int i = 0; i < items.Count; i++)
                        {
                            object item = items[i];
                            if (item != null)
                            {
                                ApplyDefaults(item, owner, depth, nest + 1, false);
                                if (et.IsValueType)
                                {
                                    items[i] = item;
                                }
                            }
                        }
                    }
                }
            }
        }

        private static object MakeDefault(Type ft, string fieldName, GameObject owner, int depth, int nest, bool fillViews)
        {
            if (ft == typeof(string))
            {
                return string.Empty;
            }
            if (ft.IsArray)
            {
                return Array.CreateInstance(ft.GetElementType(), 0);
            }
            if (IsList(ft))
            {
                return CreateInstance(ft);
            }
            if (IsSerializableClass(ft))
            {
                if (nest >= MaxNesting)
                {
                    return null;
                }
                object o = CreateInstance(ft);
                ApplyDefaults(o, owner, depth, nest + 1, fillViews);
                return o;
            }
            // Unity leaves a null object-reference field null, but this stub fills it for the
            // game's own components. A GameObject field gets a new child object named after the
            // field. A concrete Component field gets such a child plus the added component, or the
            // child's Transform for a Transform field. These created children stop at MaxViewDepth
            // levels.
            if (!fillViews || owner == null || depth >= MaxViewDepth)
            {
                return null;
            }
            if (ft == typeof(GameObject))
            {
                return NewChild(owner, fieldName);
            }
            if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.ContainsGenericParameters
                && ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour))
            {
                GameObject child = NewChild(owner, fieldName);
                if (typeof(Transform).IsAssignableFrom(ft))
                {
                    return child.transform;
                }
                return Runtime.AddComponent(child, ft, depth + 1, true);
            }
            return null;
        }

        private static GameObject NewChild(GameObject owner, string name)
        {
            GameObject child = new GameObject(name);
            Transform ct = child._transform;
            ct._parent = owner._transform;
            owner._transform._children.Add(ct);
            child.layer = owner.layer;
            return child;
        }

        // ---------- JSON ----------

        // Resolves {"ref": path}; null when there is no tree (then the path is tried as a Resources path).
        internal delegate GameObject RefResolver(string path);

        internal static void Populate(object target, JObject fields, RefResolver resolver, int nest = 0)
        {
            if (fields == null)
            {
                return;
            }
            Type type = target.GetType();
            foreach (KeyValuePair<string, JToken> p in fields)
            {
                MemberInfo member = FindMember(type, p.Key);
                if (member == null)
                {
                    Debug.LogWarning("Prefab/asset data: " + type.FullName + " has no field '" + p.Key + "'");
                    continue;
                }
                FieldInfo fi = member as FieldInfo;
                PropertyInfo pi = member as PropertyInfo;
                Type mt = fi != null ? fi.FieldType : pi.PropertyType;
                try
                {
                    object value = ReadValue(p.Value, mt, resolver, nest);
                    if (fi != null)
                    {
                        fi.SetValue(target, value);
                    }
                    else
                    {
                        pi.SetValue(target, value);
                    }
                }
                catch (Exception e)
                {
                    Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    Debug.LogWarning("Prefab/asset data: cannot set " + type.FullName + "." + p.Key + ": " + inner.Message);
                }
            }
        }

        private static MemberInfo FindMember(Type type, string name)
        {
            foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(DeclaredInstance))
                    {
                        if (!f.IsInitOnly && !f.IsLiteral && string.Equals(f.Name, name, cmp))
                        {
                            return f;
                        }
                    }
                    foreach (PropertyInfo p in t.GetProperties(DeclaredInstance))
                    {
                        if (p.CanWrite && p.GetIndexParameters().Length == 0 && p.SetMethod != null && p.SetMethod.IsPublic
                            && string.Equals(p.Name, name, cmp))
                        {
                            return p;
                        }
                    }
                }
            }
            return null;
        }

        private static float[] Floats(JToken tok)
        {
            JArray a = (JArray)tok;
            float[] f = new float[a.Count];
            for (int i = 0; i < a.Count; i++)
            {
                f[i] = a[i].Value<float>();
            }
            return f;
        }

        private static float At(float[] f, int i, float fallback)
        {
            return i < f.Length ? f[i] : fallback;
        }

        internal static object ReadValue(JToken tok, Type type, RefResolver resolver, int nest)
        {
            if (tok == null || tok.Type == JTokenType.Null || tok.Type == JTokenType.Undefined)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            Type under = Nullable.GetUnderlyingType(type);
            if (under != null)
            {
                type = under;
            }
            if (type == typeof(object))
            {
                return tok.ToObject<object>();
            }
            if (type.IsEnum)
            {
                if (tok.Type == JTokenType.String)
                {
                    return Enum.Parse(type, tok.Value<string>(), true);
                }
                return Enum.ToObject(type, tok.Value<long>());
            }
            object unity;
            if (TryReadUnityValue(tok, type, out unity))
            {
                return unity;
            }
            if (IsUnityObject(type))
            {
                return ReadObjectRef(tok, type, resolver);
            }
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                JArray arr = tok as JArray ?? new JArray(tok);
                Array result = Array.CreateInstance(et, arr.Count);
                for (int i = 0; i < arr.Count; i++)
                {
                    result.SetValue(ReadValue(arr[i], et, resolver, nest + 1), i);
                }
                return result;
            }
            if (IsList(type))
            {
                Type et = type.GetGenericArguments()[0];
                IList list = (IList)CreateInstance(type);
                foreach (JToken e in tok as JArray ?? new JArray(tok))
                {
                    list.Add(ReadValue(e, et, resolver, nest + 1));
                }
                return list;
            }
            if (typeof(IDictionary).IsAssignableFrom(type) && tok is JObject)
            {
                IDictionary dict = (IDictionary)CreateInstance(type);
                Type kt = typeof(string);
                Type vt = typeof(object);
                for (Type t = type; t != null; t = t.BaseType)
                {
                    if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                    {
                        kt = t.GetGenericArguments()[0];
                        vt = t.GetGenericArguments()[1];
                        break;
                    }
                }
                foreach (KeyValuePair<string, JToken> p in (JObject)tok)
                {
                    object key = ReadValue(new JValue(p.Key), kt, resolver, nest + 1);
                    dict[key] = ReadValue(p.Value, vt, resolver, nest + 1);
                }
                return dict;
            }
            if (tok is JObject && !type.IsPrimitive && type != typeof(string) && type != typeof(decimal) && type != typeof(DateTime)
                && !type.IsInterface && !type.IsAbstract)
            {
                object o = CreateInstance(type);
                Populate(o, (JObject)tok, resolver, nest + 1);
                return o;
            }
            return tok.ToObject(type);
        }

        private static Object ReadObjectRef(JToken tok, Type type, RefResolver resolver)
        {
            JObject o = tok as JObject;
            string resourcePath = null;
            if (o != null && o["resource"] != null)
            {
                resourcePath = o["resource"].Value<string>();
            }
            else if (o != null && o["ref"] != null)
            {
                string path = o["ref"].Value<string>() ?? "";
                if (resolver == null)
                {
                    resourcePath = path;
                }
                else
                {
                    GameObject go = resolver(path);
                    if (go == null)
                    {
                        Debug.LogWarning("Prefab data: no object at path '" + path + "'");
                        return null;
                    }
                    if (type.IsAssignableFrom(typeof(GameObject)))
                    {
                        return go;
                    }
                    if (typeof(Component).IsAssignableFrom(type))
                    {
                        Component c = go.GetComponent(type);
                        if (c == null)
                        {
                            Debug.LogWarning("Prefab data: no " + type.Name + " on '" + path + "'");
                        }
                        return c;
                    }
                    Debug.LogWarning("Prefab data: a reference cannot give a " + type.Name);
                    return null;
                }
            }
            else if (o != null && o["bounds"] != null)
            {
                PropertyInfo bp = type.GetProperty("bounds", BindingFlags.Instance | BindingFlags.Public);
                if (type.IsAbstract || bp == null || !bp.CanWrite || bp.PropertyType != typeof(Bounds))
                {
                    Debug.LogWarning("Prefab data: " + type.Name + " has no settable bounds");
                    return null;
                }
                Object made = (Object)CreateInstance(type);
                object b;
                TryReadUnityValue(o["bounds"], typeof(Bounds), out b);
                bp.SetValue(made, b);
                made.name = type.Name;
                return made;
            }
            else if (o != null && !type.IsAbstract && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                // An asset written in place (a material, a texture...): its fields.
                return ReadAsset(o, type, resolver);
            }
            else if (tok.Type == JTokenType.String)
            {
                resourcePath = tok.Value<string>();
            }
            if (resourcePath != null)
            {
                Object loaded = Resources.Load(resourcePath, type);
                if (loaded == null)
                {
                    Debug.LogWarning("Asset data: no resource '" + resourcePath + "' of type " + type.Name);
                }
                return loaded;
            }
            Debug.LogWarning("Prefab data: cannot read a " + type.Name + " from " + tok.ToString(Newtonsoft.Json.Formatting.None));
            return null;
        }

        // A non-scene asset (not a GameObject, Component or ScriptableObject) from the JSON object of its fields.
        internal static Object ReadAsset(JObject fields, Type type, RefResolver resolver)
        {
            Object made = (Object)CreateInstance(type);
            Populate(made, fields, resolver);
            ApplyDefaults(made, null, 0);
            if (string.IsNullOrEmpty(made.name))
            {
                made.name = type.Name;
            }
            return made;
        }

        // Unity value types written as arrays: [x,y(,z,w)], colours [r,g,b(,a)] or "#RRGGBB", bounds [cx,cy,cz,sx,sy,sz].
        private static bool TryReadUnityValue(JToken tok, Type type, out object value)
        {
            value = null;
            if (type == typeof(Color) && tok.Type == JTokenType.String)
            {
                Color c;
                ColorUtility.TryParseHtmlString(tok.Value<string>(), out c);
                value = c;
                return true;
            }
            if (type == typeof(Bounds))
            {
                JObject bo = tok as JObject;
                if (bo != null && bo["bounds"] != null)
                {
                    tok = bo["bounds"];
                }
                if (bo != null && bo["center"] != null)
                {
                    float[] ce = Floats(bo["center"]);
                    float[] sz = Floats(bo["size"]);
                    value = new Bounds(new Vector3(At(ce, 0, 0), At(ce, 1, 0), At(ce, 2, 0)), new Vector3(At(sz, 0, 0), At(sz, 1, 0), At(sz, 2, 0)));
                    return true;
                }
            }
            if (!(tok is JArray))
            {
                return false;
            }
            float[] f;
            if (type == typeof(Vector2))
            {
                f = Floats(tok);
                value = new Vector2(At(f, 0, 0), At(f, 1, 0));
            }
            else if (type == typeof(Vector3))
            {
                f = Floats(tok);
                value = new Vector3(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0));
            }
            else if (type == typeof(Vector4))
            {
                f = Floats(tok);
                value = new Vector4(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0), At(f, 3, 0));
            }
            else if (type == typeof(Vector2Int))
            {
                f = Floats(tok);
                value = new Vector2Int((int)At(f, 0, 0), (int)At(f, 1, 0));
            }
            else if (type == typeof(Vector3Int))
            {
                f = Floats(tok);
                value = new Vector3Int((int)At(f, 0, 0), (int)At(f, 1, 0), (int)At(f, 2, 0));
            }
            else if (type == typeof(Quaternion))
            {
                f = Floats(tok);
                value = f.Length == 3 ? Quaternion.Euler(f[0], f[1], f[2]) : new Quaternion(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0), At(f, 3, 1));
            }
            else if (type == typeof(Color))
            {
                f = Floats(tok);
                bool bytes = f.Length > 0 && Array.Exists(f, v => v > 1f);
                Color c = new Color(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0), At(f, 3, bytes ? 255f : 1f));
                value = bytes ? c / 255f : c;
            }
            else if (type == typeof(Color32))
            {
                f = Floats(tok);
                value = new Color32((byte)At(f, 0, 0), (byte)At(f, 1, 0), (byte)At(f, 2, 0), (byte)At(f, 3, 255));
            }
            else if (type == typeof(Rect))
            {
                f = Floats(tok);
                value = new Rect(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0), At(f, 3, 0));
            }
            else if (type == typeof(Bounds))
            {
                f = Floats(tok);
                value = new Bounds(new Vector3(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0)), new Vector3(At(f, 3, 0), At(f, 4, 0), At(f, 5, 0)));
            }
            else if (type == typeof(LayerMask))
            {
                f = Floats(tok);
                int mask = 0;
                foreach (float l in f)
                {
                    mask |= 1 << (int)l;
                }
                value = (LayerMask)mask;
            }
            return value != null;
        }

        // ---------- Instantiate ----------

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in CopiedFields(src.GetType()))
            {
                f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
            }
        }

        private static object CloneValue(object v, Dictionary<Object, Object> map, int nest)
        {
            if (v == null)
            {
                return null;
            }
            Object uo = v as Object;
            if (!ReferenceEquals(uo, null))
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal)
            {
                return v;
            }
            if (v is Delegate || nest > MaxNesting)
            {
                return null;
            }
            if (t.IsArray)
            {
                Array a = (Array)v;
                if (a.Rank != 1)
                {
                    return a.Clone();
                }
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                if (t.GetElementType().IsPrimitive)
                {
                    Array.Copy(a, copy, a.Length);
                    return copy;
                }
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CloneValue(a.GetValue(i), map, nest + 1), i);
                }
                return copy;
            }
            if (IsList(t))
            {
                IList src = (IList)v;
                IList copy = (IList)CreateInstance(t);
                foreach (object e in src)
                {
                    copy.Add(CloneValue(e, map, nest + 1));
                }
                return copy;
            }
            if (t.IsValueType)
            {
                if ((t.Namespace ?? "").StartsWith("System") || t.Namespace == "UnityEngine")
                {
                    return v;
                }
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                CopyAllFields(v, copy, map, nest + 1);
                return copy;
            }
            if (v is IDictionary && t.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary copy = (IDictionary)CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v)
                {
                    copy[CloneValue(e.Key, map, nest + 1)] = CloneValue(e.Value, map, nest + 1);
                }
                return copy;
            }
            if (IsSerializableClass(t))
            {
                object copy = CreateInstance(t);
                if (IsStubType(t))
                {
                    CopyAllFields(v, copy, map, nest + 1);
                }
                else
                {
                    foreach (FieldInfo f in SerializedFields(t))
                    {
                        f.SetValue(copy, CloneValue(f.GetValue(v), map, nest + 1));
                    }
                }
                return copy;
            }
            return v;
        }

        private static void CopyAllFields(object src, object dst, Dictionary<Object, Object> map, int nest)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(DeclaredInstance))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, nest));
                }
            }
        }
    }
}
