/*
 * Turns Unity scene loads, scene unloads and application pauses into plain C# events, and keeps a
 * static flag for whether the application is quitting. Scene handlers are added in Awake and
 * removed in OnDestroy, so a destroyed manager stops receiving them. Awake also resets the quit
 * flag.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Briralix
{
    public class MonoBehaviourManager : MonoBehaviour
    {
        public static bool IsApplicationQuit { get; private set; }

        public event Action OnSceneLoadedSignal;
        public event Action OnSceneUnloadedSignal;
        public event Action<bool> OnApplicationPauseSignal;

        private void Awake()
        {
            IsApplicationQuit = false;
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            OnSceneLoadedSignal.SafeInvoke();
        }

        private void OnSceneUnloaded(Scene scene)
        {
            OnSceneUnloadedSignal.SafeInvoke();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Passes true when the app goes to the background and false when it returns.
            OnApplicationPauseSignal.SafeInvoke(pauseStatus);
        }

        private void OnApplicationQuit()
        {
            IsApplicationQuit = true;
        }
    }
}
