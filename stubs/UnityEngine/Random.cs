// Engine stand-in: a plain replacement for UnityEngine.Random (a seeded generator). No part of the game.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        // Max exclusive; an empty range gives min, as in Unity.
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;

        // Both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)(generator.Next(0x1000001) / (double)0x1000000) * (maxInclusive - minInclusive);
    }
}
