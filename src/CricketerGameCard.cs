/*
 * Dresses a card mesh with three materials. Slot 0 gets a material rendered by the shared
 * TextRender from the given text in centered white, slot 1 keeps the mesh's current second
 * material, and slot 2 gets the photo. EnableBorder toggles a separate border object.
 */
using UnityEngine;
using TMPro;

public class CricketerGameCard : GameCard
{
    public Material TextMaterial;
    public GameObject Border;

    public void Load(string text, Material photo)
    {
        MeshRenderer meshRenderer = Card.GetComponent<MeshRenderer>();
        TextRender textRender = TextRender.Instance;
        textRender.String = text;
        textRender.Color = Color.white;
        textRender.Alignment = TextAlignmentOptions.Center;

        Material[] materials = new Material[3];
        materials[0] = textRender.GetMaterial(TextMaterial);
        // The card mesh must already have at least two materials for this read to succeed.
        materials[1] = meshRenderer.materials[1];
        materials[2] = photo;
        meshRenderer.materials = materials;
    }

    public void EnableBorder(bool enabled)
    {
        Border.SetActive(enabled);
    }
}
