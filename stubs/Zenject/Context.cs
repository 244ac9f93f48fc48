// Stand-in for Zenject.Context and its kernel (Zenject DI framework): installs a container, then runs Initialize, Tick/LateTick and Dispose/LateDispose.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public abstract class Context : MonoBehaviour
    {
        private DiContainer _container;
        private List<IInitializable> _initializables = new List<IInitializable>();
        private List<ITickable> _tickables = new List<ITickable>();
        private List<ILateTickable> _lateTickables = new List<ILateTickable>();
        private List<IDisposable> _disposables = new List<IDisposable>();
        private List<ILateDisposable> _lateDisposables = new List<ILateDisposable>();
        private bool _running;
        private bool _disposed;

        public DiContainer Container
        {
            get { return _container; }
        }

        internal bool IsDisposed
        {
            get { return _disposed; }
        }

        // Order (as under Unity): scene bindings, installers, injection of queued objects and scene behaviours,
        // NonLazy bindings, kernel lists made; then the inactive scene roots are activated (Awake/OnEnable see
        // injected fields) and every IInitializable of this container is initialised in binding order.
        internal void Run(DiContainer container, Action<DiContainer> preInstall, IEnumerable<MonoInstaller> installers,
            IEnumerable<GameObject> sceneObjects)
        {
            _container = container;
            List<GameObject> roots = new List<GameObject>();
            if (sceneObjects != null)
            {
                foreach (GameObject go in sceneObjects)
                {
                    if (go != null)
                    {
                        roots.Add(go);
                    }
                }
            }
            if (preInstall != null)
            {
                preInstall(container);
            }
            foreach (GameObject root in roots)
            {
                foreach (ZenjectBinding binding in root.GetComponentsInChildren<ZenjectBinding>(true))
                {
                    binding.Install(container);
                }
            }
            if (installers != null)
            {
                foreach (MonoInstaller installer in installers)
                {
                    if (installer == null)
                    {
                        continue;
                    }
                    installer.SetContainer(container);
                    container.Inject(installer);
                    installer.InstallBindings();
                }
            }
            foreach (GameObject root in roots)
            {
                foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    if (!(behaviour is Context) && !(behaviour is MonoInstaller))
                    {
                        container.QueueForInject(behaviour);
                    }
                }
            }
            container.ResolveRoots();
            _initializables = container.ResolveAllLocal<IInitializable>();
            _tickables = container.ResolveAllLocal<ITickable>();
            _lateTickables = container.ResolveAllLocal<ILateTickable>();
            _disposables = container.ResolveAllLocal<IDisposable>();
            _lateDisposables = container.ResolveAllLocal<ILateDisposable>();
            foreach (GameObject root in roots)
            {
                if (root != null && !root.activeSelf)
                {
                    root.SetActive(true);
                }
            }
            // Initialize runs in binding order in this stub, unlike Zenject, where the kernel
            // orders initializables, tickables and disposables by the priorities given with
            // BindExecutionOrder.
            foreach (IInitializable initializable in _initializables)
            {
                try
                {
                    initializable.Initialize();
                }
                catch (Exception e)
                {
                    throw new ZenjectException("Error occurred while initializing IInitializable with type '"
                        + initializable.GetType().Name + "': " + e.Message, e);
                }
            }
            _running = true;
        }

        /// <summary>
        /// This stub keeps no IFixedTickable list, so nothing gets FixedTick, unlike Zenject's
        /// kernel, which ticks those from FixedUpdate.
        /// </summary>
        protected void Update()
        {
            if (!_running)
            {
                return;
            }
            foreach (ITickable tickable in _tickables.ToArray())
            {
                tickable.Tick();
            }
        }

        protected void LateUpdate()
        {
            if (!_running)
            {
                return;
            }
            foreach (ILateTickable tickable in _lateTickables.ToArray())
            {
                tickable.LateTick();
            }
        }

        protected virtual void OnDestroy()
        {
            DisposeContext();
        }

        // Dispose, then LateDispose (binding order); errors are logged, as Zenject does; then this context's signal subscriptions go.
        internal void DisposeContext()
        {
            if (_disposed || _container == null)
            {
                return;
            }
            _disposed = true;
            _running = false;
            foreach (IDisposable disposable in _disposables)
            {
                try
                {
                    disposable.Dispose();
                }
                catch (Exception e)
                {
                    Debug.LogError("Zenject: error while disposing '" + disposable.GetType().Name + "': " + e);
                }
            }
            foreach (ILateDisposable disposable in _lateDisposables)
            {
                try
                {
                    disposable.LateDispose();
                }
                catch (Exception e)
                {
                    Debug.LogError("Zenject: error while late-disposing '" + disposable.GetType().Name + "': " + e);
                }
            }
            _container.SignalBus.DisposeSubscriptions();
        }

        protected static List<MonoInstaller> AddInstallers(GameObject host, IEnumerable<Type> installerTypes)
        {
            List<MonoInstaller> list = new List<MonoInstaller>();
            if (installerTypes == null)
            {
                return list;
            }
            foreach (Type type in installerTypes)
            {
                if (!typeof(MonoInstaller).IsAssignableFrom(type))
                {
                    throw new ZenjectException("'" + type.Name + "' is not a MonoInstaller.");
                }
                list.Add((MonoInstaller)host.AddComponent(type));
            }
            return list;
        }
    }
}
