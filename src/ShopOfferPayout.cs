/*
 * Shows a payout's quantity and the icon IAPManager gives for its subtype, using the same texture
 * for the image and its shadow.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using TMPro;

public class ShopOfferPayout : MonoBehaviour
{
    public TMP_Text Quantity;
    public RawImage Image;
    public RawImage Shadow;

    public void SetPayoutDefinition(PayoutDefinition payoutDefinition)
    {
        Quantity.text = payoutDefinition.quantity.ToString();
        var tex = IAPManager.Instance.GetAssetIcon(payoutDefinition.subtype);
        this.Image.texture = tex;
        this.Shadow.texture = tex;
    }
}
