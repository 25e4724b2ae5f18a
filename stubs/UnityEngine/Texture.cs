// Engine stand-in: a plain replacement for UnityEngine's Texture and its enums. No part of the game.
using System;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    /// <summary>A texture holds real pixels: row 0 is the bottom row, as in Unity.</summary>
    public class Texture : Object
    {
        internal Color32[] pixels;
        private int texWidth, texHeight;

        public int width => texWidth;
        public int height => texHeight;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

        protected Texture(int width, int height)
        {
            name = "";
            SetSize(width, height);
        }

        internal void SetSize(int width, int height)
        {
            texWidth = width;
            texHeight = height;
            pixels = new Color32[width * height];
        }

        // One texel fetch with the wrap mode applied to the index.
        private Color Texel(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Math.Clamp(x, 0, texWidth - 1);
                y = Math.Clamp(y, 0, texHeight - 1);
            }
            else
            {
                x = (x % texWidth + texWidth) % texWidth;
                y = (y % texHeight + texHeight) % texHeight;
            }
            return pixels[y * texWidth + x];
        }

        /// <summary>Samples at texture coordinates (u, v), (0, 0) the bottom-left corner, by the filter mode.</summary>
        internal Color Sample(float u, float v)
        {
            float tx = u * texWidth - 0.5f, ty = v * texHeight - 0.5f;
            if (filterMode == FilterMode.Point) return Texel((int)Math.Round(tx), (int)Math.Round(ty));
            int x0 = (int)Math.Floor(tx), y0 = (int)Math.Floor(ty);
            float fx = tx - x0, fy = ty - y0;
            Color bottom = Color.Lerp(Texel(x0, y0), Texel(x0 + 1, y0), fx);
            Color top = Color.Lerp(Texel(x0, y0 + 1), Texel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(bottom, top, fy);
        }
    }
}
