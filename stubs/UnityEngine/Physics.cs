// Stand-in for the engine's physics types: colliders are boxes around their transforms (a sphere or capsule by its bounding box),
// queries test rays and points against the scene's active colliders, and a trigger collider that comes to overlap another raises
// OnTriggerEnter/OnTriggerExit on both objects once a frame; nothing else is simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Active<Collider>(layerMask))
                if (Enter(c.bounds, ray, out float d) && d <= maxDistance)
                    hits.Add(new RaycastHit { point = ray.origin + ray.direction * d, distance = d, collider = c });
            return hits.ToArray();
        }

        internal static IEnumerable<T> Active<T>(int layerMask) where T : Component =>
            EngineLoop.FindObjects(typeof(T), false).Cast<T>()
                .Where(c => (c is Collider c3 ? c3.enabled : ((Behaviour)(Component)c).enabled) && (layerMask & (1 << c.gameObject.layer)) != 0);

        // Where the ray enters the box (slab test): its distance from the origin, 0 when it starts inside.
        private static bool Enter(Bounds b, Ray ray, out float distance)
        {
            float near = 0f, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }

        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // Once a frame: pairs of a trigger and another collider whose boxes meet.
        internal static void Step()
        {
            var all = Active<Collider>(-1).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in all.Where(c => c.isTrigger))
                foreach (var b in all)
                    if (a != b && a.gameObject != b.gameObject && !now.Contains((b, a)) && Overlap(a.bounds, b.bounds))
                        now.Add((a, b));
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
                Tell(a, b, "OnTriggerEnter");
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList())
                Tell(a, b, "OnTriggerExit");
            touching = now;
        }

        private static bool Overlap(Bounds a, Bounds b)
        {
            for (int i = 0; i < 3; i++)
                if (a.max[i] < b.min[i] || b.max[i] < a.min[i]) return false;
            return true;
        }

        private static void Tell(Collider a, Collider b, string message)
        {
            foreach (var (self, other) in new[] { (a, b), (b, a) })
                if (self && other && !self.gameObject.asset)
                    foreach (var mb in self.GetComponents<MonoBehaviour>())
                        Messages.Call(mb, message, other);
        }

        internal static void Reset() => touching.Clear();
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point, int layerMask) =>
            Physics.Active<Collider2D>(layerMask).FirstOrDefault(c => c.Contains(point));
    }

    public struct LayerMask
    {
        // The engine's built-in layers; a project layer gets the next free user slot (8..31) the
        // first time its name is asked, standing in for the project's layer settings.
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5,
        };
        private static int nextUserLayer = 8;

        public static int NameToLayer(string layerName)
        {
            lock (layers)
            {
                if (layers.TryGetValue(layerName, out int layer)) return layer;
                if (nextUserLayer > 31) return -1;
                layers[layerName] = nextUserLayer;
                return nextUserLayer++;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // World bounds: the local box's corners carried through the transform.
        public Bounds bounds => transform.TransformBounds(LocalBounds());

        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBounds() => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds LocalBounds() => new Bounds(center, Vector3.one * (2f * radius));
    }

    // Upright (along y), as the engine's default direction.
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override Bounds LocalBounds() => new Bounds(center, new Vector3(2f * radius, Math.Max(height, 2f * radius), 2f * radius));
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        internal virtual bool Contains(Vector2 point) => false;

        // The point in the collider's own plane, less its offset.
        protected Vector2 Local(Vector2 point)
        {
            Vector3 p = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return new Vector2(p.x - offset.x, p.y - offset.y);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool Contains(Vector2 point)
        {
            Vector2 p = Local(point);
            return Math.Abs(p.x) <= size.x / 2f && Math.Abs(p.y) <= size.y / 2f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool Contains(Vector2 point) => Local(point).magnitude <= radius;
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7,
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }

        // The body sits where its transform is; moving it moves the transform (z kept).
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
    }

    public class SpringJoint2D : Behaviour
    {
    }
}
