// Stand-in only (no Unity counterpart): the frame loop that drives lifecycle, coroutines and time, and resets state for tests.
using System;
using System.Collections.Generic;
using UnityEngine.Internal;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static double _time;
        private static double _unscaledTime;

        // Simulated length of one frame, in seconds.
        public static float FrameTime { get; set; } = 1f / 60f;

        // Number of frames run since the start (or the last Reset).
        public static int Frame { get; private set; }

        // Set by Application.Quit(); the start stops running frames.
        public static bool QuitRequested { get; internal set; }

        // Raised once per frame, after Update and the coroutines, before LateUpdate.
        public static event Action OnFrame;

        // Raised by Reset() after the core state is cleared, for other stand-ins holding state.
        public static event Action OnReset;

        internal static double TimeNow
        {
            get { return _time; }
        }

        internal static double UnscaledTimeNow
        {
            get { return _unscaledTime; }
        }

        internal static float DeltaTime { get; private set; }

        internal static float UnscaledDeltaTime { get; private set; }

        internal static double LevelLoadTime { get; set; }

        internal static bool InFrame { get; private set; }

        // Runs one frame: pending scene load, Start, Update, Invoke, coroutines, OnFrame, LateUpdate, end of frame, destroys.
        public static void Step()
        {
            if (InFrame)
            {
                throw new InvalidOperationException("Engine.Step() called from inside a frame.");
            }
            InFrame = true;
            try
            {
                Frame++;
                float dt = FrameTime;
                UnscaledDeltaTime = dt;
                DeltaTime = dt * Time.timeScale;
                _unscaledTime += dt;
                _time += DeltaTime;

                SceneManager.ProcessPending();

                foreach (Component c in Runtime.ComponentsSnapshot())
                {
                    if (!c._coreDestroyed && c._coreLive && !c._coreStarted)
                    {
                        c._coreStarted = true;
                        object result = Runtime.Call(c, LifecycleMethods.Of(c.GetType()).Start);
                        System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (routine != null && mb != null && mb)
                        {
                            mb.StartCoroutine(routine);
                        }
                    }
                }
                foreach (Component c in Runtime.ComponentsSnapshot())
                {
                    if (!c._coreDestroyed && c._coreLive && c._coreStarted)
                    {
                        Runtime.Call(c, LifecycleMethods.Of(c.GetType()).Update);
                    }
                }
                Scheduler.RunInvokes();
                Scheduler.RunCoroutines();
                RaiseOnFrame();
                foreach (Component c in Runtime.ComponentsSnapshot())
                {
                    if (!c._coreDestroyed && c._coreLive && c._coreStarted)
                    {
                        Runtime.Call(c, LifecycleMethods.Of(c.GetType()).LateUpdate);
                    }
                }
                Scheduler.RunEndOfFrame();
                Runtime.ProcessDestroyQueue();
                Runtime.Compact();
            }
            finally
            {
                InFrame = false;
            }
        }

        private static void RaiseOnFrame()
        {
            Action handlers = OnFrame;
            if (handlers == null)
            {
                return;
            }
            foreach (Action a in handlers.GetInvocationList())
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Runs frames for the given simulated time (at least one frame); stops early when the game quits.
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step();
            }
        }

        // Sends OnApplicationPause(paused) to every live behaviour, as a device would when the app goes to background.
        public static void SendApplicationPause(bool paused)
        {
            Runtime.SendToLive(m => m.OnApplicationPause, paused);
        }

        // Destroys every object and clears time, coroutines, scenes and their registrations, resources, StubLog.
        public static void Reset()
        {
            Scheduler.Clear();
            Runtime.DestroyAll();
            Scheduler.Clear();
            SceneManager.ResetAll();
            Resources.ClearCache();
            PlayerPrefs.Forget();
            Time.timeScale = 1f;
            Application.targetFrameRate = -1;
            Screen.ResetToDefaults();
            UnityEngine.Random.Reset();
            _time = 0;
            _unscaledTime = 0;
            LevelLoadTime = 0;
            DeltaTime = 0f;
            UnscaledDeltaTime = 0f;
            Frame = 0;
            QuitRequested = false;
            Stubs.StubLog.Clear();
            Action handlers = OnReset;
            if (handlers != null)
            {
                foreach (Action a in handlers.GetInvocationList())
                {
                    try
                    {
                        a();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }

    public static class Time
    {
        private static float _timeScale = 1f;

        public static float time { get { return (float)Engine.TimeNow; } }
        public static float deltaTime { get { return Engine.DeltaTime; } }
        public static float unscaledTime { get { return (float)Engine.UnscaledTimeNow; } }
        public static float unscaledDeltaTime { get { return Engine.UnscaledDeltaTime; } }
        public static float smoothDeltaTime { get { return Engine.DeltaTime; } }
        public static float realtimeSinceStartup { get { return (float)Engine.UnscaledTimeNow; } }
        public static float timeSinceLevelLoad { get { return (float)(Engine.TimeNow - Engine.LevelLoadTime); } }
        public static int frameCount { get { return Engine.Frame; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = Math.Max(0f, value); }
        }
    }
}
