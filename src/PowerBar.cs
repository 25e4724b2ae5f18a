/*
 * Draws a three-part bar whose green, yellow and red widths are the Green, Yellow and Red
 * fractions of the usable width. Each part is capped so the three together never pass BarScale. It
 * runs every frame, and ExecuteInEditMode also runs it in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode()]
public class PowerBar : MonoBehaviour
{
    public RectTransform Container;
    public RectTransform GreenBar;
    public RectTransform YellowBar;
    public RectTransform RedBar;
    public float Green;
    public float Yellow;
    public float Red;
    public float BarScale = 1f;
    
    private void Update()
    {
        // Usable width is the container width minus the green bar's inset on both sides.
        var maxWidth = Container.sizeDelta.x - this.GreenBar.anchoredPosition.x * 2;
        var height = Container.sizeDelta.y;
        var total = this.BarScale;

        // Each part takes what is left of the budget. With BarScale 1, Green 0.6, Yellow 0.3 and
        // Red 0.5, the widths are 0.6, 0.3 and 0.1 of maxWidth.
        var green = this.Green < total ? this.Green : total;
        total -= green;
        var yellow = this.Yellow < total ? this.Yellow : total;
        total -= yellow;
        var red = this.Red < total ? this.Red : total;
        total -= red;

        GreenBar.sizeDelta = new Vector2(green * maxWidth, height);
        YellowBar.sizeDelta = new Vector2(yellow * maxWidth, height);
        RedBar.sizeDelta = new Vector2(red * maxWidth, height);
    }
}
