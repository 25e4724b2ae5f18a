/*
 * Dialog whose text label shows the given debug text.
 */
using TMPro;
using UnityEngine;

public class DebugDialog : Dialog
{
  public TMP_Text Text;

  internal void SetText(string debugText)
  {
    Text.text = debugText;
  }
}
