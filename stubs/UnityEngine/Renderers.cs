// Stand-in for the engine's renderers, materials and shaders: plain state (sorting, colour, material properties), nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// Find builds a new Shader here for any name, even one the engine would answer with null,
        /// and two finds of one name give different objects.
        /// </summary>
        private Shader(string name) { objectName = name; }

        // No shader files here: a placeholder shader carrying the asked name.
        public static Shader Find(string name) => new Shader(name);

        // The same id for the same property name, as long as the program runs.
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        private readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        private readonly Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>();
        private readonly Dictionary<int, Vector2> scales = new Dictionary<int, Vector2>();

        public Shader shader { get; set; }
        /// <summary>
        /// This is a field of its own: unlike the engine, where color is the shader's main colour
        /// property, it is not linked to SetVector or GetVector of "_Color".
        /// </summary>
        public Color color { get; set; } = Color.white;

        public Material(Shader shader)
        {
            this.shader = shader;
            objectName = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            objectName = source.name;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.vectors) vectors[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
            foreach (var p in source.offsets) offsets[p.Key] = p.Value;
            foreach (var p in source.scales) scales[p.Key] = p.Value;
        }

        private Material() : this((Shader)null) { }

        private static readonly int MainTex = Shader.PropertyToID("_MainTex");

        public Texture mainTexture { get => GetTexture(MainTex); set => SetTexture(MainTex, value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset(MainTex); set => SetTextureOffset(MainTex, value); }
        public Vector2 mainTextureScale { get => scales.TryGetValue(MainTex, out var v) ? v : Vector2.one; set => scales[MainTex] = value; }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var v) ? v : 0f;

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => vectors[nameID] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => vectors.TryGetValue(nameID, out var v) ? v : default;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => textures.TryGetValue(nameID, out var v) ? v : null;

        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);
        public void SetTextureOffset(int nameID, Vector2 value) => offsets[nameID] = value;
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int nameID) => offsets.TryGetValue(nameID, out var v) ? v : Vector2.zero;
    }

    // Sorting layers by name; ids are handed out as names are first used ("Default" is 0).
    internal static class SortingLayers
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int> { ["Default"] = 0 };
        private static readonly Dictionary<int, string> names = new Dictionary<int, string> { [0] = "Default" };

        internal static int Id(string name)
        {
            lock (ids)
            {
                if (string.IsNullOrEmpty(name)) return 0;
                // An unknown name becomes a new layer, numbered 1, 2, … in order of first use; the
                // engine keeps only the layers in the project's settings instead.
                if (!ids.TryGetValue(name, out int id))
                {
                    id = ids.Count;
                    ids[name] = id;
                    names[id] = name;
                }
                return id;
            }
        }

        internal static string Name(int id)
        {
            lock (ids) return names.TryGetValue(id, out var n) ? n : "Default";
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        [SerializeField] private Material sharedMaterialValue;
        [System.NonSerialized] private Material instance;

        public string sortingLayerName
        {
            get => SortingLayers.Name(sortingLayerID);
            set => sortingLayerID = SortingLayers.Id(value);
        }

        public Material sharedMaterial
        {
            get => sharedMaterialValue;
            set { sharedMaterialValue = value; instance = null; }
        }

        // This renderer's own copy of the shared material, made on first use as the engine does.
        public Material material
        {
            get
            {
                if (sharedMaterialValue == null) return null;
                if (!ReferenceEquals(instance, sharedMaterialValue))
                {
                    instance = new Material(sharedMaterialValue);
                    instance.name = sharedMaterialValue.name + " (Instance)";
                    sharedMaterialValue = instance;
                }
                return instance;
            }
            set => sharedMaterial = value;
        }

        // World bounds: the local bounds' corners carried through the transform.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                Transform t = transform;
                return t == null ? local : t.TransformBounds(local);
            }
        }

        /// <summary>
        /// With no mesh here, a MeshRenderer or other renderer has a zero-size box at its
        /// transform's position, where the engine measures what it draws.
        /// </summary>
        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        private static Material defaultMaterial;

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }

        public SpriteRenderer()
        {
            defaultMaterial ??= new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
            sharedMaterial = defaultMaterial;
        }

        internal override Bounds LocalBounds() => sprite != null ? sprite.bounds : base.LocalBounds();
    }

    public class LineRenderer : Renderer
    {
        /// <summary>
        /// This holds two points, the engine's default count; with no positionCount here, an index
        /// past 1 throws IndexOutOfRangeException.
        /// </summary>
        private Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Font : Object
    {
    }

    // The text itself is kept; its MeshRenderer holds sorting and material as in the engine.
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}
