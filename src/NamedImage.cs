using System;
using UnityEngine;

/// <summary>
/// An image with the name it is looked up by.
/// </summary>
[Serializable]
public class NamedImage
{
    public string name;
    public Texture2D image;
}
