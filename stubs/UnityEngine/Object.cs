// Stand-in for the engine's UnityEngine.Object (skeleton; the engine-core helper fills it in).
namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class Component : Object
    {
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
    }

    public sealed class GameObject : Object
    {
    }
}
