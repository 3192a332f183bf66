// Stand-in for Unity's Random (the engine is not here): one seeded generator; InitState(seed) makes one seed give one sequence.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // [0, 1], both ends included.
        public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));

        // min included, max excluded; min when they are equal (counts down from min when max < min).
        public static int Range(int min, int max)
        {
            if (max >= min) return max == min ? min : rng.Next(min, max);
            return min - rng.Next(min - max);
        }

        // Both ends included.
        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
