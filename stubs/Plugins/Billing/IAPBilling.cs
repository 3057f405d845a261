// Stand-in for the in-app-purchase (billing) plugin: the store is reachable and knows the products it was
// initialised with, but nothing is bought unless a test answers a purchase through IAPListener.DeliverPurchase.
// The store has no price list here: prices read 0 / empty.
using System.Collections.Generic;
using UnityEngine;

public static class IAPBilling
{
    static readonly List<string> s_products = new List<string>();
    static readonly HashSet<string> s_durables = new HashSet<string>();
    static readonly HashSet<string> s_owned = new HashSet<string>();
    static bool s_ready;

    // The product whose purchase the store is showing, until its answer is delivered.
    public static string pendingPurchase { get; internal set; }

    public static bool IsAvailable() { return true; }
    public static bool IsReady() { return s_ready; }
    public static bool IsFailed() { return false; }

    public static void InitWithCurrency(string[] productIds, string[] bundleIds, string[] amounts, string apiPath, bool usePurchaseValidation)
    {
        s_products.Clear();
        s_products.AddRange(productIds);
        s_durables.Clear();
        s_durables.UnionWith(bundleIds);
        s_ready = true;
        Debug.Log("[billing] " + productIds.Length + " products");
        IAPListener.Post("Products Received", new Dictionary<string, object>());
    }

    public static bool IsPurchased(string productId) { return s_owned.Contains(productId); }
    public static float GetPurchasePrice(string productId) { return 0f; }
    public static string GetPurchasePriceLocale(string productId) { return string.Empty; }

    public static void TryPurchase(string productId)
    {
        if (!s_products.Contains(productId))
        {
            IAPListener.Post("Purchase Failed", new Dictionary<string, object> { { "ID", productId } });
            return;
        }
        pendingPurchase = productId;
        Debug.Log("[billing] purchase of " + productId + " started; no answer until one is delivered");
    }

    public static void CompleteTransaction(string transactionId)
    {
        Debug.Log("[billing] transaction " + transactionId + " completed");
    }

    // Owned products are delivered again as restored purchases, then the restore reports its end.
    public static void RestorePurchases()
    {
        foreach (string productId in s_owned) IAPListener.Post("Purchase Successful", IAPListener.PurchaseParameters(productId, "restore-" + productId, true));
        IAPListener.Post("OnPurchaseRestore", new Dictionary<string, object> { { "status", "complete" } });
    }

    // Test hook: back to a store that was never initialised and owns nothing.
    public static void Reset()
    {
        s_products.Clear(); s_durables.Clear(); s_owned.Clear();
        s_ready = false;
        pendingPurchase = null;
    }

    // Bundles are durable: once bought they stay owned; the rest are consumed.
    internal static void SetBought(string productId) { if (s_durables.Contains(productId)) s_owned.Add(productId); }
}
