/*
 * Carries transaction, product and store transaction ids, tagged IN_APP_PURCHASE.
 */
using System;
using static CricketMessage;

[Serializable]
public class InAppPurchaseMessage : CricketMessage
{
    public string transactionId;
    public string productId;
    public string appleTransactionId;

    public InAppPurchaseMessage() : base(IN_APP_PURCHASE) {}
}
