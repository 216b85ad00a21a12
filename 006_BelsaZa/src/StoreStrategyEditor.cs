/*
 * Simulates a store for in-editor use, with no real billing service. Product data is built from
 * PriceTableManager prices, purchases are queued and each one succeeds after a one-second delay,
 * and transaction restoration reports success after one second. Billing support is always reported
 * as true, but it becomes known only two seconds after InitBillingSystem.
 */
using System;
using System.Collections.Generic;
using Taldavex;
using Promise = Taldavex.Promise;

public class StoreStrategyEditor : StoreStrategy
{
    public StoreStrategyEditor()
    {
    }

    #region Members

    private bool billingSupportedKnown = false;
    private HashSet<string> purchasedProducts = new HashSet<string>();
    /// <summary>
    /// Each entry pairs a product id with the quantity reported on success, which is always 1.
    /// </summary>
    private Queue<KeyValuePair<string, int>> purchaseQueue = new Queue<KeyValuePair<string, int>>();
    private KeyValuePair<string, int> currentPurchase;

    #endregion

    #region Interface Impl

    public string Name { get { return "editor"; } }
    public bool BillingSupportedKnown { get { return billingSupportedKnown; } }
    public bool BillingSupported { get { return true; } }
    public bool NetworkOK { get { return true; } }
    public bool PurchaseInProgress { get; private set; }
    /// <summary>
    /// Prefix applied to product ids for the editor store.
    /// </summary>
    public string ProductPrefix { get { return "com.FenteRa.InEditor."; } }

    public void InitBillingSystem(Dictionary<string, object> customParameters)
    {
        // Starts the delay that eventually sets BillingSupportedKnown.
        Load();
    }

    public void RequestProductData(string[] productIdentifiers, bool forceRefresh = false)
    {
        List<StoreKitProduct> storeKitProducts = new List<StoreKitProduct>(productIdentifiers.Length);
        foreach (string productIdentifier in productIdentifiers)
        {
            storeKitProducts.Add(new StoreKitProduct
            {
                productIdentifier = productIdentifier,
                currencySymbol = "$",
                description = productIdentifier,
                price = PriceTableManager.GetPrice(productIdentifier).ToString(),
                title = productIdentifier
            });
        }

        StoreWrapper.OnProductListReceived(storeKitProducts);
    }

    public void PurchaseProduct(string productIdentifier)
    {
        purchaseQueue.Enqueue(new KeyValuePair<string, int>(productIdentifier, 1));

        DoNextPurchase();
    }

    public void RestoreTransactions(bool userRequested)
    {
        Promise.Deferred<object>
            .Delayed( TimeSpan.FromSeconds( 1 ) )
            .Then( () => { StoreWrapper.OnTransactionRestorationSucceeded(); } )
            .Done();
    }

    public void ReinitializeStore()
    {
    }

    public bool ProductExists(string productIdentifier)
    {
        return true;
    }

    #endregion

    #region Helper Methods

	private void DoNextPurchase()
    {
        // Only one simulated purchase runs at a time. The callback below calls this method again,
        // so three purchases queued together complete at about one, two and three seconds.
        if (PurchaseInProgress || purchaseQueue.Count == 0)
        {
            return;
        }

        currentPurchase = purchaseQueue.Dequeue();
        PurchaseInProgress = true;
        StoreWrapper.OnPurchaseInProgressStatusChanged(PurchaseInProgress);

        Promise.Deferred<object>
            .Delayed( TimeSpan.FromSeconds( 1 ) )
            .Then( () =>
            {
                // The purchase is read when the delay ends; it is still the same pair because no
                // other purchase can start while this one is in progress.
                purchasedProducts.Add(currentPurchase.Key);

                PurchaseInProgress = false;
                StoreWrapper.OnPurchaseInProgressStatusChanged(PurchaseInProgress);
                StoreWrapper.OnPurchaseSuccessful(currentPurchase.Key, currentPurchase.Value, string.Empty, string.Empty);
                DoNextPurchase();
            } )
            .Done();
    }

	private void Load()
    {
        Promise.Deferred<object>
            .Delayed( TimeSpan.FromSeconds( 2 ) )
            .Then( () =>
            {
                billingSupportedKnown = true;
            } )
            .Done();
    }

    #endregion
}
