// Engine stand-in: a plain replacement for UnityEngine.Application. No part of the game.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        // Stand-in only: the host may set the version and platform the client reports.
        public static string version { get; set; } = "1.0.0";
        public static RuntimePlatform platform { get; set; } =
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer :
            OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static string absoluteURL { get; private set; } = "";
        public static event Action<string> deepLinkActivated;

        // Raised by Quit; the host ends its loop (the process is not killed).
        public static event Action quitting;
        public static bool isQuitting { get; private set; }

        public static void Quit()
        {
            if (isQuitting) return;
            isQuitting = true;
            PlayerPrefs.Save();
            quitting?.Invoke();
        }

        // A fresh start (Engine.Reset): no link opened the app yet, no listeners, not quitting.
        internal static void Reset()
        {
            absoluteURL = "";
            deepLinkActivated = null;
            isQuitting = false;
        }

        // Host hook (stand-in only): the app is opened through a deep link.
        public static void OpenDeepLink(string url)
        {
            absoluteURL = url;
            deepLinkActivated?.Invoke(url);
        }
    }
}
