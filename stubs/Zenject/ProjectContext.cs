// Stand-in for Zenject.ProjectContext (Zenject DI framework): the run-wide context whose container is every scene container's parent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public class ProjectContext : Context
    {
        private static ProjectContext _instance;

        static ProjectContext()
        {
            Engine.OnReset += Reset; // Engine.Reset() also forgets the contexts it destroyed
        }

        public static bool HasInstance
        {
            get { return !ReferenceEquals(_instance, null); }
        }

        // The live project context; made empty (no installers) on first use if the start did not create one.
        public static ProjectContext Instance
        {
            get
            {
                if (ReferenceEquals(_instance, null))
                {
                    Create(null);
                }
                return _instance;
            }
        }

        // Stand-in only: makes the "ProjectContext" object (DontDestroyOnLoad), runs preInstall (e.g.
        // c => c.BindInstance(gameConfig)), then the installers, then starts the kernel.
        public static ProjectContext Create(Action<DiContainer> preInstall, params MonoInstaller[] installers)
        {
            return Create(preInstall, host => new List<MonoInstaller>(installers ?? new MonoInstaller[0]));
        }

        // Stand-in only: same, with the installers added as components of the ProjectContext object.
        public static ProjectContext Create(Action<DiContainer> preInstall, IEnumerable<Type> installerTypes)
        {
            return Create(preInstall, host => AddInstallers(host, installerTypes));
        }

        private static ProjectContext Create(Action<DiContainer> preInstall, Func<GameObject, List<MonoInstaller>> installers)
        {
            if (!ReferenceEquals(_instance, null))
            {
                throw new ZenjectException("ProjectContext already exists; call ProjectContext.Reset() first.");
            }
            GameObject go = new GameObject("ProjectContext");
            DontDestroyOnLoad(go);
            ProjectContext context = go.AddComponent<ProjectContext>();
            _instance = context;
            DiContainer container = new DiContainer(null);
            container.DefaultParent = go.transform; // objects the project makes live as long as it does
            List<MonoInstaller> list = installers(go);
            foreach (MonoInstaller installer in list)
            {
                if (installer != null && installer.transform.parent == null && installer.gameObject != go)
                {
                    installer.transform.SetParent(go.transform, false);
                }
            }
            context.Run(container, preInstall, list, null);
            return context;
        }

        // Stand-in only (tests): disposes the live scene contexts and the project context, destroys their objects
        // if still alive, and forgets the instance. Also run by Engine.Reset(), after it destroyed everything (so
        // the contexts were already disposed from OnDestroy); calling it again after that is harmless.
        public static void Reset()
        {
            SceneContext.ResetAll();
            ProjectContext context = _instance;
            _instance = null;
            if (ReferenceEquals(context, null))
            {
                return;
            }
            context.DisposeContext();
            if (context != null)
            {
                DestroyImmediate(context.gameObject);
            }
        }
    }
}
