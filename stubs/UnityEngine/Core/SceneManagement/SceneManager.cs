// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes made by registered builders, loaded by name or build index.
using System;
using System.Collections.Generic;
using UnityEngine.Internal;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int _handle;

        internal Scene(int handle)
        {
            _handle = handle;
        }

        public int handle
        {
            get { return _handle; }
        }

        public string name
        {
            get
            {
                SceneManager.LoadedScene s = SceneManager.Info(_handle);
                return s != null ? s.Name : null;
            }
        }

        public string path
        {
            // The stub returns the registered name as the path, unlike Unity, where path is the
            // scene asset's project path, such as one under Assets ending in .unity.
            get { return name; }
        }

        public int buildIndex
        {
            get
            {
                SceneManager.LoadedScene s = SceneManager.Info(_handle);
                return s != null ? s.BuildIndex : -1;
            }
        }

        public bool isLoaded
        {
            get
            {
                SceneManager.LoadedScene s = SceneManager.Info(_handle);
                return s != null && s.IsLoaded;
            }
        }

        public int rootCount
        {
            get { return Runtime.RootsOfScene(_handle).Count; }
        }

        public bool IsValid()
        {
            return SceneManager.Info(_handle) != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            return Runtime.RootsOfScene(_handle).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a._handle == b._handle; }
        public static bool operator !=(Scene a, Scene b) { return a._handle != b._handle; }
        public bool Equals(Scene other) { return _handle == other._handle; }
        public override bool Equals(object obj) { return obj is Scene && Equals((Scene)obj); }
        public override int GetHashCode() { return _handle; }
    }

    public static class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = -1;
        private const int StartupHandle = 1;

        internal sealed class LoadedScene
        {
            public string Name;
            public int BuildIndex;
            public bool IsLoaded;
        }

        private sealed class Registration
        {
            public string Name;
            public Action Build;
        }

        private sealed class PendingLoad
        {
            public Registration Scene;
            public LoadSceneMode Mode;
            public SceneLoadOperation Operation;
        }

        private sealed class SceneLoadOperation : AsyncOperation
        {
            internal void Progress(float p) { SetProgress(p); }
            internal void Done() { SetDone(); }
        }

        private static readonly List<Registration> _registered = new List<Registration>();
        private static readonly Dictionary<int, LoadedScene> _scenes = new Dictionary<int, LoadedScene>();
        private static readonly List<PendingLoad> _pending = new List<PendingLoad>();
        private static int _nextHandle = StartupHandle + 1;

        static SceneManager()
        {
            ResetAll();
        }

        internal static int ActiveSceneHandle { get; private set; }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount
        {
            get
            {
                int n = 0;
                foreach (KeyValuePair<int, LoadedScene> s in _scenes)
                {
                    if (s.Key != DontDestroyOnLoadHandle && s.Value.IsLoaded)
                    {
                        n++;
                    }
                }
                return n;
            }
        }

        public static int sceneCountInBuildSettings
        {
            get { return _registered.Count; }
        }

        // Stand-in only: registers the builder that makes a scene's objects; the order of registration is the build index.
        public static void RegisterScene(string name, Action build)
        {
            foreach (Registration r in _registered)
            {
                if (r.Name == name)
                {
                    r.Build = build;
                    return;
                }
            }
            _registered.Add(new Registration { Name = name, Build = build });
        }

        internal static LoadedScene Info(int handle)
        {
            LoadedScene s;
            return _scenes.TryGetValue(handle, out s) ? s : null;
        }

        internal static Scene SceneFromHandle(int handle)
        {
            return new Scene(handle);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(ActiveSceneHandle);
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (KeyValuePair<int, LoadedScene> s in _scenes)
            {
                if (s.Value.Name == name && s.Value.IsLoaded)
                {
                    return new Scene(s.Key);
                }
            }
            return new Scene(0);
        }

        public static bool SetActiveScene(Scene scene)
        {
            LoadedScene s = Info(scene.handle);
            if (s == null || !s.IsLoaded || scene.handle == DontDestroyOnLoadHandle)
            {
                return false;
            }
            Scene old = GetActiveScene();
            ActiveSceneHandle = scene.handle;
            Raise(activeSceneChanged, old, scene);
            return true;
        }

        private static Registration Find(string name)
        {
            foreach (Registration r in _registered)
            {
                if (r.Name == name)
                {
                    return r;
                }
            }
            foreach (Registration r in _registered)
            {
                if (r.Name.EndsWith("/" + name) || name.EndsWith("/" + r.Name) || name == r.Name + ".unity")
                {
                    return r;
                }
            }
            return null;
        }

        private static Registration Find(int index)
        {
            return index >= 0 && index < _registered.Count ? _registered[index] : null;
        }

        // Like Unity, the load happens at the start of the next frame (Engine.Step).
        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Queue(Find(sceneName), sceneName, mode, null);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            Queue(Find(sceneBuildIndex), "#" + sceneBuildIndex, mode, null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            SceneLoadOperation op = new SceneLoadOperation();
            return Queue(Find(sceneName), sceneName, mode, op) ? op : null;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            SceneLoadOperation op = new SceneLoadOperation();
            return Queue(Find(sceneBuildIndex), "#" + sceneBuildIndex, mode, op) ? op : null;
        }

        private static bool Queue(Registration reg, string what, LoadSceneMode mode, SceneLoadOperation op)
        {
            if (reg == null)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings");
                return false;
            }
            _pending.Add(new PendingLoad { Scene = reg, Mode = mode, Operation = op });
            return true;
        }

        // Called by Engine.Step at the start of a frame: performs the loads asked for before it.
        internal static void ProcessPending()
        {
            int count = _pending.Count;
            for (int i = 0; i < count && _pending.Count > 0; i++)
            {
                PendingLoad p = _pending[0];
                if (p.Operation != null && !p.Operation.allowSceneActivation)
                {
                    p.Operation.Progress(0.9f);
                    return;
                }
                _pending.RemoveAt(0);
                Load(p.Scene, p.Mode);
                if (p.Operation != null)
                {
                    p.Operation.Done();
                }
            }
        }

        private static void Load(Registration reg, LoadSceneMode mode)
        {
            Scene old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Runtime.AllGameObjects())
                {
                    if (!go._coreDestroyed && go._transform._parent == null && !go._isAsset && !go._dontDestroyOnLoad)
                    {
                        Runtime.DestroyNow(go);
                    }
                }
                List<int> unloaded = new List<int>();
                foreach (KeyValuePair<int, LoadedScene> s in _scenes)
                {
                    if (s.Key != DontDestroyOnLoadHandle && s.Value.IsLoaded)
                    {
                        s.Value.IsLoaded = false;
                        unloaded.Add(s.Key);
                    }
                }
                foreach (int h in unloaded)
                {
                    // The startup scene and others with build index -1 are unloaded here without
                    // raising sceneUnloaded, unlike Unity, which raises the event for each scene
                    // it unloads.
                    if (_scenes[h].BuildIndex >= 0)
                    {
                        Raise(sceneUnloaded, new Scene(h));
                    }
                }
            }
            int handle = _nextHandle++;
            _scenes[handle] = new LoadedScene { Name = reg.Name, BuildIndex = _registered.IndexOf(reg), IsLoaded = true };
            Scene scene = new Scene(handle);
            if (mode == LoadSceneMode.Single)
            {
                ActiveSceneHandle = handle;
                Engine.LevelLoadTime = Engine.TimeNow;
            }
            if (reg.Build != null)
            {
                int previousActive = ActiveSceneHandle;
                ActiveSceneHandle = handle;
                try
                {
                    reg.Build();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                ActiveSceneHandle = mode == LoadSceneMode.Single ? handle : previousActive;
            }
            if (mode == LoadSceneMode.Single)
            {
                Raise(activeSceneChanged, old, scene);
            }
            Raise(sceneLoaded, scene, mode);
        }

        private static void Raise<T>(Action<T> handlers, T a)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action<T> h in handlers.GetInvocationList())
            {
                try
                {
                    h(a);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void Raise<T1, T2>(Action<T1, T2> handlers, T1 a, T2 b)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action<T1, T2> h in handlers.GetInvocationList())
            {
                try
                {
                    h(a, b);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Engine.Reset: forgets registrations, loaded scenes, pending loads and event handlers.
        internal static void ResetAll()
        {
            _registered.Clear();
            _scenes.Clear();
            _pending.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            _scenes[DontDestroyOnLoadHandle] = new LoadedScene { Name = "DontDestroyOnLoad", BuildIndex = -1, IsLoaded = true };
            // Play starts in a placeholder scene with an empty name, build index -1 and no
            // builder, unlike Unity, where play begins in a scene from the build settings; a scene
            // only gets built once LoadScene has been called and Engine.Step has run.
            _scenes[StartupHandle] = new LoadedScene { Name = "", BuildIndex = -1, IsLoaded = true };
            ActiveSceneHandle = StartupHandle;
        }
    }
}
