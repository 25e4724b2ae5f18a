// Engine stand-in: a plain replacement for UnityEngine's Graphics (Blit by sampling, CopyTexture). No part of the game.
using System;

namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, Vector2.one, Vector2.zero);

        /// <summary>Each dest pixel samples source at uv * scale + offset (a scale of -1 with offset 1 flips);
        /// dest becomes the active render texture, as in Unity.</summary>
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset)
        {
            Color32[] result = new Color32[dest.width * dest.height];
            for (int y = 0; y < dest.height; y++)
            {
                float v = (y + 0.5f) / dest.height * scale.y + offset.y;
                for (int x = 0; x < dest.width; x++)
                {
                    float u = (x + 0.5f) / dest.width * scale.x + offset.x;
                    result[y * dest.width + x] = source.Sample(u, v);
                }
            }
            dest.pixels = result;
            RenderTexture.active = dest;
        }

        /// <summary>Copies src's pixels into dst; where sizes differ, the overlapping bottom-left part.</summary>
        public static void CopyTexture(Texture src, Texture dst)
        {
            int w = Math.Min(src.width, dst.width), h = Math.Min(src.height, dst.height);
            for (int y = 0; y < h; y++)
                Array.Copy(src.pixels, y * src.width, dst.pixels, y * dst.width, w);
        }
    }
}
