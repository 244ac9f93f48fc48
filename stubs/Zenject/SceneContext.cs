// Stand-in for Zenject.SceneContext (Zenject DI framework): one scene's context, a child of the ProjectContext's container.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public class SceneContext : Context
    {
        private static readonly List<SceneContext> _live = new List<SceneContext>();

        public string SceneName { get; private set; }

        // Stand-in only: makes a "SceneContext" object in the active scene and a container under the project's; binds
        // the ZenjectBinding components found under sceneObjects, runs preInstall and the installers, injects every
        // MonoBehaviour under sceneObjects (inactive ones too), resolves NonLazy bindings, activates the roots that
        // are inactive (build scene roots inactive so Awake runs after injection, as under Unity), then initialises.
        // Destroying its object (scene unload) disposes it and drops the scene's signal subscriptions.
        public static SceneContext Create(string name, IEnumerable<MonoInstaller> installers, IEnumerable<GameObject> sceneObjects,
            Action<DiContainer> preInstall = null)
        {
            return Create(name, host => new List<MonoInstaller>(installers ?? new MonoInstaller[0]), sceneObjects, preInstall);
        }

        // Stand-in only: same, with the installers added as components of the SceneContext object.
        public static SceneContext Create(string name, IEnumerable<Type> installerTypes, IEnumerable<GameObject> sceneObjects,
            Action<DiContainer> preInstall = null)
        {
            return Create(name, host => AddInstallers(host, installerTypes), sceneObjects, preInstall);
        }

        private static SceneContext Create(string name, Func<GameObject, List<MonoInstaller>> installers,
            IEnumerable<GameObject> sceneObjects, Action<DiContainer> preInstall)
        {
            DiContainer parent = ProjectContext.Instance.Container;
            GameObject go = new GameObject("SceneContext");
            SceneContext context = go.AddComponent<SceneContext>();
            context.SceneName = name;
            _live.Add(context);
            context.Run(new DiContainer(parent), preInstall, installers(go), sceneObjects);
            return context;
        }

        protected override void OnDestroy()
        {
            _live.Remove(this);
            base.OnDestroy();
        }

        internal static void ResetAll()
        {
            foreach (SceneContext context in _live.ToArray())
            {
                context.DisposeContext();
                if (context != null)
                {
                    DestroyImmediate(context.gameObject);
                }
            }
            _live.Clear();
        }
    }
}
