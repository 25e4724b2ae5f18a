// Engine stand-in: a plain replacement for UnityEngine.UI (graphics, selectables, layout). No part of the game.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color graphicColor = Color.white;
        private Color tint = Color.white;
        private Material graphicMaterial;

        public virtual Color color { get => graphicColor; set => graphicColor = value; }
        public virtual Material material { get => graphicMaterial; set => graphicMaterial = value; }
        public RectTransform rectTransform => GetComponent<RectTransform>();

        // Nothing is drawn, so the fade's target tint is taken at once.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            tint = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, tint.a);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color32(255, 255, 255, 255),
            highlightedColor = new Color32(245, 245, 245, 255),
            pressedColor = new Color32(200, 200, 200, 255),
            selectedColor = new Color32(245, 245, 245, 255),
            disabledColor = new Color32(200, 200, 200, 128),
            fadeDuration = 0.1f
        };
    }

    public class Selectable : UIBehaviour
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        private static readonly List<Selectable> selectables = new List<Selectable>();
        private bool isInteractable = true;
        private ColorBlock colorBlock = ColorBlock.defaultColorBlock;
        private Graphic target;

        public ColorBlock colors { get => colorBlock; set => colorBlock = value; }
        public Graphic targetGraphic { get => target; set => target = value; }

        public bool interactable
        {
            get => isInteractable;
            set
            {
                if (isInteractable == value) return;
                isInteractable = value;
                DoStateTransition(currentSelectionState, false);
            }
        }

        public bool IsInteractable() => isInteractable;

        /// <summary>
        /// Only Normal and Disabled ever come out here, so the highlighted, pressed and selected
        /// colours are never applied; Unity's Selectable moves through those states on pointer and
        /// selection events.
        /// </summary>
        protected SelectionState currentSelectionState => IsInteractable() ? SelectionState.Normal : SelectionState.Disabled;

        protected override void OnEnable()
        {
            selectables.Add(this);
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable() => selectables.Remove(this);

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (!target) return;
            Color tint = state switch
            {
                SelectionState.Highlighted => colorBlock.highlightedColor,
                SelectionState.Pressed => colorBlock.pressedColor,
                SelectionState.Selected => colorBlock.selectedColor,
                SelectionState.Disabled => colorBlock.disabledColor,
                _ => colorBlock.normalColor
            };
            target.CrossFadeColor(tint, instant ? 0f : colorBlock.fadeDuration, true, true);
        }

        public Selectable FindSelectableOnLeft() => FindSelectable(-Vector3.right);
        public Selectable FindSelectableOnRight() => FindSelectable(Vector3.right);

        // Automatic navigation: the nearest active, interactable selectable lying in the direction.
        private Selectable FindSelectable(Vector3 dir)
        {
            Vector3 from = transform.position;
            float best = 0;
            Selectable found = null;
            foreach (Selectable s in selectables)
            {
                if (s == this || !s || !s.IsInteractable() || !s.IsActive()) continue;
                Vector3 v = s.transform.position - from;
                float dot = Vector3.Dot(dir, v);
                if (dot <= 0) continue;
                float score = dot / v.sqrMagnitude;
                if (score > best) { best = score; found = s; }
            }
            return found;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => clicked; set => clicked = value; }

        /// <summary>
        /// Any pointer button clicks here, as the event data is ignored; Unity's Button invokes
        /// onClick only for the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) clicked.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        private float sliderValue;
        private SliderEvent changed = new SliderEvent();

        /// <summary>
        /// Setting minValue or maxValue leaves the current value unclamped; Unity's Slider clamps
        /// it again to the new range.
        /// </summary>
        public float minValue { get; set; } = 0;
        public float maxValue { get; set; } = 1;
        public SliderEvent onValueChanged { get => changed; set => changed = value; }

        public float value
        {
            get => sliderValue;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == sliderValue) return;
                sliderValue = v;
                changed.Invoke(v);
            }
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        private bool focused;

        public void ActivateInputField() => focused = IsActive() && IsInteractable();
        public void DeactivateInputField() => focused = false;
        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
    }

    public class LayoutElement : UIBehaviour
    {
        public virtual float flexibleWidth { get; set; } = -1;
        public virtual float preferredWidth { get; set; } = -1;
    }
}
