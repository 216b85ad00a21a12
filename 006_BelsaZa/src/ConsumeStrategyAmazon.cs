using System;
using com.amazon.device.iap.cpt;

/// <summary>
/// Consumes an Amazon purchase by telling the store its content was delivered; the store gives
/// no answer to that, so the consume counts as done once sent.
/// </summary>
public class ConsumeStrategyAmazon : IConsumeStrategy
{
    private Action<PurchaseConsumeFallback.Purchase> mOnSucceeded = (p) => { };
    private Action<string> mOnFailed = (e) => { };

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
        NotifyFulfillmentInput fulfillmentInput = new NotifyFulfillmentInput();
        fulfillmentInput.ReceiptId = purchase.ReceiptId;
        fulfillmentInput.FulfillmentResult = StoreStrategyAmazon.AmazonFulfillmentResult.Fulfilled;
        AmazonIapV2Impl.Instance.NotifyFulfillment(fulfillmentInput);

        StoreStrategyAmazon.RemovePayload(purchase.ProductId);
        mOnSucceeded(purchase);
    }
}
