/*
 * Builds a table of UI rows from prefabs under this object and lays it out by hand. Clear rebuilds
 * the optional title and heading rows. Each AddRow appends one cell per column, and SetCell fills
 * the newest row through the shared cells array. Update does the layout when the size recorded by
 * OnRectTransformDimensionsChange differs from the last laid-out size.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DataTable : UIBehaviour
{
  /// <summary>
  /// Width is a relative weight, not pixels; a FontSize above zero overrides the table's FontSize
  /// for data cells.
  /// </summary>
  [Serializable]
  public struct Column
  {
    public string Name;
    public TextAlignmentOptions TextAlign;
    public GameObject CellPrefab;
    public int FontSize;
    public int Width;
  }

  public Column[]Columns;
  public int RowHeight;
  public string Title;
  /// <summary>
  /// The row added when the table already holds HighlightRow + 1 children uses HighlightRowPrefab;
  /// a negative value turns this off.
  /// </summary>
  public int HighlightRow;
  public int FontSize;
  public GameObject TitlePrefab;
  public GameObject TableCellPrefab;
  public GameObject OddRowPrefab;
  public GameObject EvenRowPrefab;
  public GameObject HighlightRowPrefab;
  public GameObject HeadingRowPrefab;
  public GameObject HeadingCellPrefab;
  public GameObject TotalCellPrefab;
  public GameObject TotalRowPrefab;

  private bool hasHeading;
  private GameObject[] cells;

  private Vector2 newSize;
  private Vector2 currentSize;

  public void Clear()
  {
    cells = new GameObject[Columns.Length];

    foreach (Transform child in transform)
      GameObject.Destroy(child.gameObject);
    // Destroy only takes effect later in the frame, so detaching sets childCount to zero at once
    // and AddRow counts only the rebuilt rows.
    transform.DetachChildren();

    if (Title.Length > 0)
    {
      GameObject titleRow = Instantiate(TitlePrefab);
      titleRow.name = "TitleRow";
      titleRow.transform.SetParent(transform, false);

      TMP_Text text = titleRow.GetComponentInChildren<TMP_Text>();
      text.text = Title;
    }

    hasHeading = false;
    foreach (Column column in Columns)
    {
      if (column.Name.Length > 0)
      {
        hasHeading = true;
        break;
      }
    }

    if (hasHeading)
    {
      GameObject headingRow = Instantiate(HeadingRowPrefab);
      headingRow.name = "HeadingRow";
      headingRow.transform.SetParent(transform, false);

      foreach (Column column in Columns)
      {
        GameObject cell = Instantiate(HeadingCellPrefab);
        cell.name = column.Name;
        cell.transform.SetParent(headingRow.transform, false);

        TMP_Text text = cell.GetComponentInChildren<TMP_Text>();
        text.text = column.Name;
        text.alignment = column.TextAlign;
        if (FontSize > 0)
          text.fontSize = FontSize;
      }
    }

    // Zeroing the laid-out size makes the next Update lay out the new rows even when the rect size
    // has not changed.
    currentSize = new Vector2(0,0);
  }

  public void AddRow()
  {
    // childCount includes the title and heading rows. Example: with both present, the first data
    // row is added at childCount 2 and gets OddRowPrefab; with HighlightRow 3, the row added at
    // childCount 4 gets HighlightRowPrefab.
    if (HighlightRow >= 0 && transform.childCount == HighlightRow + 1)
      AddRow(HighlightRowPrefab);
    else
      AddRow(transform.childCount % 2 == 0 ? OddRowPrefab : EvenRowPrefab);
  }

  public void AddTotalRow()
  {
    AddRow(TotalRowPrefab, TotalCellPrefab);
  }

  public void AddRow(GameObject rowPrefab, GameObject cellPrefab = null)
  {
    GameObject row = Instantiate(rowPrefab);
    row.name = "Row";
    row.transform.SetParent(transform, false);

    int c = 0;
    foreach (Column column in Columns)
    {
      GameObject prefab = (column.CellPrefab == null) ? TableCellPrefab : column.CellPrefab;
      if (cellPrefab != null)
        prefab = cellPrefab;

      GameObject cell = Instantiate(prefab);
      cell.name = column.Name;
      cell.transform.SetParent(row.transform, false);

      TMP_Text text = cell.GetComponentInChildren<TMP_Text>();
      text.text = "";

      cells[c++] = cell;
    }
  }

  public void SetIntegerCell(int index, int value)
  {
    SetCell(index, value.ToString());
  }

  public void SetCell(int index, string value)
  {
    Column column = Columns[index];

    TMP_Text text = cells[index].GetComponentInChildren<TMP_Text>();
    text.text = value;
    text.alignment = column.TextAlign;
    // Font size comes from the column, then from the table; if both are zero or less, the prefab's
    // size stays.
    if (column.FontSize > 0)
      text.fontSize = column.FontSize;
    else
    {
      if (FontSize > 0)
        text.fontSize = FontSize;
    }
  }

  public void Update()
  {
    if (currentSize.Equals(newSize))
      return;

    RectTransform myTable = gameObject.GetComponent<RectTransform>();
    float width = newSize.x;
    // Nothing is laid out until there is a width and at least one row; currentSize stays unchanged
    // so a later frame tries again.
    if (width == 0 || myTable.childCount == 0)
      return;

    currentSize = newSize;

    float totalWidth = 0f;
    foreach (Column column in Columns)
      totalWidth += column.Width;

    int rowIndex = 0;
    // The lookup returns this object's own RectTransform, and enumerating a Transform visits its
    // direct children, so this loop walks the rows and the inner loop walks each row's cells.
    foreach (RectTransform rowTransform in GetComponentInChildren<RectTransform>())
    {
      rowTransform.pivot = new Vector2(0, 1);
      rowTransform.anchorMin = new Vector2(0, 1);
      rowTransform.anchorMax = new Vector2(0, 1);

      int cellIndex = 0;
      float colStart = 0f;

      rowTransform.sizeDelta = new Vector2(width, RowHeight);

      foreach (RectTransform cellTransform in rowTransform.GetComponentInChildren<RectTransform>())
      {
        Column column = Columns[cellIndex];

        cellTransform.pivot = new Vector2(0, 1);
        cellTransform.anchorMin = new Vector2(0, 1);
        cellTransform.anchorMax = new Vector2(0, 1);
        cellTransform.localPosition = new Vector2(colStart, 0);

        // Example: weights 2, 1, 1 and width 400 give cells of 200, 100, 100 starting at 0, 200,
        // 300.
        float cellWidth = column.Width * width / totalWidth;
        cellTransform.sizeDelta = new Vector2(cellWidth, RowHeight);

        ++cellIndex;
        colStart += cellWidth;
      }

      ++rowIndex;
    }

    // Height is RowHeight per child, e.g. five rows at 30 give 150.
    myTable.sizeDelta = new Vector2(width, rowIndex * RowHeight);
  }

  protected override void OnRectTransformDimensionsChange()
  {
    RectTransform myTable = gameObject.GetComponent<RectTransform>();
    myTable.pivot = new Vector2(0, 1);
    myTable.anchorMin = new Vector2(0, 1);
    myTable.anchorMax = new Vector2(0, 1);

    newSize = myTable.sizeDelta;
  }
}
