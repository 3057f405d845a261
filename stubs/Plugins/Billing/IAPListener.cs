// Stand-in for the billing plugin's listener, which turns the store's answers into the game's messages
// ("Products Received", "Purchase Successful", "Purchase Failed", "Purchase Cancelled", "OnPurchaseRestore").
// The game's message center is the game's own code, out of this assembly's reach: the start or a test sets
// messageSink to queue a message with the given name and parameters; unset, answers are only logged.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IAPListener
{
    public enum PurchaseRestoreStatus { PRS_complete, PRS_failed, PRS_nothingRestored }

    public static Action<string, Dictionary<string, object>> messageSink;

    internal static void Post(string messageName, Dictionary<string, object> parameters)
    {
        Debug.Log("[billing] " + messageName);
        if (messageSink != null) messageSink(messageName, parameters);
    }

    // Test hook: the store answers the purchase of productId as bought.
    public static void DeliverPurchase(string productId, string transactionId)
    {
        IAPBilling.pendingPurchase = null;
        IAPBilling.SetBought(productId);
        Post("Purchase Successful", PurchaseParameters(productId, transactionId, false));
    }

    // Test hook: the store answers the purchase of productId as failed or cancelled by the player.
    public static void DeliverPurchaseFailure(string productId, bool cancelled)
    {
        IAPBilling.pendingPurchase = null;
        Post(cancelled ? "Purchase Cancelled" : "Purchase Failed", new Dictionary<string, object> { { "ID", productId } });
    }

    // The receipt has the store's shape: {"purchaseData":{...},"signature":"..."}.
    internal static Dictionary<string, object> PurchaseParameters(string productId, string transactionId, bool restored)
    {
        string receipt = "{\"purchaseData\":{\"packageName\":\"standalone\",\"productId\":\"" + productId +
            "\",\"purchaseToken\":\"" + transactionId + "\"},\"signature\":\"\"}";
        return new Dictionary<string, object> {
            { "ID", productId }, { "TransactionId", transactionId }, { "Restored", restored ? "true" : string.Empty }, { "Receipt", receipt }
        };
    }
}
