/*
 * Consumes a Google Play purchase by passing its product id to GoogleIAB; the answer comes later
 * through static GoogleIABManager events, which the constructor subscribes to and relays to the
 * registered callbacks.
 */
using System;

/// <summary>
/// Consumes a Google Play purchase: the product can be bought again and the consume answer says
/// whether it was owned.
/// </summary>
public class ConsumeStrategyAndroid : IConsumeStrategy
{
    /// <summary>
    /// The empty lambdas let the events be raised when no callback is registered.
    /// </summary>
    private Action<PurchaseConsumeFallback.Purchase> mOnSucceeded = (p) => { };
    private Action<string> mOnFailed = (e) => { };

    /// <summary>
    /// The events are static, so each instance made receives every consume answer.
    /// </summary>
    public ConsumeStrategyAndroid()
    {
        GoogleIABManager.consumePurchaseSucceededEvent += OnConsumeSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent += OnConsumeFailed;
    }

    public void RegisterConsumeSucceededCallback(Action<PurchaseConsumeFallback.Purchase> callback)
    {
        mOnSucceeded += callback;
    }

    public void RegisterConsumeFailedCallback(Action<string> callback)
    {
        mOnFailed += callback;
    }

    public void UnregisterConsumeSucceededCallback(Action<PurchaseConsumeFallback.Purchase> callback)
    {
        mOnSucceeded -= callback;
    }

    public void UnregisterConsumeFailedCallback(Action<string> callback)
    {
        mOnFailed -= callback;
    }

    public void Consume(PurchaseConsumeFallback.Purchase purchase)
    {
        GoogleIAB.consumeProduct(purchase.ProductId);
    }

    /// <summary>
    /// Converted so that listeners get the same Purchase type on every store.
    /// </summary>
    private void OnConsumeSucceeded(GooglePurchase purchase)
    {
        mOnSucceeded(StoreStrategyAndroid.GooglePurchaseToPurchase(purchase));
    }

    private void OnConsumeFailed(string error)
    {
        mOnFailed(error);
    }
}
