// Stand-in internals for Resources.Load of a prefab: builds a GameObject tree from a plain JSON file (Resources/<path>.prefab.json) and keeps it as an asset, outside every scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// A prefab file holds one GameObject: {"name", "active", "layer" (a number or a layer's name), "tag", "components": [{"type", "enabled", "fields": {...}}], "children": [...]}.
    /// "type" is a component class name (the game's or a stand-in's); "fields" sets its serialized fields by JsonUtility's rules
    /// (a stand-in component's public properties too). A field that holds an Object takes {"ref": "Child/Path"} (an object of this prefab,
    /// the path from its root, "" for the root; the component of the field's type on it (the object itself for a field of any Object), or of the class that "type" names beside "ref"), {"asset": "path"} (Resources.Load of the field's
    /// type) or null. The root's name is the file's unless "name" is given.
    /// </summary>
    internal static class Prefab
    {
        internal const string Extension = ".prefab.json";

        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static GameObject Load(string file, string name)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var built = new List<(Component, JsonElement)>();
            GameObject root;
            EngineLoop.suspendAwake++;
            try
            {
                root = Build(doc.RootElement, name, null, built);
                EngineLoop.MakeAsset(root);
                var outer = JsonUtility.ObjectReader;
                JsonUtility.ObjectReader = (e, t, existing) => Reference(root, e, t, existing, file);
                try
                {
                    foreach (var (component, fields) in built) SetFields(component, fields, file);
                }
                finally { JsonUtility.ObjectReader = outer; }
            }
            finally { EngineLoop.suspendAwake--; }
            return root;
        }

        private static GameObject Build(JsonElement e, string name, Transform parent, List<(Component, JsonElement)> built)
        {
            if (e.TryGetProperty("name", out var n) && n.ValueKind == JsonValueKind.String) name = n.GetString();
            var go = new GameObject(name);
            if (e.TryGetProperty("layer", out var layer)) go.layer = layer.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(layer.GetString()) : layer.GetInt32();
            if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("active", out var active) && active.ValueKind == JsonValueKind.False) go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            if (e.TryGetProperty("components", out var components))
                foreach (var c in components.EnumerateArray())
                {
                    string typeName = c.GetProperty("type").GetString();
                    var type = FindType(typeName);
                    Component component;
                    if (type == typeof(Transform)) component = go.transform;
                    else if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError("Prefab " + name + ": no component type " + typeName);
                        continue;
                    }
                    else component = go.AddComponentRaw(type);
                    if (c.TryGetProperty("enabled", out var enabled) && enabled.ValueKind == JsonValueKind.False && component is Behaviour b) b.enabled = false;
                    if (c.TryGetProperty("fields", out var fields)) built.Add((component, fields));
                }
            if (e.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Build(child, "GameObject", go.transform, built);
            return go;
        }

        private static Type FindType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var found)) return found;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = asm.GetType(name);
                    if (found == null)
                        foreach (var t in SafeTypes(asm))
                            if (t.Name == name && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
                    if (found != null) break;
                }
                if (found != null) types[name] = found;
                return found;
            }
        }

        private static Type[] SafeTypes(Assembly asm)
        {
            try { return asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); }
        }

        /// <summary>Serialized fields as JsonUtility reads them; a stand-in component's writable public properties for the other names.</summary>
        private static void SetFields(Component component, JsonElement fields, string file)
        {
            var type = component.GetType();
            var serialized = new Dictionary<string, FieldInfo>();
            foreach (var f in JsonUtility.SerializedFields(type)) serialized[f.Name] = f;
            foreach (var p in fields.EnumerateObject())
            {
                if (serialized.TryGetValue(p.Name, out var f))
                {
                    f.SetValue(component, JsonUtility.ReadValue(p.Value, f.FieldType, f.GetValue(component), 1));
                    continue;
                }
                var prop = type.Assembly == typeof(Object).Assembly ? type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public) : null;
                if (prop != null && prop.CanWrite)
                    prop.SetValue(component, JsonUtility.ReadValue(p.Value, prop.PropertyType, prop.CanRead ? prop.GetValue(component) : null, 1));
                else
                    Debug.LogError("Prefab " + Path.GetFileName(file) + ": " + type.Name + " has no serialized field " + p.Name);
            }
        }

        private static object Reference(GameObject root, JsonElement e, Type type, object existing, string file)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (e.ValueKind != JsonValueKind.Object) return existing;
            if (e.TryGetProperty("asset", out var asset))
            {
                var reader = JsonUtility.ObjectReader;   // an asset's own fields don't refer into this prefab
                JsonUtility.ObjectReader = null;
                try { return Resources.Load(asset.GetString(), type); }
                finally { JsonUtility.ObjectReader = reader; }
            }
            if (!e.TryGetProperty("ref", out var r)) return existing;
            string path = r.GetString();
            var t = string.IsNullOrEmpty(path) ? root.transform : root.transform.Find(path);
            if (e.TryGetProperty("type", out var named)) type = FindType(named.GetString()) ?? type;
            Object found = t == null ? null : type == typeof(GameObject) || type == typeof(Object) ? t.gameObject : type == typeof(Transform) ? t : t.GetComponent(type);
            if (found == null) Debug.LogError("Prefab " + Path.GetFileName(file) + ": no " + type.Name + " at \"" + path + "\"");
            return found;
        }
    }
}
