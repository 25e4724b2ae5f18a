/*
 * Carries a purchase outcome: transaction and product ids, a result flag, and an asset map from
 * asset id to float amount, tagged IN_APP_PURCHASE_RESULT.
 */
using System.Collections.Generic;
using System;
using static CricketMessage;

[Serializable]
public class InAppPurchaseResultMessage : CricketMessage
{
    public string transactionId;
    public string productId;
    public string appleTransactionId;
    public bool result;
    public Dictionary<string, float> assets;

    public InAppPurchaseResultMessage() : base(IN_APP_PURCHASE_RESULT) {}
}
