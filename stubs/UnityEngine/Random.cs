// Stand-in for UnityEngine.Random (Unity engine).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _rng = new System.Random(0);

        public static void InitState(int seed) { _rng = new System.Random(seed); }

        // Both ends inclusive, as Unity.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = _rng.Next(0, 0x1000001) / (float)0x1000000;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // Max exclusive; min when equal; reversed bounds count down from min, as Unity.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return minInclusive + (int)(_rng.NextDouble() * ((long)maxExclusive - minInclusive));
            if (minInclusive > maxExclusive) return minInclusive - (int)(_rng.NextDouble() * ((long)minInclusive - maxExclusive));
            return minInclusive;
        }
    }
}
