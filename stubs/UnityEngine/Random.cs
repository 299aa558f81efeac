// Stand-in for the engine's UnityEngine.Random (global random source).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        // Integer range: max is exclusive; when max <= min, min is returned.
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

        // Float range: both ends inclusive.
        public static float Range(float min, float max) => min + (max - min) * value;

        public static float value => rng.Next(0, 16777217) / 16777216f;
    }
}
