// Stand-in for the Unity engine: SceneManager. A scene is built from the set-up in code that the start
// (player/) registers under its name; a load unloads the scene's objects (not those kept by DontDestroyOnLoad).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int index;
        public string name { get; internal set; }
        public int buildIndex => index;
        public bool isLoaded => name != null;
        public bool IsValid() => name != null;
        public GameObject[] GetRootGameObjects() => GameObject.Roots.Where(g => !g.destroyed).ToArray();
        public static bool operator ==(Scene a, Scene b) => a.name == b.name;
        public static bool operator !=(Scene a, Scene b) => a.name != b.name;
        public override bool Equals(object o) => o is Scene s && s.name == name;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action setup)> scenes = new List<(string, Action)>();
        static Scene active;
        static (string name, AsyncOperation op)? pending;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>The start registers, for each scene name the code loads, the set-up that builds it.</summary>
        public static void Register(string name, Action setup)
        {
            scenes.RemoveAll(s => s.name == name);
            scenes.Add((name, setup));
        }
        public static bool IsRegistered(string name) => scenes.Any(s => s.name == name);

        public static int sceneCount => active.isLoaded ? 1 : 0;
        public static int sceneCountInBuildSettings => scenes.Count;
        public static Scene GetActiveScene() => active;
        /// <summary>
        /// Any index gives the active scene here. Unity gives the scene at that index among those
        /// loaded.
        /// </summary>
        public static Scene GetSceneAt(int i) => active;
        public static Scene GetSceneByName(string name) => active.name == name ? active : default;
        public static bool SetActiveScene(Scene s) => true;

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(int index) => LoadScene(scenes[index].name);
        /// <summary>
        /// The mode is ignored. Every load goes through ProcessPendingLoad, which destroys all
        /// roots not kept on load and reports Single. Unity keeps the scenes already open for
        /// Additive.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode)
        {
            if (!IsRegistered(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            pending = (name, new AsyncOperation());
        }
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int index) => LoadSceneAsync(scenes[index].name);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            LoadScene(name, mode);
            return pending?.op ?? new AsyncOperation();
        }
        /// <summary>
        /// Nothing is unloaded and sceneUnloaded is not raised; the operation is only marked
        /// complete at once. Unity unloads the scene over later frames.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string name) { var op = new AsyncOperation(); op.Complete(); return op; }
        public static AsyncOperation UnloadSceneAsync(Scene s) => UnloadSceneAsync(s.name);

        /// <summary>Loads a scene now, outside the frame loop: what the start does for the first scene.</summary>
        public static void LoadNow(string name)
        {
            pending = (name, new AsyncOperation());
            ProcessPendingLoad();
        }

        internal static void ProcessPendingLoad()
        {
            if (pending == null) return;
            var (name, op) = pending.Value;
            pending = null;
            var old = active;
            foreach (var go in GameObject.Roots.ToArray()) if (!go.keepOnLoad) go.DestroyNow();
            if (old.isLoaded) sceneUnloaded?.Invoke(old);
            int index = scenes.FindIndex(s => s.name == name);
            active = new Scene { name = name, index = index };
            Time.SceneLoaded();
            Debug.Log("Scene loaded: " + name);
            scenes[index].setup();
            activeSceneChanged?.Invoke(old, active);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            op.Complete();
        }

        internal static void Reset()
        {
            active = default; pending = null; sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
            Application.ResetEvents();
        }
    }
}
