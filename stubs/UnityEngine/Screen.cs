// Engine stand-in: a plain replacement for UnityEngine.Screen. No part of the game.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
    }

    public static class Screen
    {
        private static ScreenOrientation screenOrientation = ScreenOrientation.Portrait;

        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        // Turning between portrait and landscape swaps the screen's width and height, as a device does.
        public static ScreenOrientation orientation
        {
            get => screenOrientation;
            set
            {
                bool wasLandscape = screenOrientation >= ScreenOrientation.LandscapeLeft;
                screenOrientation = value;
                if (wasLandscape != value >= ScreenOrientation.LandscapeLeft) (width, height) = (height, width);
            }
        }
    }
}
