// Stand-in for the engine's UnityEngine.GameObject: components, active state, hierarchy search, tags, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    public sealed class GameObject : Object
    {
        [ThreadStatic] internal static GameObject adding;

        internal readonly List<Component> components = new List<Component>();
        internal Scene sceneRef;
        internal bool asset;   // a loaded prefab (Resources): outside every scene, gets no messages
        private bool activeSelfValue = true;
        private string tagValue = "Untagged";
        private readonly Transform transformValue;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        public GameObject(string name)
        {
            objectName = name;
            transformValue = (Transform)AddComponentRaw(typeof(Transform));
            sceneRef = SceneManager.SceneForNewObjects;
            EngineLoop.Register(this);
        }

        public Transform transform => transformValue;

        public GameObject gameObject => this;

        public Scene scene => transformValue.parent is { } p ? p.gameObject.scene : sceneRef;

        /// <summary>
        /// Any int is stored here, unlike Unity, which accepts only layers 0 to 31 and reports an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get => tagValue;
            // Any non-empty string is taken as the tag, and null or empty becomes "Untagged",
            // unlike Unity, which rejects a tag not defined in the project's tag list.
            set => tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        /// <summary>
        /// A plain string comparison: a tag that was never defined just gives false here, where
        /// Unity reports an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string tag) => tagValue == tag;

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy => !destroyed && activeSelfValue && (transformValue.parent is not { } p || p.gameObject.activeInHierarchy);

        [Obsolete("use activeSelf/activeInHierarchy/SetActive")]
        public bool active
        {
            get => activeInHierarchy;
            set => SetActive(value);
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            bool now = activeInHierarchy;
            if (!was && now) EngineLoop.Activate(this);
            else if (was && !now) EngineLoop.Deactivate(this);
        }

        // ---- components ----

        internal Component AddComponentRaw(Type type)
        {
            var prev = adding;
            adding = this;
            try
            {
                // A script with no parameterless constructor is made without one, as the engine makes it.
                var c = (Component)(type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type));
                Cloner.InitSerialized(c);
                c.gameObjectRef = this;
                components.Add(c);
                if (c is MonoBehaviour mb) EngineLoop.Register(mb);
                return c;
            }
            finally { adding = prev; }
        }

        private readonly HashSet<Type> requiring = new HashSet<Type>();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (destroyed) return null;
            if (componentType == typeof(Transform) || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: can't add " + componentType.Name + " to " + objectName);
                return null;
            }
            // Required components come first; one that requires the other back (a cycle) is being added already.
            requiring.Add(componentType);
            try
            {
                foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                        if (t != null && !requiring.Contains(t) && GetComponent(t) == null) AddComponent(t);
            }
            finally { requiring.Remove(componentType); }
            var c = AddComponentRaw(componentType);
            if (c is MonoBehaviour mb && activeInHierarchy) EngineLoop.Awaken(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t && !c.destroyed) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (var c in components)
                if (c.GetType().Name == type && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in components)
                if (c is T t && !c.destroyed) results.Add(t);
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
            return list.ToArray();
        }

        private void Descend<T>(bool includeInactive, List<T> results, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components)
                if (c is T t && !c.destroyed)
                {
                    results.Add(t);
                    if (firstOnly) return;
                }
            foreach (var child in transformValue.children.ToArray())
            {
                child.gameObject.Descend(includeInactive, results, firstOnly);
                if (firstOnly && results.Count > 0) return;
            }
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Descend(includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Descend(includeInactive, list, false);
            return list.Find(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Descend(includeInactive, list, false);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Descend(includeInactive, results, false);
        }

        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Descend(includeInactive, list, false);
            return list.FindAll(type.IsInstanceOfType).ToArray();
        }

        private void Ascend<T>(bool includeInactive, List<T> results, bool firstOnly)
        {
            for (var t = transformValue; t != null; t = t.parent)
            {
                var go = t.gameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is T x && !c.destroyed)
                    {
                        results.Add(x);
                        if (firstOnly) return;
                    }
            }
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            Ascend(includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public Component GetComponentInParent(Type type)
        {
            var list = new List<Component>();
            Ascend(false, list, false);
            return list.Find(type.IsInstanceOfType);
        }

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            Ascend(includeInactive, list, false);
            return list.ToArray();
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            Ascend(includeInactive, list, false);
            return list.FindAll(type.IsInstanceOfType).ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    received |= Messages.Send(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);

        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            foreach (var mb in GetComponentsInChildren<MonoBehaviour>())
                received |= Messages.Send(mb, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // ---- static search ----

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string[] path = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (path.Length == 0) return null;
            if (name.Contains('/'))
            {
                foreach (var go in EngineLoop.LiveObjects())
                {
                    if (go.transform.parent != null || go.objectName != path[0] || !go.activeInHierarchy) continue;
                    var t = path.Length == 1 ? go.transform : go.transform.Find(string.Join("/", path, 1, path.Length - 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var go in EngineLoop.LiveObjects())
                if (go.objectName == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// A tag that no active live object carries gives null here, defined or not, unlike Unity,
        /// which throws for a tag not defined in the project's tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in EngineLoop.LiveObjects())
                if (go.tagValue == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in EngineLoop.LiveObjects())
                if (go.tagValue == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
