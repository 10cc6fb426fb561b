// Stands in for the Unity engine: Random (seeded by Host.Seed).
namespace UnityEngine
{
    public static class Random
    {
        internal static System.Random s_random = new System.Random(0);

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max) { return min + (max - min) * (float)s_random.NextDouble(); }

        /// <summary>An int in [min, max), or min when max is not above it.</summary>
        public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
    }
}
