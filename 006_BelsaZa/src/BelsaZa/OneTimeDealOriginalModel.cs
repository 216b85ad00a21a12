/*
 * Runs the one-time deal purchase. AcceptOffer counts the acceptance. With full network status and
 * billing support, it registers a callback for the configured product and starts the store
 * purchase. A completed purchase, or a fallback purchase passed to OneTimeDealFallback, goes
 * through ProcessTransaction. That method records metrics and analytics, grants one large energy
 * pack, marks the deal as offered and raises OnItemBought.
 */
using SaveData;
using System;

namespace BelsaZa
{
  public sealed class OneTimeDealOriginalModel : IDisposable, IGUIModel, IOneTimeDealOriginalModel
  {
    public OneTimeDealOriginalModel()
    {
    }

    /// <summary>
    /// Static so that the static ProcessTransaction can notify subscribers. Subscribers are
    /// therefore shared by every instance, and Dispose on any instance sets the delegate to null,
    /// dropping all of them.
    /// </summary>
    static Action _OnItemPurchased = () => { };

    public event Action OnItemBought
    {
      add { _OnItemPurchased += value; }
      remove { _OnItemPurchased -= value; }
    }

    string mProductID;

    public void Init()
    {
      DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Daily_Gift_Cheer");
    }

    public void AcceptOffer()
    {
      mProductID = SwrveConfig.Get<OneTimeDealConfig>().productId;

      var metrics = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData();
      // Counted before the network and billing checks, so attempts made offline or without billing
      // are counted as well.
      ++metrics.HowManyTimesOneTimeDealAccepted.Value;

      if (NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full)
      {
        var noInternetModel = new InternetConnexionFailModel();

        GUIManager.ShowUI<InternetConnexionFailView>(noInternetModel, () => { }, true, null, true, false).Done();
      }
      else if (StoreWrapper.BillingSupported)
      {
        // Registered before the purchase starts so that the store result is sent to
        // OnPurchaseCompleted.
        PurchaseWatcher.RegisterProductCallback(mProductID, OnPurchaseCompleted);
        StoreWrapper.PurchaseProduct(mProductID);
      }
      else
      {
        StoreUtils.ShowBillingNotSupported();
      }
    }

    void OnPurchaseCompleted(string productId, PurchaseWatcher.ProductStatus status, string receip, string receipSignature)
    {
      // Only the PURCHASED status leads to granting the item; any other status is ignored here.
      if (status == PurchaseWatcher.ProductStatus.PURCHASED)
        ProcessTransaction(productId, receip, receipSignature);
    }

    public static void ProcessTransaction(string productId, string receip, string receipSignature)
    {
      var metrics = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData();
      ++metrics.HowManyTimesOneTimeDealPurchased.Value;

      FenteRaAnalytics.LogEvent("Markets;OneTimeDeal;Bought", null, FenteRa.Analytics.TargetedAnalytics.ALL);

      ResourcesHelper.LogPurchase(productId, 1, receip, ResourcesHelper.DexterCurrency.none, receipSignature);
      PurchaseWatcher.ClearProductCallback(productId);

      InventoryData.AddInventoryItem(EconomyConfig.EnergyPackType.Large, 1, true);

      TaldavexSingleton.Context.CurrentUser.Value.OneTimeDealBeenOffered.Set(true);

      if (_OnItemPurchased != null)
        _OnItemPurchased();
    }

    public static void OneTimeDealFallback(PurchaseConsumeFallback.Purchase purchase)
    {
      ProcessTransaction(purchase.ProductId, purchase.ReceiptId, purchase.Signature);
    }

    public void Dispose()
    {
      _OnItemPurchased = null;
    }
  }
}
