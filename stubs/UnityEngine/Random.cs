// Stand-in for the engine's Random, over System.Random with a settable seed.
namespace UnityEngine
{
    public static class Random
    {
        static int s_seed = System.Environment.TickCount;
        static System.Random s_rng = new System.Random(s_seed);

        public static void InitState(int seed) { s_seed = seed; s_rng = new System.Random(seed); }

        public static int seed { get { return s_seed; } set { InitState(value); } }

        public static float value { get { return (float)s_rng.NextDouble(); } }

        // Inclusive of max, as the engine's float Range.
        public static float Range(float min, float max) { return min + (float)s_rng.NextDouble() * (max - min); }

        // Exclusive of max; min when the range is empty.
        public static int Range(int min, int max) { return max <= min ? min : s_rng.Next(min, max); }
    }
}
