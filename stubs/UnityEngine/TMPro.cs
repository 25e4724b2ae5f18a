// Engine stand-in: a plain replacement for TextMesh Pro (TMP_Text, TMP_InputField, TMP_InputValidator). No part of the game.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Center = 514 }

    // Not abstract here (unlike TMP), so a blank scene can hold one wherever the code asks for it.
    public class TMP_Text : MaskableGraphic
    {
        private string textValue = "";

        public virtual string text { get => textValue; set => textValue = value ?? ""; }
        public float fontSize { get; set; } = 36;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        public void SetText(string sourceText) => text = sourceText;
    }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        private string textValue = "";
        private OnChangeEvent changed = new OnChangeEvent();

        public OnChangeEvent onValueChanged { get => changed; set => changed = value; }
        public TMP_InputValidator inputValidator { get; set; }

        // Setting the text bypasses the validator and reports the change, as in TMP.
        public string text
        {
            get => textValue;
            set
            {
                value ??= "";
                if (value == textValue) return;
                textValue = value;
                changed.Invoke(textValue);
            }
        }

        // Host hook: typed characters appended at the end, each through the validator when one is set.
        public void ProcessTyped(string chars)
        {
            if (!IsActive() || !IsInteractable()) return;
            foreach (char typed in chars)
            {
                string t = textValue;
                int pos = t.Length;
                char ch = typed;
                if (inputValidator != null) ch = inputValidator.Validate(ref t, ref pos, typed);
                else t = t.Insert(pos, ch.ToString());
                if (ch == '\0') continue;
                textValue = t;
                changed.Invoke(textValue);
            }
        }
    }
}
