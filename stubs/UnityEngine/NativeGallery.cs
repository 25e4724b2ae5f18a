// Plugin stand-in: a plain replacement for the NativeGallery plugin. The "gallery" is the image file named by the environment variable CRICKET_GALLERY_IMAGE. No part of the game.
using System;
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public delegate void MediaPickCallback(string path);

    /// <summary>Calls back at once with the path in CRICKET_GALLERY_IMAGE, or null (as if the user cancelled) when it is unset or no such file exists.</summary>
    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        string path = Environment.GetEnvironmentVariable("CRICKET_GALLERY_IMAGE");
        callback?.Invoke(!string.IsNullOrEmpty(path) && File.Exists(path) ? path : null);
        return Permission.Granted;
    }

    /// <summary>Reads the image file into a new texture (maxSize is not applied: the image keeps its own size).</summary>
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
    {
        if (string.IsNullOrEmpty(imagePath)) throw new ArgumentException("Parameter 'imagePath' is null or empty!");
        if (!File.Exists(imagePath)) throw new FileNotFoundException("File not found at " + imagePath);

        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(File.ReadAllBytes(imagePath)))
        {
            Debug.LogWarning("Couldn't load image at path: " + imagePath);
            return null;
        }
        texture.name = Path.GetFileNameWithoutExtension(imagePath);
        return texture;
    }
}
