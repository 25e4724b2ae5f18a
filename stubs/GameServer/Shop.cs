// Server stand-in: in-app purchases; a purchase adds the product's payouts, as the game's product catalog lists them, to the user's assets. No part of the game.
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        // The same catalog data file the game ships (Data/IAPProductCatalog.json).
        readonly ProductCatalog catalog = ProductCatalog.LoadDefaultCatalog();

        [Handles(CricketMessage.IN_APP_PURCHASE)]
        void OnInAppPurchase(Connection c, InAppPurchaseMessage message, byte[] data)
        {
            ServerUser user = c.Session?.User;
            ProductCatalogItem product = catalog.products.Find(p => p.id == message.productId);
            if (user != null && product != null)
                foreach (ProductCatalogPayout payout in product.payouts)
                    user.Assets[payout.subtype] = user.Assets.GetValueOrDefault(payout.subtype) + (float)payout.quantity;
            c.Send(new InAppPurchaseResultMessage
            {
                transactionId = message.transactionId,
                productId = message.productId,
                appleTransactionId = message.appleTransactionId,
                result = user != null && product != null,
                assets = user?.Assets ?? new Dictionary<string, float>(),
            });
        }
    }
}
