// Engine stand-in: a plain replacement for UnityEngine's RenderTexture, which holds its own pixels. No part of the game.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        // A blank render texture asset, as a loaded scene's empty field gets: 512x512, the size the
        // game's Compositor copies from.
        internal RenderTexture() : this(512, 512, 24) { }

        public RenderTexture(int width, int height, int depth) : base(width, height)
        {
            wrapMode = TextureWrapMode.Clamp;
        }

        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);

        public static void ReleaseTemporary(RenderTexture temp) => temp.Release();

        public void Release() => SetSize(width, height);
    }
}
