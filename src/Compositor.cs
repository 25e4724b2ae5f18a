/*
 * Flattens a set of textures into one 512x512 image. SetTextures shows each texture on a RawImage
 * layer. GetTexture2D renders those layers once with the camera into RenderTexture, copies the
 * result and then hides every layer and the camera again. Because of that reset, SetTextures must
 * be called again before each new composite.
 */
using UnityEngine;
using UnityEngine.UI;

public class Compositor : MonoBehaviour
{
    private const int TEXTURE_WIDTH = 512;
    private const int TEXTURE_HEIGHT = 512;

    public Color BackgroundColor = new Color(0f, 0f, 0f, 0f);
    public RenderTexture RenderTexture;
    public RawImage[] Layers;
    public Camera Camera;

    public void SetTextures(Texture2D[] textures)
    {
        foreach (RawImage layer in Layers)
        {
            layer.enabled = false;
        }

        // Passing more textures than there are Layers would index past Layers. Layers beyond the
        // texture count stay hidden from the loop above.
        for (int i = 0; i < textures.Length; i++)
        {
            Layers[i].texture = textures[i];
            Layers[i].enabled = true;
        }
    }

    public Material GetMaterial(Material baseMaterial)
    {
        // Each call builds a new material copied from baseMaterial and a new texture, so every
        // caller gets its own instance.
        return new Material(baseMaterial)
        {
            name = "CompositedTextures",
            mainTexture = GetTexture2D(),
        };
    }

    public Texture2D GetTexture2D()
    {
        // Render
        Camera.enabled = true;
        Camera.Render();
        Texture2D texture2D = new Texture2D(TEXTURE_WIDTH, TEXTURE_HEIGHT, TextureFormat.ARGB32, false);
        // CopyTexture copies whole textures, so RenderTexture has to be 512x512 to match the new
        // texture.
        Graphics.CopyTexture(RenderTexture, texture2D);

        // Reset
        foreach (RawImage layer in Layers)
        {
            layer.enabled = false;
        }
        Camera.enabled = false;

        return texture2D;
    }
}
