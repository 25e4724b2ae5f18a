/*
 * Opens the gear shop over a dimmed backdrop with the session's assets, and refreshes it whenever
 * an in-app purchase result arrives with new asset data.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GearShopScreenHandler : CricketMenu
{
    public GearShop GearShop;

    public override void OnStart()
    {
        GearShop.BackgroundImage.color = new Color(0f, 0f, 0f, 0.25f);
        // Begin runs before the first UpdateAssets call, and later purchase results feed the same
        // UpdateAssets method.
        GearShop.Begin();
        GearShop.UpdateAssets(GetSession().Assets);
        AddNetworkListener(CricketMessage.IN_APP_PURCHASE_RESULT,
            OnInAppPurchaseResult);
    }

    public void OnBackButton()
    {
        SwitchBack();
    }

    public void OnInAppPurchaseResult(byte type, object o)
    {
        var m = (InAppPurchaseResultMessage)o;
        GearShop.UpdateAssets(m.assets);
    }
}
