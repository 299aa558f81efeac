// Stand-in for the engine's UnityEngine.SceneManagement: scenes are built by code that the host registers per name (RegisterBuilder, stand-in only).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly int handle;

        internal Scene(int handle) { this.handle = handle; }

        private SceneManager.SceneInfo Info => SceneManager.Info(handle);

        public string name => Info?.name;
        public int buildIndex => Info?.buildIndex ?? -1;
        public bool isLoaded => Info?.isLoaded ?? false;
        public bool IsValid() => Info != null;

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in EngineLoop.LiveObjects())
                if (go.transform.parent == null && go.sceneRef.handle == handle) list.Add(go);
            return list.ToArray();
        }

        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            public string name;
            public int buildIndex;
            public bool isLoaded;
        }

        private sealed class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation op;
            public int frame;
        }

        private static readonly Dictionary<int, SceneInfo> scenes = new Dictionary<int, SceneInfo>();
        private static readonly List<string> builderNames = new List<string>();
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<PendingLoad> pending = new List<PendingLoad>();
        private static int nextHandle = 2;
        private static Scene active;
        private static Scene building;

        internal static Scene DontDestroyScene => new Scene(1);

        internal static SceneInfo Info(int handle) => scenes.TryGetValue(handle, out var s) ? s : null;

        /// <summary>Scene that a new GameObject joins: the one being built, else the active one.</summary>
        internal static Scene SceneForNewObjects
        {
            get
            {
                if (building.handle != 0) return building;
                // With no scene loaded yet, an empty unnamed scene with build index -1 is made
                // active on first use. The engine always starts with a scene loaded.
                if (active.handle == 0) active = NewScene("", -1);
                return active;
            }
        }

        static SceneManager() => Reset();

        internal static void Reset()
        {
            scenes.Clear();
            pending.Clear();
            scenes[1] = new SceneInfo { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
            active = default;
            building = default;
        }

        private static Scene NewScene(string name, int index)
        {
            var handle = nextHandle++;
            scenes[handle] = new SceneInfo { name = name, buildIndex = index };
            return new Scene(handle);
        }

        /// <summary>Stand-in only: the code that builds the named scene (creates its objects and sets their serialized fields). Its index is the order of registration.</summary>
        public static void RegisterBuilder(string name, Action build)
        {
            if (!builders.ContainsKey(name)) builderNames.Add(name);
            builders[name] = build;
        }

        public static Scene GetActiveScene() => SceneForNewObjects;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);

        /// <summary>Loads on the next frame (at the start of EngineLoop.Step), as the engine does.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return;
            pending.Add(new PendingLoad { name = sceneName, mode = mode, frame = -1 });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);

        /// <summary>The load completes on a later frame once allowSceneActivation is true (progress stops at 0.9 until then).</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return null;
            var op = new AsyncOperation();
            pending.Add(new PendingLoad { name = sceneName, mode = mode, op = op, frame = Time.frameCount });
            return op;
        }

        private static string NameOf(int index) => index >= 0 && index < builderNames.Count ? builderNames[index] : "#" + index;

        private static bool Known(string name)
        {
            if (name != null && builders.ContainsKey(name)) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        internal static void RunPendingLoads()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.op != null)
                {
                    if (p.frame >= Time.frameCount) continue;
                    // Progress jumps straight to 0.9 one frame after the call. The engine reports
                    // it rising as the scene loads.
                    p.op.progress = 0.9f;
                    if (!p.op.allowSceneActivation) continue;
                }
                pending.Remove(p);
                Load(p.name, p.mode);
                if (p.op != null)
                {
                    p.op.progress = 1f;
                    p.op.isDone = true;
                }
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                EngineLoop.DestroyScene(DontDestroyScene, false);
                foreach (var h in new List<int>(scenes.Keys))
                    if (h != 1) scenes.Remove(h);
            }
            var scene = NewScene(name, builderNames.IndexOf(name));
            if (mode == LoadSceneMode.Single || active.handle == 0) active = scene;
            var outer = building;
            building = scene;
            EngineLoop.suspendAwake++;
            try
            {
                builders[name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                EngineLoop.suspendAwake--;
                building = outer;
            }
            scenes[scene.handle].isLoaded = true;
            Time.levelLoadTime = Time.time;
            foreach (var root in scene.GetRootGameObjects()) EngineLoop.Activate(root);
            // No sceneLoaded or activeSceneChanged event is raised here, unlike the engine's
            // SceneManager. Only EngineLoop.LevelWasLoaded is called, with the build index.
            EngineLoop.LevelWasLoaded(scene.buildIndex);
        }
    }
}
