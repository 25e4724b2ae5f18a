/*
 * One inventory entry showing an asset's icon and count, with ZeroColor used when the count is
 * zero.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryItem : MonoBehaviour
{
  public RawImage Image;
  public TMP_Text Count;
  public Color DefaultColor;
  public Color ZeroColor;

  private string assetType;
  private int assetCount;
  
  internal void Set(string type, int count)
  {
    Image.texture = IAPManager.Instance.GetAssetIcon(type);
    assetType = type;
    SetAssetCount(count);
  }

  public string GetAssetType()
  {
    return assetType;
  }

  public int GetAssetCount()
  {
    return assetCount;
  }

  public void SetAssetCount(int count, bool updateSize = true)
  {
    assetCount = count;
    Count.text = ""+count;
    if (updateSize)
      Count.rectTransform.sizeDelta = new Vector2(Count.text.Length * 40, 100);
    if (count == 0)
      Count.color = ZeroColor;
    else
      Count.color = DefaultColor;
  }
}
