/*
 * Stops the coroutines held by the inherited manager when the injected MonoBehaviourManager
 * signals a scene unload, and again when the container disposes it.
 */
using System;
using UnityEngine;
using Zenject;

namespace Briralix
{
    public class CoroutineManager : GlobalCoroutineManager, IInitializable, IDisposable
    {
        [Inject] private readonly MonoBehaviourManager _monoBehaviourManager;

        #region Open / Close

        /// <summary>
        /// Coroutines are only stopped on scene unloads after this subscription has run.
        /// </summary>
        public void Initialize()
        {
            _monoBehaviourManager.OnSceneUnloadedSignal += OnSceneUnloaded;
        }

        public void OnSceneUnloaded()
        {
            StopCoroutines();
        }

        public void Dispose()
        {
            StopCoroutines();
        }

        #endregion
    }
}
