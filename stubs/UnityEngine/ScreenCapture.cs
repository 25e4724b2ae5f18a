// Engine stand-in: a plain replacement for UnityEngine's ScreenCapture (nothing is drawn, so the capture is blank). No part of the game.
namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);
    }
}
