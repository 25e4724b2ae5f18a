// Engine stand-in: a plain replacement for UnityEngine.Debug, writing to the console. No part of the game.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // Stand-in only: every logged line, for a host or test that listens; ToConsole = false keeps the console quiet.
        public static event Action<string> Logged;
        public static bool ToConsole { get; set; } = true;

        public static void Log(object message) => Write(message?.ToString() ?? "Null", false);
        public static void LogWarning(object message) => Write("Warning: " + (message?.ToString() ?? "Null"), false);
        public static void LogError(object message) => Write("Error: " + (message?.ToString() ?? "Null"), true);

        private static void Write(string line, bool error)
        {
            if (ToConsole) (error ? Console.Error : Console.Out).WriteLine(line);
            Logged?.Invoke(line);
        }
    }
}
