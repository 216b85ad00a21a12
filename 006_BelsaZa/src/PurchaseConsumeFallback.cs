using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Purchases the store reports as paid but never consumed (the game stopped between payment and
/// delivery). Each is validated, then consumed through the store's IConsumeStrategy, and only
/// once consumed is its content given, by the fallback of the offer that sells the product.
/// </summary>
public static class PurchaseConsumeFallback
{
    public class Purchase
    {
        public string ProductId { get; set; }
        public string Signature { get; set; }
        public string DeveloperPayload { get; set; }
        public string OriginalJson { get; set; }
        public string ReceiptId { get; set; }
    }

    private static IConsumeStrategy sConsumeStrategy;
    private static readonly List<Purchase> sPending = new List<Purchase>();

    /// <summary>
    /// Set while restored purchases are being consumed; the store strategies then leave the
    /// consume answers to this class.
    /// </summary>
    public static bool IsRestoringTransactions
    {
        get { return sPending.Count > 0; }
    }

    public static void ProcessUnconsumedPurchases(List<Purchase> purchases)
    {
        foreach (Purchase purchase in purchases)
        {
            Action<Purchase> fallback = FindFallback(purchase);
            if (fallback == null)
            {
                Debug.LogWarning("No offer sells unconsumed product " + purchase.ProductId + ", it is left to the store");
                continue;
            }

            Purchase toConsume = purchase;
            sPending.Add(toConsume);
            StoreWrapper.ValidateReceipt(toConsume.OriginalJson,
                () => Consume(toConsume),
                () => { sPending.Remove(toConsume); },
                toConsume.Signature);
        }
    }

    private static void Consume(Purchase purchase)
    {
        if (sConsumeStrategy == null)
        {
            if (ApplicationOrigin.ComeFromAmazon)
            {
                sConsumeStrategy = new ConsumeStrategyAmazon();
            }
            else
            {
                sConsumeStrategy = new ConsumeStrategyAndroid();
            }
            sConsumeStrategy.RegisterConsumeSucceededCallback(OnConsumeSucceeded);
            sConsumeStrategy.RegisterConsumeFailedCallback(OnConsumeFailed);
        }

        sConsumeStrategy.Consume(purchase);
    }

    private static void OnConsumeSucceeded(Purchase consumed)
    {
        Purchase purchase = sPending.Find(p => p.ProductId == consumed.ProductId);
        if (purchase == null)
        {
            return;
        }

        sPending.Remove(purchase);
        FindFallback(purchase)(purchase);
    }

    private static void OnConsumeFailed(string productId)
    {
        sPending.RemoveAll(p => p.ProductId == productId);
    }

    /// <summary>
    /// The offer that sold the product: a conversion deal by the deal named in the payload, a
    /// market item, the second wheel spin, the tactical booster offer or the one-time deal by
    /// product id, and a doubled achievement prize by its "tier/reward/achievement" payload.
    /// </summary>
    private static Action<Purchase> FindFallback(Purchase purchase)
    {
        string payload = purchase.DeveloperPayload ?? string.Empty;

        foreach (object deal in SwrveConfig.Get<ConversionDeal>().GetAllInstance())
        {
            if (((MarketItem.Item)deal).mUID == payload)
            {
                return BelsaZa.LimitedTimeDealModel.DealConsumeFallback;
            }
        }

        foreach (object item in SwrveConfig.Get<MarketItem>().GetAllInstance())
        {
            if (((MarketItem.Item)item).ProductId == purchase.ProductId)
            {
                return BelsaZa.MarketPopUpModel.MarketConsumeFallback;
            }
        }

        FortuneWheelConfig wheelConfig = SwrveConfig.Get<FortuneWheelConfig>();
        if (purchase.ProductId == wheelConfig.ScorescreenSecondSpinProductId || purchase.ProductId == wheelConfig.WorldmapSecondSpinProductId)
        {
            return BelsaZa.FortuneWheelModel.MegaWheelConsumeFallback;
        }

        if (purchase.ProductId == SwrveConfig.Get<BoosterOfferConfig>().ProductId)
        {
            return TacticalBooster.TacticalBoosterConsumeFallback;
        }

        if (purchase.ProductId == SwrveConfig.Get<OneTimeDealConfig>().productId)
        {
            return BelsaZa.OneTimeDealOriginalModel.OneTimeDealFallback;
        }

        if (payload.Split('/').Length == 3)
        {
            return BelsaZa.DoublePrizesModel.DoublePrizesFallback;
        }

        return null;
    }
}
