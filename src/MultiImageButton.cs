/*
 * A Button that tints every child Graphic, not only its target graphic, with the ColorBlock color
 * for the current selection state. The tint fades over fadeDuration unless the transition is
 * instant.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiImageButton : Button
{
    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        var targetColor = state switch
        {
            SelectionState.Disabled => this.colors.disabledColor,
            SelectionState.Highlighted => this.colors.highlightedColor,
            SelectionState.Normal => this.colors.normalColor,
            SelectionState.Pressed => this.colors.pressedColor,
            SelectionState.Selected => this.colors.selectedColor,
            _ => Color.white
        };

        
        // Apply the color transition to all child Graphic components
        foreach (var graphic in GetComponentsInChildren<Graphic>())
        {
            // The trailing true arguments make the fade ignore time scale and include alpha.
            graphic.CrossFadeColor(targetColor, instant ? 0f : this.colors.fadeDuration, true, true);
        }
    }
}
