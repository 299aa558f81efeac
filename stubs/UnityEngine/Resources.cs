// Stand-in for the engine's Resources, TextAsset and ScriptableObject: data files and prefabs (Prefab.cs) from a Resources/ folder beside the program, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset() : this(Array.Empty<byte>()) { }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }

        internal TextAsset(byte[] data) { this.data = data; }

        public string text
        {
            get
            {
                var s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public byte[] bytes => data;

        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = CreateRaw(type);
            Created(so);
            return so;
        }

        internal static ScriptableObject CreateRaw(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.objectName = "";
            return so;
        }

        internal static void Created(ScriptableObject so)
        {
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
        }
    }

    public static class Resources
    {
        private static string folder;
        private static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        /// <summary>
        /// Only these three text extensions are looked for. The engine also takes other text files,
        /// such as .xml or .csv, as TextAssets.
        /// </summary>
        private static readonly string[] TextExtensions = { ".json", ".txt", ".bytes" };

        /// <summary>Stand-in only: the folder that holds the Resources files (default: Resources/ beside the program).</summary>
        public static string Folder
        {
            get => folder ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            set => folder = value;
        }

        internal static void Reset() => cache.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = path.Replace('\\', '/').Trim('/');
            var key = (path, systemTypeInstance);
            if (cache.TryGetValue(key, out var hit) && hit) return hit;
            var loaded = LoadUncached(path, systemTypeInstance);
            if (loaded != null) cache[key] = loaded;
            return loaded;
        }

        private static string FindFile(string path)
        {
            foreach (var ext in TextExtensions)
            {
                var file = Path.Combine(Folder, path + ext);
                if (File.Exists(file)) return file;
            }
            return null;
        }

        private static Object LoadUncached(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            string prefab = Path.Combine(Folder, path + Prefab.Extension);
            if ((type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type)) && File.Exists(prefab))
            {
                // One asset per prefab file, whatever type it is asked for; a component type gives that component of the root.
                var key = (path, typeof(GameObject));
                if (!(cache.TryGetValue(key, out var go) && go)) cache[key] = go = Prefab.Load(prefab, name);
                return type.IsAssignableFrom(typeof(GameObject)) ? go : ((GameObject)go).GetComponent(type);
            }
            string file = FindFile(path);
            Object result;
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                if (file == null) return null;
                result = new TextAsset(File.ReadAllBytes(file));
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (file == null) return null;
                var so = ScriptableObject.CreateRaw(type);
                so.objectName = name;
                // Here a ScriptableObject comes from a JSON text file, with its fields filled by
                // JsonUtility before Awake and OnEnable run. The engine loads it from its own
                // asset file instead.
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                ScriptableObject.Created(so);
                result = so;
            }
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                return null;   // no prefab file: the engine gives null for a missing asset
            }
            else
            {
                // An art type gives a blank placeholder even when no file exists at that path. The
                // engine gives null for a missing asset.
                result = Placeholder(type);   // art: a blank placeholder
            }
            result.objectName = name;
            return result;
        }

        /// <summary>A blank instance of an art type: its parameterless constructor, else the one with fewest parameters given default values.</summary>
        internal static Object Placeholder(Type type)
        {
            ConstructorInfo best = null;
            foreach (var c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (best == null || c.GetParameters().Length < best.GetParameters().Length) best = c;
            if (best == null) return (Object)RuntimeHelpers.GetUninitializedObject(type);
            var ps = best.GetParameters();
            var args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
            return (Object)best.Invoke(args);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = path.Replace('\\', '/').Trim('/');
            var dir = Path.Combine(Folder, path);
            var list = new List<T>();
            if (!Directory.Exists(dir)) return list.ToArray();
            var names = new SortedSet<string>(StringComparer.Ordinal);
            // Only files with the text extensions are listed, so art that Load would give as
            // placeholders never appears here. The engine returns every asset of the requested
            // type in the folder.
            foreach (var f in Directory.GetFiles(dir))
                if (Array.IndexOf(TextExtensions, Path.GetExtension(f)) >= 0)
                    names.Add(f.EndsWith(Prefab.Extension, StringComparison.Ordinal) ? Path.GetFileName(f)[..^Prefab.Extension.Length] : Path.GetFileNameWithoutExtension(f));
            foreach (var n in names)
                if (Load(path.Length == 0 ? n : path + "/" + n, typeof(T)) is T t) list.Add(t);
            return list.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var pair in new List<KeyValuePair<(string, Type), Object>>(cache))
                if (ReferenceEquals(pair.Value, assetToUnload)) cache.Remove(pair.Key);
        }
    }
}
