using TMPro;
using UnityEngine;

/// <summary>
/// One shared instance in the boot scene: renders String in Color and Alignment with a camera into
/// RenderTexture and hands back a material showing it, the way Compositor renders its layers.
/// </summary>
public class TextRender : MonoBehaviour
{
    public static TextRender Instance;

    public string String;
    public Color Color = Color.white;
    public TextAlignmentOptions Alignment;

    public TMP_Text Text;
    public RenderTexture RenderTexture;
    public Camera Camera;

    void Awake()
    {
        Instance = this;
    }

    public Material GetMaterial(Material baseMaterial)
    {
        Text.text = String;
        Text.color = Color;
        Text.alignment = Alignment;

        // The camera is enabled only for this explicit render, as in Compositor.
        Camera.enabled = true;
        Camera.Render();
        Texture2D texture2D = new Texture2D(RenderTexture.width, RenderTexture.height, TextureFormat.ARGB32, false);
        Graphics.CopyTexture(RenderTexture, texture2D);
        Camera.enabled = false;

        return new Material(baseMaterial)
        {
            name = "RenderedText",
            mainTexture = texture2D,
        };
    }
}
