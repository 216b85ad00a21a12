using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's one entry to the platform store. Touch picks the store strategy and the receipt
/// validation of the platform the game runs on (the editor's, Google Play's or Amazon's); the
/// strategies report back through the On* methods, which raise the purchase events. Without a
/// store for the platform, billing reads as known and unsupported and every purchase fails.
/// </summary>
public static class StoreWrapper
{
    private const string NoStoreError = "no store on this platform";

    private static StoreStrategy sStore;
    private static ReceiptValidationStrategy sReceiptValidation;
    private static bool sTouched;
    private static RuntimePlatform sTouchedPlatform;
    private static bool sTouchedInEditor;

    public static event Action<string, int, string, string> PurchaseSuccessfulEvent = delegate { };
    public static event Action<string> PurchaseRefundedEvent = delegate { };
    public static event Action<string, string> PurchaseCancelledEvent = delegate { };
    public static event Action<string, string> PurchaseFailedEvent = delegate { };

    /// <summary>
    /// The product details the store sends back (PriceTableManager reads the prices).
    /// </summary>
    public static event Action<List<StoreKitProduct>> ProductListReceivedEvent = delegate { };
    public static event Action<string> ProductListRequestFailedEvent = delegate { };

    /// <summary>
    /// Set once the store has answered an inventory query.
    /// </summary>
    public static bool InventoryChecked { get; set; }

    public static string ProductPrefix
    {
        get
        {
            Touch();
            return sStore != null ? sStore.ProductPrefix : string.Empty;
        }
    }

    public static bool BillingSupportedKnown
    {
        get
        {
            Touch();
            return sStore == null || sStore.BillingSupportedKnown;
        }
    }

    public static bool BillingSupported
    {
        get
        {
            Touch();
            return sStore != null && sStore.BillingSupported;
        }
    }

    /// <summary>
    /// Picks the store of the platform; picks again if the platform is no longer the one it was
    /// picked for.
    /// </summary>
    public static void Touch()
    {
        if (sTouched && sTouchedPlatform == Application.platform && sTouchedInEditor == Application.isEditor)
        {
            return;
        }

        sTouched = true;
        sTouchedPlatform = Application.platform;
        sTouchedInEditor = Application.isEditor;
        InventoryChecked = false;

        if (Application.isEditor)
        {
            sStore = new StoreStrategyEditor();
            sReceiptValidation = new ReceiptValidationStrategyEditor();
        }
        else if (Application.platform == RuntimePlatform.Android && ApplicationOrigin.ComeFromAmazon)
        {
            sStore = new StoreStrategyAmazon();
            sReceiptValidation = new ReceiptValidationStrategyAmazon();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            sStore = new StoreStrategyAndroid();
            sReceiptValidation = new ReceiptValidationStrategyAndroid();
        }
        else
        {
            sStore = null;
            sReceiptValidation = null;
        }
    }

    public static void InitBillingSystem(Dictionary<string, object> customParameters)
    {
        Touch();
        if (sStore != null)
        {
            sStore.InitBillingSystem(customParameters);
        }
    }

    public static void RequestProductData(string[] productIdentifiers)
    {
        Touch();
        if (sStore != null)
        {
            sStore.RequestProductData(productIdentifiers);
        }
        else
        {
            OnProductListRequestFailed(NoStoreError);
        }
    }

    public static void PurchaseProduct(string productIdentifier)
    {
        Touch();
        if (sStore != null)
        {
            sStore.PurchaseProduct(productIdentifier);
        }
        else
        {
            OnPurchaseFailed(productIdentifier, NoStoreError);
        }
    }

    public static void RestoreTransactions(bool userRequested)
    {
        Touch();
        if (sStore != null)
        {
            sStore.RestoreTransactions(userRequested);
        }
    }

    /// <summary>
    /// Asks the platform's validation whether the receipt was paid; fails when there is none.
    /// </summary>
    public static void ValidateReceipt(string receipt, Action successCallback, Action failCallback, string signature = "")
    {
        Touch();
        if (sReceiptValidation != null)
        {
            sReceiptValidation.ValidateReceipt(receipt, successCallback, failCallback, signature);
        }
        else
        {
            failCallback();
        }
    }

    #region Store callbacks

    /// <summary>
    /// The store reports whether it is handling a purchase; it queues the others itself.
    /// </summary>
    public static void OnPurchaseInProgressStatusChanged(bool inProgress)
    {
        Debug.Log("Store purchase in progress: " + inProgress);
    }

    public static void OnProductListReceived(List<StoreKitProduct> products)
    {
        ProductListReceivedEvent(products);
    }

    public static void OnProductListRequestFailed(string error)
    {
        Debug.LogWarning("Store product list request failed: " + error);
        ProductListRequestFailedEvent(error);
    }

    public static void OnPurchaseSuccessful(string productId, int quantity, string receipt, string receiptSignature)
    {
        PurchaseSuccessfulEvent(productId, quantity, receipt, receiptSignature);
    }

    public static void OnPurchaseFailed(string productId, string error)
    {
        Debug.LogWarning(string.Format("Purchase of {0} failed: {1}", productId, error));
        PurchaseFailedEvent(productId, error);
    }

    public static void OnPurchaseCancelled(string productId, string error)
    {
        PurchaseCancelledEvent(productId, error);
    }

    public static void OnPurchaseRefunded(string productId)
    {
        PurchaseRefundedEvent(productId);
    }

    public static void OnTransactionRestorationSucceeded()
    {
        Debug.Log("Store transactions restored");
    }

    #endregion
}
