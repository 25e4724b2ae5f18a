using System;
using System.Collections.Generic;
using System.Linq;
using CricketHost;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static SeasonTests;

// The gear shop, purchases (unpaid unless a test completes one), the store's and sign-in services' start.
public class ShopTests
{
    // A new player with a club, on the gear shop opened from the league table.
    static GearShop OpenShop(Host host, string email)
    {
        SignUpWithClub(host, email);
        Go(host, "OnShopButton", "GearShopScreen");
        return host.Menu<GearShopScreenHandler>().GearShop;
    }

    [Fact]
    public void ShopListsTheCatalogsOffersAndInventoryAndClosesWithItsBackButton()
    {
        var (server, host) = Harness.Start("shop-screen");
        try
        {
            GearShop shop = OpenShop(host, "a@shop.org");
            string screen = host.Show();
            Assert.Contains("OfferList/ShopOffer(Clone)/Name \"100 Zingers\"", screen);
            Assert.Contains("OfferList/ShopOffer(Clone)/BuyButtonText \"$1.99\"", screen);
            Assert.Contains("ZingersCount \"0\"", screen);
            Assert.Contains("InventoryMessage \"YOU DON'T HAVE ANY ITEMS...\"", screen);
            ShopOffer[] offers = shop.OfferList.GetComponentsInChildren<ShopOffer>();
            Assert.Equal(new[] { "100 Zingers", "500 Zingers", "Power-up Pack" }, offers.Select(o => o.Name.text));
            // offers[2] is the Power-up Pack, following the order asserted just above.
            ShopOfferPayout[] pack = offers[2].PayoutList.GetComponentsInChildren<ShopOfferPayout>();
            // Each payout reads as its quantity text followed by the name of its image's texture.
            Assert.Equal(new[] { "3 BATTER1", "3 BOWLER1" }, pack.Select(p => p.Quantity.text + " " + p.Image.texture.name));
            Go(host, "GearShop.OnBackButton", "LeagueTableScreen");
            // Over the squad screen: an upgrade the ZINGERs don't cover opens it, its back button closes it.
            Go(host, "OnSquadButton", "SquadScreen");
            shop = host.Menu<SquadScreenHandler>().GearShop;
            // The screen is not used until a cricketer name is shown, which means the squad data
            // has arrived.
            Assert.True(host.RunUntil(() => host.Menu<SquadScreenHandler>().CricketerName.text != ""));
            Assert.False(shop.gameObject.activeSelf);
            // A new player holds no ZINGERs, so the upgrade can't be paid for and the shop overlay
            // opens instead.
            host.Execute("OnUpgradeButton");
            Assert.True(shop.gameObject.activeSelf);
            host.Execute("GearShop.OnBackButton");
            Assert.True(host.RunUntil(() => !shop.gameObject.activeSelf));
        }
        finally { Harness.Stop(server); }
    }

    [Fact]
    public void APurchaseAnswersUnpaidAndOnlyATestsCompletedPurchaseGrantsItsPayouts()
    {
        var (server, host) = Harness.Start("shop-buy");
        List<string> log = new List<string>();
        // The delegate is kept in a variable because removing it in finally needs the same
        // instance that was added.
        Action<string> listen = log.Add;
        Debug.Logged += listen;
        try
        {
            GearShop shop = OpenShop(host, "b@shop.org");
            // The click ends in a logged purchase failure for the Power-up Pack, and the session
            // gains no assets.
            host.Execute("ShopOffer.OnClick");
            Assert.Contains(log, l => l.StartsWith("IAPManager - OnPurchaseFailed: Power-up Pack"));
            Assert.Empty(Main.Instance.GetSession().Assets);

            StoreController store = (StoreController)IAPManager.Instance.GetController();
            // Completing the pack returns Pending, yet its payouts still arrive: the BATTER1 and
            // BOWLER1 counts below come from it, and the 100 ZINGERs come from zingers_100.
            Assert.Equal(PurchaseProcessingResult.Pending, store.CompleteTestPurchase("powerup_pack"));
            store.CompleteTestPurchase("zingers_100");
            Assert.True(host.RunUntil(() => shop.ZingersCount.text == "100"));
            Assert.Equal("Your items: ", shop.InventoryMessage.text);
            Assert.Equal(new[] { "BATTER1 3", "BOWLER1 3" }, shop.Inventory.GetComponentsInChildren<InventoryItem>().Select(i => i.GetAssetType() + " " + i.Count.text));
            Assert.Equal(100f, Main.Instance.GetSession().GetAssetBalance("ZINGER"));
            // After both completions the store holds no purchases waiting to be processed.
            Assert.Empty(store.PendingPurchases);
        }
        finally
        {
            Debug.Logged -= listen;
            Harness.Stop(server);
        }
    }

    [Fact]
    public void StoreIsReadyBeforeAnyMenuAndAppleLoginFailsOnTheMainMenu()
    {
        GameServer server = new GameServer(Harness.FreePort());
        server.Start();
        try
        {
            Host host = Harness.Boot("shop-start", server.Port);
            // Straight after Boot there is no menu yet, but the store controller already lists
            // three products.
            Assert.Null(host.CurrentMenu);
            Assert.Equal(3, IAPManager.Instance.GetController().products.all.Length);
            Assert.True(host.RunUntil(() => host.CurrentMenu == "MainMenu"));
            string reason = null;
            // The listener is registered before the button is pressed, so the LOGIN_RESULT reply
            // can't arrive unheard.
            NetworkManager.Instance.AddListener(CricketMessage.LOGIN_RESULT, (type, m) => reason = ((LoginResultMessage)m).reason);
            host.Execute("OnAppleLoginButton");
            // The mask covers the main menu while the login is in flight and is hidden once the
            // reason arrives.
            Assert.True(host.Menu<MainMenuHandler>().Mask.activeSelf);
            Assert.True(host.RunUntil(() => reason != null));
            Assert.Equal("Apple Login not supported", reason);
            Assert.False(host.Menu<MainMenuHandler>().Mask.activeSelf);
        }
        finally { Harness.Stop(server); }
    }
}
