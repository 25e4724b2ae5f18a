/*
 * Runs the gear shop screen. Begin rebuilds one ShopOffer per product from the IAP store
 * controller and opens the screen through the Animator. End starts the closing animation, and
 * OnCloseAnimationCompleted hides the object afterward. UpdateAssets shows the ZINGER count in its
 * own label and builds an inventory entry for every other asset.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class GearShop : MonoBehaviour
{
  public UnityEvent BackButtonEvent;
  public ShopOffer ShopOffer;
  public GameObject OfferList;
  public TMP_Text ZingersCount;

  public InventoryItem InventoryItem;
  public GameObject Inventory;
  public TMP_Text InventoryMessage;

  public Image BackgroundImage;

  private Animator animator;

  public void Begin()
  {
    gameObject.SetActive(true);
    animator = GetComponent<Animator>();

    IStoreController controller = IAPManager.Instance.GetController();
    
    // Only active offers are found here; each is moved off the list before its ShopOffer component
    // is destroyed.
    foreach (ShopOffer shopOffer in OfferList.GetComponentsInChildren<ShopOffer>(false))
    {
      shopOffer.gameObject.transform.SetParent(null, false);
      Destroy(shopOffer);
    }
    
    foreach (Product product in controller.products.all)
    {
      ShopOffer shopOffer = Instantiate(this.ShopOffer);
      shopOffer.transform.SetParent(OfferList.transform, false);
      shopOffer.SetProduct(product);
    }

    animator.SetBool("OPEN", true);
  }

  public void End()
  {
    animator.SetBool("OPEN", false);
  }

  public void OnCloseAnimationCompleted()
  {
    gameObject.SetActive(false);
  }

  public void UpdateAssets(Dictionary<string, float> assets)
  {
    // Counts are cast to int, truncating, so 2.7 shows as 2.
    if (assets.ContainsKey("ZINGER"))
      ZingersCount.text = ((int)assets["ZINGER"]).ToString();
    else
      ZingersCount.text = "0";

    bool hasItems = false;

    // Includes inactive items; detaching removes them from the layout at once, because Destroy
    // only takes effect later in the frame.
    foreach (InventoryItem inventoryItem in Inventory.GetComponentsInChildren<InventoryItem>(true))
    {
      inventoryItem.gameObject.transform.SetParent(null, false);
      Destroy(inventoryItem.gameObject);
      Destroy(inventoryItem);
    }

    foreach (string key in assets.Keys)
    {
      if (key == "ZINGER")
        continue;
      int count = (int)assets[key];
      InventoryItem inventoryItem = Instantiate(this.InventoryItem);
      inventoryItem.name = "InventoryItem("+key+","+count+")";
      inventoryItem.gameObject.transform.SetParent(Inventory.transform, false);
      inventoryItem.Set(key, count);
      hasItems = true;
    }

    int messageWidth;
    if (hasItems)
    {
      InventoryMessage.text = "Your items: ";
      messageWidth = 300;
    }
    else
    {
      InventoryMessage.text = "YOU DON'T HAVE ANY ITEMS...";
      messageWidth = 700;
    }
    
    // The shorter label gets a narrower layout width so the items fit beside it.
    InventoryMessage.gameObject.GetComponent<LayoutElement>().preferredWidth = messageWidth;
  }

  public void OnBackButton()
  {
    BackButtonEvent.Invoke();
  }
}
