// Stand-in for UnityEngine: Random, backed by a fixed-seed System.Random so runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rng = new System.Random(12345);
        public static float value => (float)rng.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    }
}
