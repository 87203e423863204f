// Stand-in for the engine's Random, over System.Random with a settable seed.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_rng = new System.Random(System.Environment.TickCount);

        public static void InitState(int seed) { s_rng = new System.Random(seed); }

        public static float value { get { return (float)s_rng.NextDouble(); } }

        // Inclusive of max, as the engine's float Range.
        public static float Range(float min, float max) { return min + (float)s_rng.NextDouble() * (max - min); }

        // Exclusive of max; min when the range is empty.
        public static int Range(int min, int max) { return max <= min ? min : s_rng.Next(min, max); }
    }
}
