/*
 * Shows one store product's localized title and price, with one payout entry for each payout in
 * its definition. Clicking starts the purchase of that product through IAPManager, so SetProduct
 * must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using TMPro;

public class ShopOffer : MonoBehaviour
{
    public TMP_Text Name;
    public TMP_Text BuyButtonText;
    public ShopOfferPayout ShopOfferPayout;
    public GameObject PayoutList;

    private Product product;

    public void SetProduct(Product product)
    {
        this.product = product;
        this.Name.text = product.metadata.localizedTitle;
        this.BuyButtonText.text = product.metadata.localizedPriceString;

        // Existing entries are not cleared, so calling SetProduct again adds more entries.
        foreach (var definition in product.definition.payouts) {
            var payout = GameObject.Instantiate(this.ShopOfferPayout);
            payout.transform.SetParent(PayoutList.transform, false);
            payout.SetPayoutDefinition(definition);
        }
    }

    public void OnClick()
    {
        IAPManager.Instance.InitiatePurchase(this.product);
    }
}
