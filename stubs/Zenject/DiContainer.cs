// Stand-in for Zenject.DiContainer (Zenject DI framework): bindings, resolution through parent containers, injection by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    public class DiContainer
    {
        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, InjectPlan> _plans = new Dictionary<Type, InjectPlan>();

        private readonly DiContainer _parent;
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly Dictionary<Type, List<Binding>> _byContract = new Dictionary<Type, List<Binding>>();
        private readonly List<object> _injectQueue = new List<object>();
        private readonly HashSet<object> _queued = new HashSet<object>(ReferenceEqualityComparer.Instance);
        private readonly SignalBus _signalBus;
        private readonly List<Type> _building = new List<Type>();
        private bool _rootsResolved;

        public DiContainer() : this(null)
        {
        }

        public DiContainer(DiContainer parent)
        {
            _parent = parent;
            _signalBus = new SignalBus(parent == null ? null : parent._signalBus);
            Bind<DiContainer>().FromInstance(this).AsSingle();
            // Every container gets its own SignalBus here, chained to the parent's bus, unlike
            // Zenject, where a SignalBus exists only after SignalBusInstaller.Install has been run
            // on a container.
            Bind<SignalBus>().FromInstance(_signalBus).AsSingle();
        }

        public DiContainer ParentContainer
        {
            get { return _parent; }
        }

        // Where objects made by FromNewComponentOnNewGameObject / FromComponentInNewPrefabResource are placed (null: scene root).
        internal Transform DefaultParent { get; set; }

        internal SignalBus SignalBus
        {
            get { return _signalBus; }
        }

        // ---- Bindings ----

        public FromBinder Bind<TContract>()
        {
            return Bind(typeof(TContract));
        }

        public FromBinder Bind(params Type[] contractTypes)
        {
            if (contractTypes == null || contractTypes.Length == 0)
            {
                throw new ZenjectException("Bind needs at least one type.");
            }
            return AddBinding(contractTypes[0], contractTypes);
        }

        public FromBinder BindInterfacesTo<T>()
        {
            return BindInterfacesTo(typeof(T));
        }

        public FromBinder BindInterfacesTo(Type type)
        {
            return AddBinding(type, type.GetInterfaces());
        }

        public FromBinder BindInterfacesAndSelfTo<T>()
        {
            return BindInterfacesAndSelfTo(typeof(T));
        }

        public FromBinder BindInterfacesAndSelfTo(Type type)
        {
            List<Type> contracts = new List<Type> { type };
            contracts.AddRange(type.GetInterfaces());
            return AddBinding(type, contracts);
        }

        public FromBinder BindInstance<TContract>(TContract instance)
        {
            return Bind<TContract>().FromInstance(instance);
        }

        public SignalDeclarationBinder DeclareSignal<TSignal>()
        {
            return new SignalDeclarationBinder(_signalBus.Declare(typeof(TSignal)));
        }

        private FromBinder AddBinding(Type concrete, IEnumerable<Type> contracts)
        {
            Binding binding = new Binding { Concrete = concrete };
            foreach (Type contract in contracts)
            {
                if (binding.Contracts.Contains(contract))
                {
                    continue;
                }
                binding.Contracts.Add(contract);
                List<Binding> list;
                if (!_byContract.TryGetValue(contract, out list))
                {
                    list = new List<Binding>();
                    _byContract.Add(contract, list);
                }
                list.Add(binding);
            }
            _bindings.Add(binding);
            if (binding.Contracts.Count == 0)
            {
                Debug.LogWarning("Zenject: binding of '" + concrete.Name + "' has no contract types.");
            }
            return new FromBinder(binding);
        }

        // ---- Injection queue and startup ----

        public void QueueForInject(object instance)
        {
            if (instance == null || _queued.Contains(instance))
            {
                return;
            }
            if (_rootsResolved)
            {
                Inject(instance);
                return;
            }
            _queued.Add(instance);
            _injectQueue.Add(instance);
        }

        // Run by the contexts after installing: injects the queued objects, then makes the NonLazy bindings.
        internal void ResolveRoots()
        {
            foreach (object instance in _injectQueue.ToArray())
            {
                if (_queued.Remove(instance))
                {
                    Inject(instance);
                }
            }
            _injectQueue.Clear();
            foreach (Binding binding in _bindings.ToArray())
            {
                if (binding.NonLazy)
                {
                    Provide(binding);
                }
            }
            _rootsResolved = true;
        }

        // This container's own bindings of a contract, made (or fetched) in binding order.
        internal List<T> ResolveAllLocal<T>()
        {
            List<T> result = new List<T>();
            List<Binding> list;
            if (_byContract.TryGetValue(typeof(T), out list))
            {
                foreach (Binding binding in list.ToArray())
                {
                    object value = Provide(binding);
                    if (value != null)
                    {
                        result.Add((T)value);
                    }
                }
            }
            return result;
        }

        // ---- Resolution ----

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            bool found;
            return Lookup(type, false, null, out found);
        }

        public T TryResolve<T>() where T : class
        {
            return (T)TryResolve(typeof(T));
        }

        public object TryResolve(Type type)
        {
            bool found;
            return Lookup(type, true, null, out found);
        }

        public List<T> ResolveAll<T>()
        {
            List<T> result = new List<T>();
            for (DiContainer c = this; c != null; c = c._parent)
            {
                result.AddRange(c.ResolveAllLocal<T>());
            }
            return result;
        }

        // Nearest container that binds the type wins; two bindings of it in that container are an error.
        private object Lookup(Type type, bool optional, string dependent, out bool found)
        {
            // A List<T> field or parameter is not filled with every binding of T here, unlike
            // Zenject, which gathers all matches into the list; only a binding of the list type
            // itself is found.
            for (DiContainer c = this; c != null; c = c._parent)
            {
                List<Binding> list;
                if (c._byContract.TryGetValue(type, out list) && list.Count > 0)
                {
                    if (list.Count > 1)
                    {
                        throw new ZenjectException("Found multiple matches when only one was expected for type '"
                            + type.Name + "'" + (dependent == null ? "" : " while building " + dependent) + ".");
                    }
                    found = true;
                    return c.Provide(list[0]);
                }
            }
            found = false;
            if (!optional)
            {
                throw new ZenjectException("Unable to resolve '" + type.FullName + "'"
                    + (dependent == null ? "" : " while building " + dependent) + ".");
            }
            return null;
        }

        private object Provide(Binding binding)
        {
            if (binding.Single && binding.HasCached)
            {
                return binding.Cached;
            }
            switch (binding.Kind)
            {
                case ProviderKind.Instance:
                    if (binding.Instance != null && _queued.Remove(binding.Instance))
                    {
                        Inject(binding.Instance); // a queued instance is injected before it is handed out
                    }
                    return Remember(binding, binding.Instance);
                case ProviderKind.NewComponentOnNewGameObject:
                    {
                        GameObject go = NewInactiveGameObject(binding.Concrete.Name);
                        Component component = go.AddComponent(binding.Concrete);
                        Remember(binding, component);
                        InjectGameObject(go);
                        go.SetActive(true);
                        return component;
                    }
                case ProviderKind.ComponentInNewPrefabResource:
                    return FromPrefabResource(binding);
                default:
                    return FromNew(binding);
            }
        }

        private static object Remember(Binding binding, object value)
        {
            if (binding.Single)
            {
                binding.Cached = value;
                binding.HasCached = true;
            }
            return value;
        }

        private object FromNew(Binding binding)
        {
            Type type = binding.Concrete;
            if (type.IsAbstract || type.IsInterface)
            {
                throw new ZenjectException("Cannot make '" + type.Name + "' with FromNew: it is abstract or an interface.");
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                throw new ZenjectException("Cannot make '" + type.Name + "' with FromNew: use a component or instance binding.");
            }
            if (binding.Constructing || _building.Count > 100)
            {
                throw new ZenjectException("Circular dependency found while building '" + type.Name + "': "
                    + string.Join(" -> ", _building.ConvertAll(t => t.Name)));
            }
            binding.Constructing = true;
            _building.Add(type);
            object instance;
            try
            {
                ConstructorInfo ctor = ChooseConstructor(type);
                ParameterInfo[] parameters = ctor.GetParameters();
                object[] args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    args[i] = ResolveParameter(parameters[i], type);
                }
                instance = ctor.Invoke(args);
            }
            catch (TargetInvocationException e)
            {
                throw new ZenjectException("Error while constructing '" + type.Name + "': " + e.InnerException.Message, e.InnerException);
            }
            finally
            {
                binding.Constructing = false;
                _building.RemoveAt(_building.Count - 1);
            }
            Remember(binding, instance);
            Inject(instance);
            return instance;
        }

        // The [Inject] constructor, else the public one with fewest parameters, else the non-public one with fewest.
        private static ConstructorInfo ChooseConstructor(Type type)
        {
            ConstructorInfo best = null;
            foreach (ConstructorInfo c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (c.IsDefined(typeof(InjectAttributeBase), true))
                {
                    return c;
                }
                if (best == null || (c.IsPublic && !best.IsPublic)
                    || (c.IsPublic == best.IsPublic && c.GetParameters().Length < best.GetParameters().Length))
                {
                    best = c;
                }
            }
            if (best == null)
            {
                throw new ZenjectException("Type '" + type.Name + "' has no constructor to call.");
            }
            return best;
        }

        private object ResolveParameter(ParameterInfo parameter, Type owner)
        {
            bool optional = parameter.HasDefaultValue || IsOptional(parameter.GetCustomAttribute<InjectAttributeBase>(true));
            bool found;
            object value = Lookup(parameter.ParameterType, optional,
                "parameter '" + parameter.Name + "' of object with type '" + owner.Name + "'", out found);
            if (!found)
            {
                return parameter.HasDefaultValue ? parameter.DefaultValue : Default(parameter.ParameterType);
            }
            return value;
        }

        private GameObject NewInactiveGameObject(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            if (DefaultParent != null)
            {
                go.transform.SetParent(DefaultParent, false);
            }
            return go;
        }

        // Instantiates Resources/<path> inactive, injects the whole copy, then activates it (so Awake sees injected fields).
        // With no such resource, a view is made from its component type alone: a new object named after the path.
        private object FromPrefabResource(Binding binding)
        {
            string path = binding.ResourcePath ?? "";
            GameObject prefab = Resources.Load<GameObject>(path);
            GameObject go;
            Component component;
            bool activate = true;
            if (prefab != null)
            {
                activate = prefab.activeSelf;
                prefab.SetActive(false);
                try
                {
                    go = UnityEngine.Object.Instantiate(prefab);
                }
                finally
                {
                    prefab.SetActive(activate);
                }
                if (DefaultParent != null)
                {
                    go.transform.SetParent(DefaultParent, false);
                }
                component = go.GetComponentInChildren(binding.Concrete, true);
                if (component == null)
                {
                    UnityEngine.Object.Destroy(go);
                    throw new ZenjectException("Prefab resource '" + path + "' has no component of type '" + binding.Concrete.Name + "'.");
                }
            }
            else
            {
                // A missing resource is not an error in this stub, unlike Zenject, which fails
                // when the prefab resource cannot be loaded.
                int slash = path.LastIndexOf('/');
                go = NewInactiveGameObject(slash >= 0 ? path.Substring(slash + 1) : path);
                component = go.AddComponent(binding.Concrete);
            }
            Remember(binding, component);
            InjectGameObject(go);
            if (activate)
            {
                go.SetActive(true);
            }
            return component;
        }

        // ---- Member injection ----

        // Injects the [Inject] fields, properties and methods of an existing object (base classes first).
        public void Inject(object injectable)
        {
            if (injectable == null)
            {
                throw new ZenjectException("Tried to inject a null object.");
            }
            _queued.Remove(injectable);
            Type type = injectable.GetType();
            InjectPlan plan = GetPlan(type);
            string dependent = "object with type '" + type.Name + "'";
            foreach (FieldInfo field in plan.Fields)
            {
                bool found;
                object value = Lookup(field.FieldType, IsOptional(field.GetCustomAttribute<InjectAttributeBase>(true)),
                    "field '" + field.Name + "' of " + dependent, out found);
                if (found)
                {
                    field.SetValue(injectable, value);
                }
            }
            foreach (PropertyInfo property in plan.Properties)
            {
                bool found;
                object value = Lookup(property.PropertyType, IsOptional(property.GetCustomAttribute<InjectAttributeBase>(true)),
                    "property '" + property.Name + "' of " + dependent, out found);
                if (found)
                {
                    SetProperty(property, injectable, value);
                }
            }
            foreach (MethodInfo method in plan.Methods)
            {
                ParameterInfo[] parameters = method.GetParameters();
                object[] args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    args[i] = ResolveParameter(parameters[i], type);
                }
                try
                {
                    method.Invoke(injectable, args);
                }
                catch (TargetInvocationException e)
                {
                    throw new ZenjectException("Error in inject method '" + method.Name + "' of '" + type.Name + "': "
                        + e.InnerException.Message, e.InnerException);
                }
            }
        }

        // Injects every MonoBehaviour of a GameObject tree, inactive ones too.
        public void InjectGameObject(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (behaviour != null && !(behaviour is Context) && !(behaviour is MonoInstaller))
                {
                    Inject(behaviour);
                }
            }
        }

        private static void SetProperty(PropertyInfo property, object target, object value)
        {
            MethodInfo setter = property.GetSetMethod(true);
            if (setter != null)
            {
                setter.Invoke(target, new[] { value });
                return;
            }
            FieldInfo backing = property.DeclaringType.GetField("<" + property.Name + ">k__BackingField", MemberFlags);
            if (backing == null)
            {
                throw new ZenjectException("Property '" + property.Name + "' of '" + property.DeclaringType.Name + "' cannot be set.");
            }
            backing.SetValue(target, value);
        }

        private static bool IsOptional(InjectAttributeBase attribute)
        {
            return attribute != null && attribute.Optional;
        }

        private static object Default(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        private class InjectPlan
        {
            public readonly List<FieldInfo> Fields = new List<FieldInfo>();
            public readonly List<PropertyInfo> Properties = new List<PropertyInfo>();
            public readonly List<MethodInfo> Methods = new List<MethodInfo>();
        }

        private static InjectPlan GetPlan(Type type)
        {
            InjectPlan plan;
            lock (_plans)
            {
                if (_plans.TryGetValue(type, out plan))
                {
                    return plan;
                }
            }
            plan = new InjectPlan();
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            HashSet<MethodInfo> seenMethods = new HashSet<MethodInfo>();
            List<MethodInfo>[] methodsPerType = new List<MethodInfo>[chain.Count];
            // Overridden inject methods run once, through the most derived declaration.
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                methodsPerType[i] = new List<MethodInfo>();
                foreach (MethodInfo m in chain[i].GetMethods(MemberFlags))
                {
                    if (m.IsDefined(typeof(InjectAttributeBase), true) && seenMethods.Add(m.GetBaseDefinition()))
                    {
                        methodsPerType[i].Add(m);
                    }
                }
            }
            for (int i = 0; i < chain.Count; i++)
            {
                foreach (FieldInfo f in chain[i].GetFields(MemberFlags))
                {
                    if (f.IsDefined(typeof(InjectAttributeBase), true))
                    {
                        plan.Fields.Add(f);
                    }
                }
                foreach (PropertyInfo p in chain[i].GetProperties(MemberFlags))
                {
                    if (p.IsDefined(typeof(InjectAttributeBase), true))
                    {
                        plan.Properties.Add(p);
                    }
                }
                plan.Methods.AddRange(methodsPerType[i]);
            }
            lock (_plans)
            {
                _plans[type] = plan;
            }
            return plan;
        }
    }
}
