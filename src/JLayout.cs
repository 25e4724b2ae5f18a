/*
 * Arranges its children in one row across its own rect whenever that rect changes size, with each
 * child as tall as the row. Widths are shared in proportion to each child's LayoutElement
 * flexibleWidth, or 1 for a child without one, after Spacing is removed for each gap between
 * neighbours. Anchors are pinned to the top-left corner, so sizeDelta is the true size.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class JLayout : UIBehaviour
{
    public int Spacing;

    protected override void OnRectTransformDimensionsChange()
    {
        RectTransform rt = gameObject.GetComponent<RectTransform>();
        rt.pivot = new Vector2(0, 1);
        rt.anchorMin = new Vector2(0, 1);
        rt.anchorMax = new Vector2(0, 1);

        float width = rt.sizeDelta.x;
        float height = rt.sizeDelta.y;
        int childCount = transform.childCount;

        float totalWeight = 0;
        for (int i = 0; i < childCount; ++i)
        {
            LayoutElement le = transform.GetChild(i).GetComponent<LayoutElement>();
            float lw = le == null ? 1 : le.flexibleWidth;
            totalWeight += lw;
        }

        // remove space for the spacers
        width -= Spacing * (childCount - 1);

        float x = 0;
        for (int i = 0; i < childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            RectTransform crt = child.GetComponent<RectTransform>();
            LayoutElement le = child.GetComponent<LayoutElement>();

            float lw = le == null ? 1 : le.flexibleWidth;

            // For width 300, Spacing 10 and weights 1, 1 and 2, 280 remains, giving widths 70, 70
            // and 140 at x 0, 80 and 160.
            float childWidth = width * lw / totalWeight;

            crt.pivot = new Vector2(0, 1);
            crt.anchorMin = new Vector2(0, 1);
            crt.anchorMax = new Vector2(0, 1);
            crt.anchoredPosition = new Vector2(x, 0);
            crt.sizeDelta = new Vector2(childWidth, height);

            x += childWidth;
            x += Spacing;
        }
    }
}
