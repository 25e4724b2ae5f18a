using UnityEngine;
using TMPro;
using System.IO;

public class IMG2Sprite : MonoBehaviour
{
    //Singleton pattern
    private static IMG2Sprite _instance;
    /// <summary>
    /// Found in the scene on first access and cached; stays null if none exists.
    /// </summary>
    public static IMG2Sprite instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<IMG2Sprite>();
            }
            return _instance;
        }
    }

    public Sprite LoadNewSprite(string FilePath, float PixelsPerUnit = 100.0f)
    {
        // FilePath must exist and decode, since LoadTexture returns null otherwise.
        Texture2D texture = LoadTexture(FilePath);

        // Create a new Sprite using the loaded texture
        return Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0, 0), PixelsPerUnit);
    }


    public Texture2D LoadTexture(string FilePath)
    {
        if (File.Exists(FilePath))
        {
            byte[] bytes = File.ReadAllBytes(FilePath);

            // Create a new Texture2D sized just for the data coming from png
            Texture2D texture = new Texture2D(2, 2);

            // Load binary data into texture
            if (texture.LoadImage(bytes))
            {
                return texture;
            }
        }

        return null;
    }
    
}
