/*
 * Keeps one persistent Unity object that starts the store billing system, listens to the store
 * wrapper's purchase events and routes each outcome to a callback registered for that product id.
 * The Instance getter creates the object on demand. Awake stores it and subscribes the four
 * purchase handlers, and Start initialises billing. Each frame, Update runs whichever delegate the
 * billing state has chosen, and transactions are restored once billing is known to be supported.
 * Outcomes that arrive before a callback exists are held per product and replayed when
 * RegisterProductCallback is called for that id.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using FenteRa.Analytics;

public class PurchaseWatcher : MonoBehaviour
{
    public enum ProductStatus
    {
        Purchased,
        Cancelled,
        Refunded,
        Failed,
        // The names the purchase callbacks compare with for a purchase that went through.
        Success = Purchased, SUCCESS = Purchased, PURCHASED = Purchased, PurchaseSuccess = Purchased, Bought = Purchased
    }

    [SerializeField]
    private StoreConfig mConfig;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it tracks whichever watcher component is currently
    /// alive.
    /// </summary>
    private static PurchaseWatcher _instance;
    public static PurchaseWatcher Instance
    {
        get
        {
            // AddComponent runs Awake at once on the new active object, so _instance is already
            // assigned when the getter returns.
            if (_instance == null)
                InstanciatePurchaseWatcher();
            return _instance;
        }
    }

    private bool transactionsRestoreCalled = false;
    private Action updateMethod;

    /// <summary>
    /// One callback per product id; registering again for the same id replaces the earlier
    /// callback.
    /// </summary>
    private Dictionary<string, Action<string, ProductStatus, string, string>> bundleActions = new Dictionary<string, Action<string, ProductStatus, string, string>>();
    /// <summary>
    /// Latest undelivered outcome per product id, with its receipt and signature stored under the
    /// keys "receipt" and "receiptSignature"; a newer outcome for the same id overwrites the older
    /// one.
    /// </summary>
    private Dictionary<string, KeyValuePair<ProductStatus, Dictionary<string,string>>> pendingProductActions = new Dictionary<string, KeyValuePair<ProductStatus, Dictionary<string, string>>>();

    private string dailyGiftId;

    public static void InstanciatePurchaseWatcher()
    {
        if(_instance == null)
        {
            GameObject go = new GameObject("PurchaseWatcher");
            go.AddComponent<PurchaseWatcher>();
        }
    }

    public static void RegisterProductCallback(string productId, Action<string, ProductStatus, string, string> callback)
    {
        Instance.RegisterProductCallbackImpl(productId, callback);
    }

    public static void ClearProductCallback(string productId)
    {
        Instance.ClearProductCallbackImpl(productId);
    }

    public static string DeveloperPayload { get; set; }

    #region UnityCallbacks

    public void Awake()
    {
        _instance = this;

        StoreWrapper.Touch();
        
        dailyGiftId = StoreWrapper.ProductPrefix + "dailygiftmultiply";
        
        gameObject.name = GetType().ToString();

        // Keeps the watcher and its event subscriptions alive across scene loads.
        DontDestroyOnLoad(gameObject);
        // Awake runs before the first Update, so the delegate is always set before Update calls
        // it.
        updateMethod = UpdateBillingSystem;
        
        StoreWrapper.PurchaseSuccessfulEvent += OnPurchaseSuccessful;
        StoreWrapper.PurchaseRefundedEvent += OnPurchaseRefunded;
        StoreWrapper.PurchaseCancelledEvent += OnPurchaseCancelled;
        StoreWrapper.PurchaseFailedEvent += OnPurchaseFailed;

        DeveloperPayload = string.Empty;
    }

    public void Start()
    {
        InitBillingSystem();
        // Billing is initialised again each time this event fires, not only on Start.
        CurrencyHelperManager.RequestBillingSupport += InitBillingSystem;
    }

    public void InitBillingSystem()
    {
        Dictionary<string, object> storeKitSettings = new Dictionary<string, object>
        {
            { "UseRealMarket", true },
            // Google Play Store RSA public key for signature verification
            { "GooglePlayPublicKey", "GOOGLE_PLAY_PUBLIC_KEY" }
        };
        
        StoreWrapper.InitBillingSystem(storeKitSettings);
    }

    public void OnDestroy()
    {
        // Clearing the field lets the Instance getter build a fresh watcher after this one is
        // destroyed.
        _instance = null;
        StoreWrapper.PurchaseSuccessfulEvent -= OnPurchaseSuccessful;
        StoreWrapper.PurchaseRefundedEvent -= OnPurchaseRefunded;
        StoreWrapper.PurchaseCancelledEvent -= OnPurchaseCancelled;
        StoreWrapper.PurchaseFailedEvent -= OnPurchaseFailed;
    }

    #endregion // UnityCallbacks


#region LoopCallbacks

    public void Update()
    {
        // A three-state loop: UpdateBillingSystem waits until support is known, then the delegate
        // toggles between UpdateWithBilling and UpdateNoBilling as support changes.
        updateMethod();
    }

    private void UpdateBillingSystem()
    {
        // Nothing happens until the wrapper has decided whether billing is supported.
        if (!StoreWrapper.BillingSupportedKnown) return;

        if (StoreWrapper.BillingSupported)
        {
            updateMethod = UpdateWithBilling;
        }
        else
        {
            updateMethod = UpdateNoBilling;
        }
    }

    private void UpdateWithBilling()
    {
        // The flag is never reset, so transactions are restored at most once per watcher, even if
        // billing drops out and comes back.
        if (!transactionsRestoreCalled)
        {
            StoreWrapper.RestoreTransactions(false);
            transactionsRestoreCalled = true;
        }

        if (!StoreWrapper.BillingSupported)
        {
            updateMethod = UpdateNoBilling;
        }
    }

    private void UpdateNoBilling()
    {
        if (StoreWrapper.BillingSupported)
        {
            updateMethod = UpdateWithBilling;
        }
    }
    #endregion // LoopCallbacks


    #region PurchaseActions

    private void RegisterProductCallbackImpl(string productId, Action<string, ProductStatus, string, string> callback)
    {
        // The callback is stored first so that the replay below takes DoProductAction's delivered
        // branch and removes the pending entry. Example: a purchase of id X succeeds before any
        // callback exists; registering for X then calls the new callback once with Purchased and
        // the saved receipt.
        bundleActions[productId] = callback;
        if (pendingProductActions.ContainsKey(productId))
        {
            //execute added product payload
            string receipt = string.Empty;
            string signature = string.Empty;
            // Missing keys leave the empty-string defaults in place.
            if (pendingProductActions[productId].Value.ContainsKey("receipt"))
            {
                receipt = pendingProductActions[productId].Value["receipt"];
            }
            if(pendingProductActions[productId].Value.ContainsKey("receiptSignature"))
            {
                signature = pendingProductActions[productId].Value["receiptSignature"];
            }
            DoProductAction(productId, pendingProductActions[productId].Key, receipt, signature);
        }
    }

    private void ClearProductCallbackImpl(string productId)
    {
        // Removing an unknown id does nothing, and any pending outcome for the id is kept for a
        // later registration.
        bundleActions.Remove(productId);
    }

    private void OnPurchaseSuccessful(string productId, int quantity, string receipt, string receiptSignature = "")
    {
        // Only the first successful purchase per user writes the first-transaction fields. They
        // are dated from the game's own clock as a four-digit year followed by a two-digit month
        // and day, with no separators.
        if (TaldavexSingleton.Context.CurrentUser.Get().HasPlayerAlreadyBought.Get() == false)
        {
            DateTime now = TaldavexSingleton.CurrentTime;
            FenteRaAnalytics.SetUserData(new Dictionary<string, object>() { 
                { "first_transaction_date", string.Format("{0:0000}{1:00}{2:00}", now.Year, now.Month, now.Day) }
            });
            FenteRaAnalytics.SetUserData(new Dictionary<string, object>() { 
                { "first_transaction_date_2", string.Format("{0:0000}{1:00}{2:00}", now.Year, now.Month, now.Day) }
            });
            FenteRaAnalytics.SetUserData(new Dictionary<string, object>() { 
                { "first_transaction_iap", productId }
            });
        }
        // Set after the check so that later purchases skip the first-transaction data.
        TaldavexSingleton.Context.CurrentUser.Get().HasPlayerAlreadyBought.Set(true);

        DoProductAction(productId, ProductStatus.Purchased, receipt, receiptSignature);
    }

    private void OnPurchaseRefunded(string productId)
    {
        // Refunds, cancellations and failures carry no receipt, and the error text from the store
        // is not passed on.
        DoProductAction(productId, ProductStatus.Refunded, string.Empty, string.Empty);
    }

    private void OnPurchaseCancelled(string productId, string error)
    {
        DoProductAction(productId, ProductStatus.Cancelled, string.Empty, string.Empty);
    }

    private void OnPurchaseFailed(string productId, string error)
    {
        DoProductAction(productId, ProductStatus.Failed, string.Empty, string.Empty);
    }

    private void DoProductAction(string productId, ProductStatus status, string receipt, string receiptSignature = "")
    {
        // Every outcome is recorded first and removed only when a callback takes it, so an outcome
        // with no listener waits for RegisterProductCallbackImpl.
        pendingProductActions[productId] = new KeyValuePair<ProductStatus, Dictionary<string, string>>(status, new Dictionary<string, string>() { {"receipt", receipt }, { "receiptSignature", receiptSignature } });
        if (bundleActions.ContainsKey(productId))
        {
            pendingProductActions.Remove(productId);
            Action<string, ProductStatus, string, string> action = bundleActions[productId];
            action(productId, status, receipt, receiptSignature);
        }
        else if(productId.Contains("User canceled") && bundleActions.ContainsKey(dailyGiftId))
        {
            //storeKitError related to standard play service waiting dialog closed. and DailyGift product id exist.
            pendingProductActions.Remove(dailyGiftId);
            // When the id contains the text "User canceled" and a daily-gift callback exists, that
            // callback receives the outcome under the daily-gift id.
            Action<string, ProductStatus, string, string> action = bundleActions[dailyGiftId];
            action(dailyGiftId, status, receipt, receiptSignature);
        }
    }
    #endregion // PurchaseActions
}
