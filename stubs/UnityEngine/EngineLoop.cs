// Stand-in only (not an engine type): the frame loop that a host drives, the object registry, the message calls; and the engine's Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// This stub's Step runs FixedUpdate and Physics.Step exactly once per frame without
        /// reading this value, whereas Unity runs as many fixed steps per frame as this interval
        /// fits into the elapsed scaled time, which can be none or several.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Unlike Unity, where this is wall-clock time since startup, here it is a simulated clock
        /// that Step advances by exactly FrameStep per frame, even when RealTime makes a frame
        /// sleep or a frame runs longer than FrameStep; WaitForSecondsRealtime therefore counts
        /// FrameStep increments, not real seconds.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        internal static float levelLoadTime;
    }

    /// <summary>Stand-in only: runs the engine's frames. A host calls Step/Run/RunUntil; tests call Reset between cases.</summary>
    public static class EngineLoop
    {
        /// <summary>Seconds one frame advances the clocks (scaled by Time.timeScale for Time.time).</summary>
        public static float FrameStep { get; set; } = 1f / 30f;

        /// <summary>When true, each frame lasts at least FrameStep of wall-clock time (so network replies can arrive between frames); default false: frames run back to back.</summary>
        public static bool RealTime { get; set; }

        private static readonly System.Diagnostics.Stopwatch frameClock = new System.Diagnostics.Stopwatch();

        /// <summary>True once Application.Quit / Quit() ran; Step then does nothing.</summary>
        public static bool HasQuit { get; private set; }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
        internal static int suspendAwake;
        private static bool inStep;

        // ---- registry ----

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void Register(MonoBehaviour mb) => behaviours.Add(mb);

        /// <summary>A loaded prefab is an asset: out of the registry and of every scene, so it gets no messages, is not found and outlives scene loads.</summary>
        internal static void MakeAsset(GameObject go)
        {
            go.asset = true;
            go.sceneRef = default;
            objects.Remove(go);
            foreach (var c in go.components)
                if (c is MonoBehaviour mb) behaviours.Remove(mb);
            foreach (var child in go.transform.children) MakeAsset(child.gameObject);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed) yield return go;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in LiveObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- activation ----

        internal static void Activate(GameObject go)
        {
            if (suspendAwake > 0 || go.destroyed || go.asset || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) Awaken(mb);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (suspendAwake > 0 || mb.destroyed || mb.gameObject.asset || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Call(mb, "Awake");
            }
            if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.live) return;
            mb.live = true;
            Messages.Call(mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.live) return;
            mb.live = false;
            Messages.Call(mb, "OnDisable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    Coroutines.Stop(mb, _ => true);
                }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroys.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed || obj.destroyPending) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    c.destroyPending = true;
                    if (c is MonoBehaviour mb)
                    {
                        Disable(mb);
                        Coroutines.Stop(mb, _ => true);
                        Invokes.Cancel(mb, null);
                        if (mb.awoken) Messages.Call(mb, "OnDestroy");
                    }
                    c.destroyed = true;
                    c.gameObject?.components.Remove(c);
                    break;
                case ScriptableObject so:
                    so.destroyPending = true;
                    Messages.Call(so, "OnDisable");
                    Messages.Call(so, "OnDestroy");
                    so.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            var tree = new List<GameObject>();
            Collect(go, tree);
            foreach (var g in tree) g.destroyPending = true;
            if (go.activeInHierarchy) Deactivate(go);
            foreach (var g in tree)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        Coroutines.Stop(mb, _ => true);
                        Invokes.Cancel(mb, null);
                        if (mb.awoken) Messages.Call(mb, "OnDestroy");
                    }
            foreach (var g in tree)
            {
                foreach (var c in g.components) c.destroyed = true;
                g.destroyed = true;
            }
            go.transform.DetachForDestroy();
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var c in go.transform.children) Collect(c.gameObject, into);
        }

        private static void RunDestroys()
        {
            for (int round = 0; round < 16; round++)
            {
                var due = pendingDestroys.FindAll(p => p.due <= Time.time + 1e-4f);
                if (due.Count == 0) return;
                pendingDestroys.RemoveAll(p => p.due <= Time.time + 1e-4f);
                foreach (var p in due)
                    if (!p.obj.destroyed) DestroyNow(p.obj);
            }
        }

        /// <summary>Destroys every object of the scenes (not those marked DontDestroyOnLoad unless all is true).</summary>
        internal static void DestroyScene(Scene keep, bool all)
        {
            foreach (var go in LiveObjects())
                if (go.transform.parent == null && (all || go.scene != keep)) DestroyNow(go);
            if (all) pendingDestroys.Clear();
        }

        // ---- frames ----

        /// <summary>Runs one frame: clocks, scene loads, Start, FixedUpdate, triggers, Update, Invokes, coroutines, LateUpdate, end-of-frame waits, Destroys.</summary>
        public static void Step()
        {
            if (HasQuit) return;
            if (inStep) throw new InvalidOperationException("EngineLoop.Step called from inside a frame");
            if (RealTime && frameClock.IsRunning)
            {
                var rest = TimeSpan.FromSeconds(FrameStep) - frameClock.Elapsed;
                if (rest > TimeSpan.Zero) System.Threading.Thread.Sleep(rest);
            }
            frameClock.Restart();
            inStep = true;
            try
            {
                Time.frameCount++;
                Time.unscaledDeltaTime = FrameStep;
                Time.deltaTime = FrameStep * Time.timeScale;
                Time.time += Time.deltaTime;
                Time.unscaledTime += FrameStep;
                Time.realtimeSinceStartup += FrameStep;

                WWW.PollAll();
                SceneManager.RunPendingLoads();
                RunStarts();
                // FixedUpdate runs here once per frame while Time.deltaTime and Time.time keep the
                // frame's values, unlike Unity, where inside FixedUpdate deltaTime returns
                // fixedDeltaTime and time returns the fixed-step time.
                Broadcast("FixedUpdate", true);
                // Coroutines waiting on WaitForFixedUpdate resume here, before Physics.Step,
                // whereas Unity resumes them after its internal physics update and the trigger and
                // collision messages that follow it.
                Coroutines.Resume(Coroutines.Phase.Fixed);
                Physics.Step();
                Broadcast("Update", true);
                Invokes.RunDue();
                Coroutines.Resume(Coroutines.Phase.Normal);
                Broadcast("LateUpdate", true);
                Coroutines.Resume(Coroutines.Phase.EndOfFrame);
                RunDestroys();
                objects.RemoveAll(g => g.destroyed);
                behaviours.RemoveAll(b => b.destroyed);
            }
            finally { inStep = false; }
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !HasQuit; i++) Step();
        }

        /// <summary>Runs frames until the condition holds (checked before each frame) or maxFrames pass; returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (HasQuit) return false;
                Step();
            }
            return condition();
        }

        private static void RunStarts()
        {
            for (int round = 0; round < 16; round++)
            {
                bool any = false;
                foreach (var mb in behaviours.ToArray())
                {
                    if (mb.started || !mb.live || mb.destroyed) continue;
                    mb.started = true;
                    any = true;
                    if (Messages.Call(mb, "Start") is IEnumerator routine && !mb.destroyed)
                        Coroutines.Start(mb, routine, null);
                }
                if (!any) return;
            }
        }

        private static void Broadcast(string message, bool startedOnly, object arg = null)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.live && !mb.destroyed && (!startedOnly || mb.started) && Messages.Find(mb.GetType(), message) != null)
                    Messages.Call(mb, message, arg);
        }

        /// <summary>Sends OnLevelWasLoaded(index) to every active script once a scene has loaded, as the engine does.</summary>
        internal static void LevelWasLoaded(int index) => Broadcast("OnLevelWasLoaded", false, index);

        /// <summary>Sends OnApplicationFocus(!paused) and OnApplicationPause(paused) to every active script, as a phone does going to the background and back.</summary>
        public static void Pause(bool paused)
        {
            if (paused) Broadcast("OnApplicationFocus", false, false);
            Broadcast("OnApplicationPause", false, paused);
            if (!paused) Broadcast("OnApplicationFocus", false, true);
        }

        /// <summary>Sends OnApplicationQuit to every active script, saves PlayerPrefs and stops the loop.</summary>
        public static void Quit()
        {
            if (HasQuit) return;
            Broadcast("OnApplicationQuit", false);
            PlayerPrefs.Save();
            HasQuit = true;
        }

        /// <summary>For tests: destroys every object, clears clocks, scenes, coroutines, invokes and cached prefs/resources.</summary>
        public static void Reset()
        {
            inStep = false;
            DestroyScene(default, true);
            objects.Clear();
            behaviours.Clear();
            pendingDestroys.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            WWW.Clear();
            SceneManager.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Physics.Reset();
            Input.Reset();
            suspendAwake = 0;
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0f;
            Time.levelLoadTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            HasQuit = false;
        }
    }

    /// <summary>Finds and calls the engine's messages (Awake, Update, ...) and named methods by reflection, private and inherited ones too.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out var found)) return found;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(Flags))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
                            && (found == null || m.GetParameters().Length < found.GetParameters().Length))
                            found = m;
                    if (found != null) break;
                }
                cache[(type, name)] = found;
                return found;
            }
        }

        /// <summary>Calls the message if the object declares it; an exception is logged and swallowed.</summary>
        internal static object Call(Object target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null || (arg == null && m.GetParameters().Length != 0)) return null;
            return Invoke(target, m, arg);
        }

        internal static object Invoke(object target, MethodInfo m, object arg)
        {
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
                args = new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>SendMessage: calls the named method with the value (if it takes one); false if there is none.</summary>
        internal static bool Send(MonoBehaviour target, string name, object value)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return false;
            Invoke(target, m, value);
            return true;
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour target, string name, object value)
        {
            var m = Find(target.GetType(), name);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
            return Invoke(target, m, value) as IEnumerator;
        }
    }

    /// <summary>MonoBehaviour.Invoke / InvokeRepeating: named methods called once their time is due.</summary>
    internal static class Invokes
    {
        private class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float rate;
            public bool cancelled;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time, float rate) =>
            entries.Add(new Entry { owner = owner, method = method, due = Time.time + Math.Max(0f, time), rate = rate });

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (var e in entries)
                if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
            entries.RemoveAll(e => e.cancelled);
        }

        internal static bool Any(MonoBehaviour owner, string method) =>
            entries.Exists(e => !e.cancelled && e.owner == (object)owner && (method == null || e.method == method));

        internal static void RunDue()
        {
            foreach (var e in entries.ToArray())
            {
                if (e.cancelled || e.due > Time.time + 1e-4f) continue;
                if (e.owner.destroyed)
                {
                    e.cancelled = true;
                    continue;
                }
                if (e.rate > 0f) e.due += e.rate;
                else e.cancelled = true;
                var m = Messages.Find(e.owner.GetType(), e.method);
                if (m == null || m.GetParameters().Length != 0)
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else
                    Messages.Invoke(e.owner, m, null);
            }
            entries.RemoveAll(e => e.cancelled);
        }

        internal static void Clear() => entries.Clear();
    }
}
