/*
 * Bridges the shared store interface to Google Play in-app billing: the constructor subscribes
 * private handlers to GoogleIABManager events, and the public methods start asynchronous GoogleIAB
 * calls whose results return through those handlers. Purchases are serialized through a queue,
 * with currentPurchase holding the item being bought until a success, failure or cancel handler
 * clears PurchaseInProgress and calls DoNextPurchase. A bought item goes through receipt
 * validation via StoreWrapper and is then consumed, and the purchase is reported as successful
 * only once the consume succeeds. Queried SKUs are cached in mExistingProducts so later product
 * requests can skip items already known.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Taldavex;

public class StoreStrategyAndroid : StoreStrategy
{
    public StoreStrategyAndroid()
    {
        // Google product ids are used as given, with no prefix.
        ProductPrefix = string.Empty;

        GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
        GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailed;
        GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailed;
        GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceeded;
        GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
    }

    private string mProductId = null;
    /// <summary>
    /// Set from the "UseRealMarket" parameter in InitBillingSystem. When false, every purchase is
    /// sent to Google as the android.test.purchased test SKU.
    /// </summary>
    private bool useRealMarket = false;
    /// <summary>
    /// Null until a billing-support event arrives, which lets BillingSupportedKnown tell "not yet
    /// known" apart from "not supported".
    /// </summary>
    private bool? isBillingSupported = null;
    /// <summary>
    /// Key is the product id the caller asked for; Value is the SKU actually sent to Google, which
    /// differs from Key in test mode.
    /// </summary>
    private KeyValuePair<string, string> currentPurchase;
    private Queue<KeyValuePair<string, string>> purchaseQueue = new Queue<KeyValuePair<string, string>>();
    /// <summary>
    /// Cache of SKU details keyed by product id, filled by QueryInventorySucceeded and read by
    /// RequestProductData and ProductExists.
    /// </summary>
    private Dictionary<string, GoogleSkuInfo> mExistingProducts = new Dictionary<string, GoogleSkuInfo>();

    private class TestProducts
    {
        public const string Purchased = "android.test.purchased";
        public const string Refunded = "android.test.refunded";
        public const string Canceled = "android.test.canceled";
        public const string ItemUnavailable = "android.test.item_unavailable";
    }

    #region Interface Impl

    public string Name { get { return "google"; } }
    public bool BillingSupportedKnown { get { return isBillingSupported != null; } }
    public bool BillingSupported { get { return isBillingSupported ?? false; } }
    public bool NetworkOK { get { return Application.internetReachability != NetworkReachability.NotReachable; } }
    /// <summary>
    /// Builds a new empty list on each call, so callers get no stored transactions from this
    /// strategy.
    /// </summary>
    public List<GooglePurchase> SavedTransactions { get { return new List<GooglePurchase>(); } }
    public bool PurchaseInProgress { get; private set; }
    public string ProductPrefix { get; private set; }

    #endregion

    ~StoreStrategyAndroid()
    {
        GoogleIABManager.billingSupportedEvent -= BillingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
        GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFailed;
        GoogleIABManager.consumePurchaseSucceededEvent -= ConsumePurchaseSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent -= ConsumePurchaseFailed;
        GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceeded;
        GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceededEvent;
    }

    public void InitBillingSystem(Dictionary<string, object> customParameters)
    {
        object parameterVal = null;
        // A missing "UseRealMarket" key is only logged, so useRealMarket stays false and purchases
        // use the test SKU.
        if (customParameters.TryGetValue("UseRealMarket", out parameterVal))
        {
            useRealMarket = (bool)parameterVal;
        }
        else
        {
            Debug.LogError("UseRealMarket is not in the parameters of StoreStrategyAndroid InitBillingSystem");
        }

        if (customParameters.TryGetValue("GooglePlayPublicKey", out parameterVal))
        {
            GoogleIAB.init((string)parameterVal);
        }
        else
        {
            Debug.LogError("GooglePlayPublicKey is not in the parameters of StoreStrategyAndroid InitBillingSystem");
        }
    }

    public void RequestProductData(string[] productIdentifiers, bool forceRefresh = false)
    {
        string[] requestedSkuIds;
        // Unless forced, only ids missing from the cache are queried; the HashSet also drops
        // duplicates. For example, asking for ["a","b","b"] with "a" cached queries just ["b"].
        if (!forceRefresh)
        {
            HashSet<string> requestSkuIds = new HashSet<string>();
            foreach (string productId in productIdentifiers)
            {
                if (!mExistingProducts.ContainsKey(productId))
                {
                    requestSkuIds.Add(productId);
                }
            }

            // When everything is cached, no query is sent and the whole cache, not only the
            // requested ids, is replayed through the success handler with an empty purchase list.
            if (requestSkuIds.Count == 0)
            {
                List<GoogleSkuInfo> skus = new List<GoogleSkuInfo>();
                foreach (KeyValuePair<string, GoogleSkuInfo> existingProducts in mExistingProducts)
                {
                    skus.Add(existingProducts.Value);
                }
                QueryInventorySucceeded(new List<GooglePurchase>(), skus);
                return;
            }

            requestedSkuIds = new string[requestSkuIds.Count];
            requestSkuIds.CopyTo(requestedSkuIds);
        }
        else
        {
            requestedSkuIds = productIdentifiers;
        }

        GoogleIAB.queryInventory(requestedSkuIds);
    }

    public void PurchaseProduct(string productIdentifier)
    {
        // In test mode the real id is still kept as the queue entry's key, so callbacks report the
        // id the caller asked for.
        string sku = useRealMarket ? productIdentifier : TestProducts.Purchased;

        purchaseQueue.Enqueue(new KeyValuePair<string, string>(productIdentifier, sku));

        DoNextPurchase();
    }

    public void RestoreTransactions(bool userRequested)
    {
        // do nothing
    }

    public void ReinitializeStore()
    {
        GoogleIAB.unbindService();
        // Unbinds the Google service, then has PurchaseWatcher run billing initialization again.
        PurchaseWatcher.Instance.InitBillingSystem();
    }

    public bool ProductExists(string productIdentifier)
    {
        return mExistingProducts.ContainsKey(productIdentifier);
    }

    #region Helper Methods

    private void DoNextPurchase()
    {
        if (purchaseQueue.Count == 0)
        {
            return;
        }

        // If a purchase is still marked in progress, the store is reinitialized and the next
        // queued purchase is started anyway.
        if (PurchaseInProgress)
        {
            // if we find ourselves with an in-progress purchase, re-initialize
            ReinitializeStore();
        }

        currentPurchase = purchaseQueue.Dequeue();
        PurchaseInProgress = true;
        StoreWrapper.OnPurchaseInProgressStatusChanged(PurchaseInProgress);

        // The payload is passed with this purchase and cleared straight after, so a payload set on
        // PurchaseWatcher goes with only one purchase.
        GoogleIAB.purchaseProduct(currentPurchase.Value, PurchaseWatcher.DeveloperPayload);
        PurchaseWatcher.DeveloperPayload = string.Empty;
    }
    #endregion

    private void BillingSupportedEvent()
    {
        isBillingSupported = true;
    }

    private void BillingNotSupportedEvent(string empty)
    {
        isBillingSupported = false;
    }

    private void BillingSupportedEvent(bool isSupported)
    {
        if (isSupported)
        {
            isBillingSupported = isSupported;
        }
    }

    private void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        // While a currency query is running, the results are neither cached nor forwarded to
        // StoreWrapper.
        if (CurrencyHelperManager.IsQueryingCurrency)
        {
            return;
        }

        List<StoreKitProduct> products = new List<StoreKitProduct>();
        foreach (GoogleSkuInfo sku in skus)
        {
            // Indexer assignment overwrites earlier details for the same product id instead of
            // throwing.
            mExistingProducts[sku.productId] = sku;
            products.Add(GoogleSkuToStoreKitProduct(sku));
        }

        // Purchases returned by the inventory query are owned but not yet consumed, and are passed
        // to PurchaseConsumeFallback for handling.
        if (purchases != null && purchases.Count > 0)
        {
            ProcessUnconsumedPurchases(purchases);
        }

        StoreWrapper.OnProductListReceived(products);
        StoreWrapper.InventoryChecked = true;
    }

    private void ProcessUnconsumedPurchases(List<GooglePurchase> purchases)
    {
        List<PurchaseConsumeFallback.Purchase> convertedPurchases = new List<PurchaseConsumeFallback.Purchase>();
        foreach (GooglePurchase purchase in purchases)
        {
            convertedPurchases.Add(GooglePurchaseToPurchase(purchase));
        }

        PurchaseConsumeFallback.ProcessUnconsumedPurchases(convertedPurchases);
    }

    private void QueryInventoryFailed(string error)
    {
        if (CurrencyHelperManager.IsQueryingCurrency)
        {
            return;
        }

        StoreWrapper.OnProductListRequestFailed(error);
    }

    private void ConsumePurchaseSucceeded(GooglePurchase purchase)
    {
        // Consumes started by the fallback during restoration are skipped so they are not reported
        // as the current purchase.
        if (PurchaseConsumeFallback.IsRestoringTransactions)
        {
            // don't handle these
            return;
        }

        // On a mismatch, both key and SKU are replaced with the consumed product id, so the
        // success is reported for the item Google actually consumed.
        if (currentPurchase.Value != purchase.productId)
        {
            Debug.LogWarning(string.Format("purchaseSucceededEvent mismatch, expected {0}, got {1}",
                                            currentPurchase.Value, purchase.productId));
            currentPurchase = new KeyValuePair<string, string>(purchase.productId, purchase.productId);
        }

        PurchaseInProgress = false;
        StoreWrapper.OnPurchaseInProgressStatusChanged(PurchaseInProgress);
        // The quantity is fixed at 1, and the receipt JSON and signature from Google are passed
        // along.
        StoreWrapper.OnPurchaseSuccessful(currentPurchase.Key, 1, purchase.originalJson, purchase.signature);

        DoNextPurchase();
    }

    private void ConsumePurchaseFailed(string error)
    {
        if (PurchaseConsumeFallback.IsRestoringTransactions)
        {
            // don't handle these
            return;
        }

        PurchaseInProgress = false;
        StoreWrapper.OnPurchaseInProgressStatusChanged(PurchaseInProgress);
        StoreWrapper.OnPurchaseFailed(currentPurchase.Key, error);

        DoNextPurchase();
    }

    private void PurchaseSucceededEvent(GooglePurchase purchase)
    {
        // Kept so the validation callbacks, which take no arguments, know which SKU to consume or
        // report.
        mProductId = purchase.productId;
        if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
        {
            // Validation success leads to PurchaseSuccessfulEvent, which consumes the product;
            // ConsumePurchaseSucceeded then reports the purchase. Validation failure goes to the
            // parameterless PurchaseFailedEvent.
            StoreWrapper.ValidateReceipt(purchase.originalJson, PurchaseSuccessfulEvent, PurchaseFailedEvent, purchase.signature);
        }
        else if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Cancelled)
        {
            PurchaseCancelledEvent(string.Empty);
        }
        else if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Refunded)
        {
            PurchaseRefundedEvent();
        }
    }

    private void PurchaseSuccessfulEvent()
    {
        GoogleIAB.consumeProduct(mProductId);
    }

    private void PurchaseFailedEvent()
    {
        // Receipt-validation failures are reported with an empty error and code 0.
        PurchaseFailedEvent(string.Empty, 0);
    }

    private void PurchaseFailedEvent(string error, int code)
    {
        PurchaseInProgress = false;
        StoreWrapper.OnPurchaseInProgressStatusChanged(PurchaseInProgress);
        StoreWrapper.OnPurchaseFailed(currentPurchase.Key, error);

        DoNextPurchase();
    }

    private void PurchaseCancelledEvent(string error = "")
    {
        PurchaseInProgress = false;
        StoreWrapper.OnPurchaseInProgressStatusChanged(PurchaseInProgress);
        StoreWrapper.OnPurchaseCancelled(currentPurchase.Key, error);

        DoNextPurchase();
    }

    public void PurchaseRefundedEvent()
    {
        // Reports mProductId, the SKU sent to Google, rather than the queued key.
        StoreWrapper.OnPurchaseRefunded(mProductId);
    }

    private StoreKitProduct GoogleSkuToStoreKitProduct(GoogleSkuInfo sku)
    {
        return new StoreKitProduct
        {
            productIdentifier = sku.productId,
            currencySymbol = sku.priceCurrencyCode,
            description = sku.description,
            title = sku.title,
            price = (sku.priceAmountMicros / 1000000.0).ToString()
        };
    }

    public static PurchaseConsumeFallback.Purchase GooglePurchaseToPurchase(GooglePurchase purchase)
    {
        return new PurchaseConsumeFallback.Purchase
        {
            ProductId = purchase.productId,
            OriginalJson = purchase.originalJson,
            DeveloperPayload = purchase.developerPayload,
            Signature = purchase.signature
        };
    }
}
