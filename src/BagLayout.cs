/*
 * Lays its children out in a near-square grid whenever its own rect changes size, filling rows
 * left to right and then top to bottom. It pins its own anchors and each child's anchors to the
 * top-left corner, so sizeDelta is the true size and anchoredPosition is an offset from that
 * corner. Cells in a partly filled last row are widened so that the row still spans the full
 * width. Each child is scaled so that its BaseHeight fits the cell.
 */
using UnityEngine;
using UnityEngine.EventSystems;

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
        int childCount = transform.childCount;
        // columnCount equals ceil(sqrt(childCount)) and rowCount equals ceil(childCount /
        // columnCount). For example, 5 children give 3 and 2.
        float sqrt = Mathf.Sqrt(childCount);
        float frac = sqrt - Mathf.Floor(sqrt);
        int columnCount = (int)sqrt;
        if (frac > 0)
        {
            ++columnCount;
        }
        int rowCount = Mathf.CeilToInt((float)childCount / columnCount);
        float cellHeight = height / rowCount;
        // A child designed at BaseHeight is scaled to 90% of the cell height, so a cell of 200
        // with BaseHeight 100 gives a scale of 1.8. A BaseHeight of zero or less keeps the scale
        // at 1.
        float sf = BaseHeight > 0 ? cellHeight * 0.9f / BaseHeight : 1;
        for (int i = 0; i < childCount; ++i)
        {
            RectTransform crt = transform.GetChild(i).GetComponent<RectTransform>();
            int c = i % columnCount;
            int r = i / columnCount;
            float cellWidth;
            // With 5 children in 3 columns the last row holds 5 % 3 = 2 cells, each half the
            // width. A full last row keeps the normal column width.
            if (r == rowCount - 1)
            {
                if (childCount % columnCount == 0)
                {
                    cellWidth = width / columnCount;
                }
                else
                {
                    cellWidth = width / (childCount % columnCount);
                }
            }
            else
            {
                cellWidth = width / columnCount;
            }

            crt.pivot = new Vector2(0.5f, 0.5f);
            crt.anchorMin = new Vector2(0, 1);
            crt.anchorMax = new Vector2(0, 1);
            crt.anchoredPosition = new Vector2((0.5f + c) * cellWidth, -(0.5f + r) * cellHeight);
            crt.sizeDelta = new Vector2(cellWidth, cellHeight);
            crt.localScale = new Vector3(sf, sf, 1);
        }
    }
}
