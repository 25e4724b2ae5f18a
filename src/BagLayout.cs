using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lays its children out in a top-left-anchored grid and scales each one to fit its cell height.
/// </summary>
public class BagLayout : UIBehaviour
{
    public float BaseHeight;

    protected override void OnRectTransformDimensionsChange()
    {
        RectTransform rt = gameObject.GetComponent<RectTransform>();
        rt.pivot = new Vector2(0, 1);
        rt.anchorMin = new Vector2(0, 1);
        rt.anchorMax = new Vector2(0, 1);

        float width = rt.sizeDelta.x;
        float height = rt.sizeDelta.y;
        int num = transform.childCount;
        // Rows equals ceil(sqrt(num)) and columns equals ceil(num / rows). For example, 5 children
        // give 3 and 2.
        float sqrt = Mathf.Sqrt(num);
        float frac = sqrt - Mathf.Floor(sqrt);
        int rows = (int)sqrt;
        if (frac > 0)
        {
            ++rows;
        }
        int columns = Mathf.CeilToInt((float)num / (float)rows);
        // Cell height divides by columns and not rows, because r = i / rows is used as the
        // vertical index.
        float oheight = height / columns;
        // The 0.9 leaves a 10% margin. When BaseHeight is 0 or less, children keep scale 1.
        float sf = BaseHeight > 0 ? oheight * 0.9f / BaseHeight : 1;
        for (int i = 0; i < num; ++i)
        {
            RectTransform crt = transform.GetChild(i).GetComponent<RectTransform>();
            int c = i % rows;
            int r = i / rows;
            float owidth;
            // The last line may be partly filled. Its cells widen to share the full width, so 5
            // children in lines of 3 put the last 2 at width/2.
            if (r == columns - 1)
            {
                if (num % rows == 0)
                {
                    owidth = width / rows;
                }
                else
                {
                    owidth = width / (num % rows);
                }
            }
            else
            {
                owidth = width / rows;
            }

            crt.pivot = new Vector2(0.5f, 0.5f);
            crt.anchorMin = new Vector2(0, 1);
            crt.anchorMax = new Vector2(0, 1);
            crt.anchoredPosition = new Vector2((0.5f + c) * owidth, -(0.5f + r) * oheight);
            crt.sizeDelta = new Vector2(owidth, oheight);
            crt.localScale = new Vector3(sf, sf, 1);
        }
    }
}
