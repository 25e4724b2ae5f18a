// Engine stand-in: a plain replacement for UnityEngine's Texture2D (PNG/JPEG through StbImageSharp and StbImageWriteSharp). No part of the game.
using System;
using System.IO;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        // A blank texture asset, as a loaded scene's empty field gets.
        internal Texture2D() : this(2, 2) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
            format = textureFormat;
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public void SetPixels32(Color32[] colors) => Array.Copy(colors, pixels, pixels.Length);

        // The stand-in keeps one copy of the pixels, so there is nothing to upload.
        public void Apply(bool updateMipmaps = true) { }

        /// <summary>Copies the given rect of RenderTexture.active into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                int fy = sy + y, ty = destY + y;
                if (fy < 0 || fy >= from.height || ty < 0 || ty >= height) continue;
                for (int x = 0; x < w; x++)
                {
                    int fx = sx + x, tx = destX + x;
                    if (fx < 0 || fx >= from.width || tx < 0 || tx >= width) continue;
                    pixels[ty * width + tx] = from.pixels[fy * from.width + fx];
                }
            }
        }

        /// <summary>Decodes a PNG or JPEG; the texture takes the image's size. False when the data is no image.</summary>
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            SetSize(image.Width, image.Height);
            format = TextureFormat.RGBA32;
            for (int y = 0; y < image.Height; y++)
            {
                int src = (image.Height - 1 - y) * image.Width * 4;
                for (int x = 0; x < image.Width; x++, src += 4)
                    pixels[y * image.Width + x] = new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]);
            }
            return true;
        }

        /// <summary>Encodes the pixels as an RGBA PNG, top row first as the file has it.</summary>
        public byte[] EncodeToPNG()
        {
            byte[] data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                int dst = (height - 1 - y) * width * 4;
                for (int x = 0; x < width; x++, dst += 4)
                {
                    Color32 c = pixels[y * width + x];
                    data[dst] = c.r; data[dst + 1] = c.g; data[dst + 2] = c.b; data[dst + 3] = c.a;
                }
            }
            using MemoryStream stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }
}
