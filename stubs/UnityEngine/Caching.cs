// Stand-in for the engine's Caching (downloaded asset bundle cache): the stand-in keeps no cache.
namespace UnityEngine
{
    public static class Caching
    {
        // Nothing is cached, so clearing always succeeds.
        public static bool ClearCache() => true;
    }
}
