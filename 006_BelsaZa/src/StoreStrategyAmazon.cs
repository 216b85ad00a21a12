/*
 * Adapts the Amazon in-app purchase plugin to the game's StoreStrategy interface. The constructor
 * subscribes three handlers, requests go out through AmazonIapV2Impl, and the asynchronous answers
 * arrive in OnProductDataResponse, OnPurchaseResponse and OnPurchaseUpdateResponse, which forward
 * results to StoreWrapper. PurchaseProduct queues an identifier and persists its developer
 * payload, DoNextPurchase dequeues it into mCurrentPurchase, and the success or failure handler
 * clears the payload and calls DoNextPurchase again. Product data is cached in mExistingProducts
 * so fully known requests are answered locally. Receipts reported by purchase updates are paired
 * with saved payloads and handed to PurchaseConsumeFallback.
 */
using System.Collections.Generic;
using com.amazon.device.iap.cpt;
using SaveData;
using UnityEngine;

public class StoreStrategyAmazon : StoreStrategy
{
    /// <summary>
    /// Passed as FulfillmentResult to NotifyFulfillment: Fulfilled after a validated purchase,
    /// Unavailable when a purchase that already has a receipt is cancelled.
    /// </summary>
    public static class AmazonFulfillmentResult
    {
        public const string Fulfilled = "FULFILLED";
        public const string Unavailable = "UNAVAILABLE";
    }

    /// <summary>
    /// Compared against response.Status; the shown code only tests for Successfull.
    /// </summary>
    public static class AmazonStatus
    {
        public const string Successfull = "SUCCESSFUL";
        public const string NotSupported = "NOT_SUPPORTED";
        public const string Failed = "FAILED";
        public const string InvalidSku = "INVALID_SKU";
        public const string AlreadyPurchased = "ALREADY_PURCHASED";
    }

    /// <summary>
    /// Receipt stays null until OnPurchaseResponse reports success, which is how CancelPurchase
    /// tells a store failure from a validation failure.
    /// </summary>
    private class QueuedTransaction
    {
        public string productIdentifier;

        public PurchaseReceipt receipt;
    }

    /// <summary>
    /// Replaced by each DoNextPurchase call and read by every completion handler, so handlers act
    /// on the most recently dispatched purchase.
    /// </summary>
    private QueuedTransaction mCurrentPurchase;

    /// <summary>
    /// Identifiers waiting to be sent to the store, taken first in, first out by DoNextPurchase.
    /// </summary>
    private Queue<string> mPurchaseQueue = new Queue<string>();

    /// <summary>
    /// Keyed by SKU, filled by OnProductDataResponse and never cleared here; it backs ProductExists
    /// and the local answer in RequestProductData.
    /// </summary>
    private Dictionary<string, ProductData> mExistingProducts = new Dictionary<string, ProductData>();

    public StoreStrategyAmazon()
    {
        ProductPrefix = string.Empty;
        // The finalizer removes these same three handlers.
        AmazonIapV2Impl.Instance.AddGetProductDataResponseListener(OnProductDataResponse);
        AmazonIapV2Impl.Instance.AddPurchaseResponseListener(OnPurchaseResponse);
        AmazonIapV2Impl.Instance.AddGetPurchaseUpdatesResponseListener(OnPurchaseUpdateResponse);
    }

    ~StoreStrategyAmazon()
    {
        AmazonIapV2Impl.Instance.RemoveGetProductDataResponseListener(OnProductDataResponse);
        AmazonIapV2Impl.Instance.RemovePurchaseResponseListener(OnPurchaseResponse);
        AmazonIapV2Impl.Instance.RemoveGetPurchaseUpdatesResponseListener(OnPurchaseUpdateResponse);
    }

    public string Name
    {
        get
        {
            return "amazon";
        }
    }

    public bool BillingSupportedKnown
    {
        get
        {
            return true;
        }
    }

    public bool BillingSupported
    {
        get
        {
            // Availability comes only from the install origin, not from a store query, which is
            // why BillingSupportedKnown can always be true.
            return ApplicationOrigin.ComeFromAmazon;
        }
    }

    public bool NetworkOK
    {
        get
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }

    public bool PurchaseInProgress
    {
        get;
        private set;
    }

    public string ProductPrefix
    {
        get;
        private set;
    }

    public void InitBillingSystem(Dictionary<string, object> customParameters)
    {
    }

    public void RequestProductData(string[] productIdentifiers, bool forceRefresh = false)
    {
        List<string> skus;

        // Without forceRefresh only unknown identifiers are sent; for example with "a" cached, a
        // request for "a" and "b" sends only "b" to GetProductData.
        if (!forceRefresh)
        {
            HashSet<string> missingProducts = new HashSet<string>();

            foreach (string productId in productIdentifiers)
            {
                if (!mExistingProducts.ContainsKey(productId))
                {
                    missingProducts.Add(productId);
                }
            }

            // When every identifier is cached, a response built from the whole cache is handled
            // synchronously, so listeners receive every cached product, not only the ones asked
            // for.
            if (missingProducts.Count == 0)
            {
                // If everything is known, there is no reason to ask for missing data
                GetProductDataResponse productDataResponse = new GetProductDataResponse();
                productDataResponse.ProductDataMap = mExistingProducts;
                // Directly call the response
                OnProductDataResponse(productDataResponse);
                return;
            }

            skus = new List<string>(missingProducts);

            SkusInput skusInput = new SkusInput();
            skusInput.Skus = skus;
            AmazonIapV2Impl.Instance.GetProductData(skusInput);

            // Call an implementation for purchase updates after product is done, rights afterwards must be checked.
            ResetInput resetInput = new ResetInput();
            resetInput.Reset = false;

            AmazonIapV2Impl.Instance.GetPurchaseUpdates(resetInput);
        }
        else
        {
            // forceRefresh sends every identifier, cached or not, and skips the purchase update
            // query.
            skus = new List<string>(productIdentifiers);

            SkusInput skusInput = new SkusInput();
            skusInput.Skus = skus;
            AmazonIapV2Impl.Instance.GetProductData(skusInput);
        }
    }

    /**
     * weird issue : sometimes the client does not raise the responses.
     * whereas this issue was only identified on android, I cannot guarantee it does not appear on amazon
     * this could produce a game state rollback in the middle of a purchasing
     * a temporary safety workaround is to save on disk the userDataPacket use here before doing the purchase
     * the purchase is regenerate when our application is reopened
     */
    public void PurchaseProduct(string productIdentifier)
    {
        mPurchaseQueue.Enqueue(productIdentifier);
        // Saved to disk before the store call so ReceiptToPurchase can still attach it if the
        // receipt only shows up later through purchase updates.
        SavePayload(productIdentifier, PurchaseWatcher.DeveloperPayload);
        // Cleared so a later PurchaseProduct call does not carry this payload into another
        // product.
        PurchaseWatcher.DeveloperPayload = string.Empty;
        DoNextPurchase();
    }

    public void RestoreTransactions(bool userRequested)
    {
        // Not implemented in Amazon
    }

    public void ReinitializeStore()
    {
        // Not implemented in Amazon because Android doesn't requires that
    }

    public bool ProductExists(string productIdentifier)
    {
        return mExistingProducts.ContainsKey(productIdentifier);
    }

    private void DoNextPurchase()
    {
        // No-op if there are no pending transactions
        if (mPurchaseQueue.Count == 0)
        {
            return;
        }

        // Purchase Queue can not be empty from the code above here
        if (PurchaseInProgress)
        {
            ReinitializeStore();
        }

        // A fresh entry with a null receipt, so nothing from the previous purchase leaks into the
        // new one.
        mCurrentPurchase = new QueuedTransaction
        {
            productIdentifier = mPurchaseQueue.Dequeue(),
            receipt = null
        };

        PurchaseInProgress = true;
        StoreWrapper.OnPurchaseInProgressStatusChanged(PurchaseInProgress);

        SkuInput skuInput = new SkuInput();
        skuInput.Sku = mCurrentPurchase.productIdentifier;

        // The outcome arrives later in OnPurchaseResponse.
        AmazonIapV2Impl.Instance.Purchase(skuInput);
    }

    private void OnProductDataResponse(GetProductDataResponse response)
    {
        List<StoreKitProduct> products = new List<StoreKitProduct>();
        foreach (KeyValuePair<string, ProductData> kv in response.ProductDataMap)
        {
            // Update or add entries to the dictionary
            mExistingProducts[kv.Value.Sku] = kv.Value;
            products.Add(ProductDataToStoreKitProduct(kv.Value));
        }
        StoreWrapper.OnProductListReceived(products);//Dispatch to every listener
    }

    private void OnPurchaseResponse(PurchaseResponse response)
    {
        // Even a successful store answer goes through StoreWrapper.ValidateReceipt, which later
        // calls PurchaseSuccessfulEvent or PurchaseFailedEvent; any other status,
        // ALREADY_PURCHASED included, fails at once.
        if (response.Status == AmazonStatus.Successfull)
        {
            // Save the receipt of the purchase
            mCurrentPurchase.receipt = response.PurchaseReceipt;

            StoreWrapper.ValidateReceipt(response.PurchaseReceipt.ToJson(), PurchaseSuccessfulEvent, PurchaseFailedEvent, response.AmazonUserData.UserId);
        }
        else
        {
            PurchaseFailedEvent();
        }
    }

    private void OnPurchaseUpdateResponse(GetPurchaseUpdatesResponse response)
    {
        if (response.Status == AmazonStatus.Successfull)
        {
            // Failed or empty update responses are dropped without notifying anyone.
            if (response.Receipts != null && response.Receipts.Count > 0)
            {
                ProcessUnconsumedPurchases(response.Receipts);
            }
        }
    }

    private void ProcessUnconsumedPurchases(List<PurchaseReceipt> receipts)
    {
        List<PurchaseConsumeFallback.Purchase> unconsumed = new List<PurchaseConsumeFallback.Purchase>();

        foreach (PurchaseReceipt receipt in receipts)
        {
            unconsumed.Add(ReceiptToPurchase(receipt));
        }

        PurchaseConsumeFallback.ProcessUnconsumedPurchases(unconsumed);
    }

    private PurchaseConsumeFallback.Purchase ReceiptToPurchase(PurchaseReceipt receipt)
    {
        PurchaseConsumeFallback.Purchase toConsume = new PurchaseConsumeFallback.Purchase();
        UserData userData = TaldavexSingleton.Context.CurrentUser.Get();

        // Payloads are looked up by SKU; when none was saved, DeveloperPayload keeps its default
        // value.
        Dictionary<string, string> payloads = userData.AmazonPurchasePayload.Get();
        if (payloads.ContainsKey(receipt.Sku))
        {
            toConsume.DeveloperPayload = payloads[receipt.Sku];
        }
        toConsume.OriginalJson = receipt.ToJson();
        toConsume.ProductId = receipt.Sku;
        // No signature is supplied for these receipts, so an empty string is passed along.
        toConsume.Signature = string.Empty;
        toConsume.ReceiptId = receipt.ReceiptId;
        return toConsume;
    }

    private void PurchaseSuccessfulEvent()
    {
        // Void the transaction to avoid a refund
        NotifyFulfillmentInput fulfillmentInput = new NotifyFulfillmentInput();
        // Fulfillment is reported to the store before listeners hear of the success.
        fulfillmentInput.ReceiptId = mCurrentPurchase.receipt.ReceiptId;
        fulfillmentInput.FulfillmentResult = AmazonFulfillmentResult.Fulfilled;

        AmazonIapV2Impl.Instance.NotifyFulfillment(fulfillmentInput);

        PurchaseInProgress = false;
        StoreWrapper.OnPurchaseInProgressStatusChanged(PurchaseInProgress);

        // Quantity is always reported as 1 and the receipt is forwarded as JSON.
        StoreWrapper.OnPurchaseSuccessful(mCurrentPurchase.productIdentifier, 1, mCurrentPurchase.receipt.ToJson(), string.Empty);

        // The payload is dropped only after success is dispatched, then the next queued
        // identifier, if any, is started.
        RemovePayload(mCurrentPurchase.productIdentifier);
        DoNextPurchase();
    }

    private void PurchaseFailedEvent()
    {
        // This overload serves as the ValidateReceipt failure callback and the non-success status
        // path, reporting an empty error; the code argument is not used by the other overload.
        PurchaseFailedEvent(string.Empty, 0);
    }

    private void PurchaseFailedEvent(string error, int code)
    {
        PurchaseInProgress = false;
        StoreWrapper.OnPurchaseInProgressStatusChanged(PurchaseInProgress);

        StoreWrapper.OnPurchaseFailed(mCurrentPurchase.productIdentifier, error);

        // Runs after listeners are told of the failure; it reports Unavailable only when a receipt
        // exists, meaning the store charged but validation failed.
        CancelPurchase();

        // The payload is removed on failure too, then the queue advances just as on success.
        RemovePayload(mCurrentPurchase.productIdentifier);
        DoNextPurchase();
    }

    private void CancelPurchase()
    {
        if (mCurrentPurchase.receipt != null)
        {
            NotifyFulfillmentInput fulfillmentInput = new NotifyFulfillmentInput();
            fulfillmentInput.ReceiptId = mCurrentPurchase.receipt.ReceiptId;
            fulfillmentInput.FulfillmentResult = AmazonFulfillmentResult.Unavailable;

            AmazonIapV2Impl.Instance.NotifyFulfillment(fulfillmentInput);
        }
    }

    /// <summary>
    /// Overwrites any payload already saved for the same product, so two queued purchases of one
    /// product keep only the later payload; the save happens immediately.
    /// </summary>
    public static void SavePayload(string productIdentifier, string payload)
    {
        UserData userData = TaldavexSingleton.Context.CurrentUser.Get();
        Dictionary<string, string> payloads = userData.AmazonPurchasePayload.Get();
        payloads[productIdentifier] = payload;
        userData.AmazonPurchasePayload.Set(payloads);
        TaldavexSaveExtensions.Save(TaldavexSingleton.Context, false);
    }

    /// <summary>
    /// Writes to disk only when an entry was actually removed; a missing identifier is ignored.
    /// </summary>
    public static void RemovePayload(string productIdentifier)
    {
        UserData userData = TaldavexSingleton.Context.CurrentUser.Get();
        Dictionary<string, string> payloads = userData.AmazonPurchasePayload.Get();
        if (payloads.ContainsKey(productIdentifier))
        {
            payloads.Remove(productIdentifier);
            userData.AmazonPurchasePayload.Set(payloads);
            TaldavexSaveExtensions.Save(TaldavexSingleton.Context, false);
        }
    }

    private StoreKitProduct ProductDataToStoreKitProduct(ProductData product)
    {
        StoreKitProduct result = new StoreKitProduct();
        result.productIdentifier = product.Sku;
        // The currency comes from PriceTableManager, not from the product data.
        result.currencySymbol = PriceTableManager.CurrencyCode;
        result.description = product.Description;
        result.title = product.Title;

        // Isolate a decimal value from the price string
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"[\d\s\.,]+");
        System.Text.RegularExpressions.MatchCollection matches = regex.Matches(product.Price);
        result.price = matches.Count > 0 ? matches[0].Value : "0.00";

        return result;
    }
}
