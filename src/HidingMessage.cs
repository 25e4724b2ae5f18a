/*
 * Message panel whose background is nearly clear when empty and half-opaque black while text
 * shows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HidingMessage : MonoBehaviour
{
  public TMP_Text Text;

  public void Start()
  {
    // Reapplies the starting text so the background matches it.
    SetText(Text.text);
  }

  public void Clear()
  {
    SetText("");
  }

  public void SetText(string message)
  {
    Image image = GetComponent<Image>();
    if (message == "")
      image.color = new Color(0, 0, 0, 0.1f);
    else
      image.color = new Color(0, 0, 0, 0.5f);
    Text.text = message;
  }
}
