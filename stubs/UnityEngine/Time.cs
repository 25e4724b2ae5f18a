// Engine stand-in: a plain replacement for UnityEngine.Time. No part of the game.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private const float FixedDeltaTime = 0.02f;
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        // The time of the latest fixed (physics) step, as Unity reports it during Update.
        public static float fixedTime => (float)System.Math.Floor(time / FixedDeltaTime) * FixedDeltaTime;
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        // Called by the engine at the start of each frame.
        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
        }

        internal static void Reset()
        {
            deltaTime = 0;
            time = 0;
        }
    }
}
