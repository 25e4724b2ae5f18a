/*
 * Shows a result text; its button raises OnClick and then closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class ResultDialog : Dialog
{
    public UnityEvent OnClick;
    public TMP_Text Text;

    internal void SetText(string text)
    {
        this.Text.text = text;
    }

    public void OnButton()
    {
        OnClick.Invoke();
        this.OnClose();
    }
}
