using System;
using System.Collections.Generic;
using System.Globalization;
using Taldavex.Promise;

/// <summary>
/// Prices of the real-money products. Each product has a price tier, read from the configs that
/// sell it; a tier's price in US dollars is the tier less one cent (tier 5 is 4.99). The price
/// shown to the player is the one the store sent for the product, in the store's currency, or the
/// tier's dollar price while the store has sent none.
/// </summary>
public static class PriceTableManager
{
    private const string DefaultCurrencyCode = "USD";

    private static Dictionary<string, int> sProductTiers;
    private static readonly Dictionary<string, float> sStorePrices = new Dictionary<string, float>();
    private static string sCurrencyCode = DefaultCurrencyCode;
    private static bool sListening;

    public static string CurrencyCode
    {
        get { return sCurrencyCode; }
    }

    /// <summary>
    /// Reads the product tiers from the configs, then asks the store for the products' prices.
    /// Resolves once the store has answered, or at once when billing is not supported (after
    /// asking the billing system to start).
    /// </summary>
    public static IPromise LoadPrices()
    {
        ListenToStore();
        LoadProductTiers();

        Deferred deferred = new Deferred("LoadPrices");
        if (!StoreWrapper.BillingSupported)
        {
            CurrencyHelperManager.AskBillingSupport();
            deferred.Resolve();
            return deferred;
        }

        Action<List<StoreKitProduct>> onReceived = null;
        Action<string> onFailed = null;
        onReceived = (products) =>
        {
            StoreWrapper.ProductListReceivedEvent -= onReceived;
            StoreWrapper.ProductListRequestFailedEvent -= onFailed;
            deferred.Resolve();
        };
        onFailed = (error) =>
        {
            StoreWrapper.ProductListReceivedEvent -= onReceived;
            StoreWrapper.ProductListRequestFailedEvent -= onFailed;
            deferred.Resolve();
        };
        StoreWrapper.ProductListReceivedEvent += onReceived;
        StoreWrapper.ProductListRequestFailedEvent += onFailed;

        StoreWrapper.RequestProductData(new List<string>(sProductTiers.Keys).ToArray());
        return deferred;
    }

    public static float GetPrice(string productId)
    {
        float price;
        if (productId != null && sStorePrices.TryGetValue(productId, out price))
        {
            return price;
        }
        return GetUSDPrice(productId);
    }

    public static float GetUSDPrice(string productId)
    {
        return GetPriceFromTier(GetProductTier(productId));
    }

    public static float GetPriceFromTier(int tier)
    {
        return tier > 0 ? (tier * 100 - 1) / 100f : 0f;
    }

    /// <summary>
    /// -1 for a product no config sells, and for every product until LoadPrices has run.
    /// </summary>
    public static int GetProductTier(string productId)
    {
        int tier;
        if (sProductTiers != null && productId != null && sProductTiers.TryGetValue(productId, out tier))
        {
            return tier;
        }
        return -1;
    }

    /// <summary>
    /// Dollars spent on the products bought, given as product id to number of purchases.
    /// </summary>
    public static float GetTotalUSDSpent(Dictionary<string, int> boughtProducts)
    {
        float total = 0f;
        foreach (KeyValuePair<string, int> bought in boughtProducts)
        {
            total += GetUSDPrice(bought.Key) * bought.Value;
        }
        return total;
    }

    /// <summary>
    /// A culture that writes the store's currency, the player's own when it does.
    /// </summary>
    public static CultureInfo GetCultureInfo()
    {
        if (HasCurrency(CultureInfo.CurrentCulture, sCurrencyCode))
        {
            return CultureInfo.CurrentCulture;
        }

        foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
        {
            if (HasCurrency(culture, sCurrencyCode))
            {
                return culture;
            }
        }
        return CultureInfo.GetCultureInfo("en-US");
    }

    private static bool HasCurrency(CultureInfo culture, string currencyCode)
    {
        if (culture.IsNeutralCulture || culture.LCID == CultureInfo.InvariantCulture.LCID)
        {
            return false;
        }

        try
        {
            return new RegionInfo(culture.Name).ISOCurrencySymbol == currencyCode;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    private static void ListenToStore()
    {
        if (!sListening)
        {
            sListening = true;
            StoreWrapper.ProductListReceivedEvent += OnProductListReceived;
        }
    }

    /// <summary>
    /// Keeps the price of each product the store describes; a three-letter currency symbol is
    /// taken as the store's currency.
    /// </summary>
    private static void OnProductListReceived(List<StoreKitProduct> products)
    {
        foreach (StoreKitProduct product in products)
        {
            float price;
            if (float.TryParse(product.price, NumberStyles.Number, CultureInfo.InvariantCulture, out price)
                || float.TryParse(product.price, NumberStyles.Number, CultureInfo.CurrentCulture, out price))
            {
                sStorePrices[product.productIdentifier] = price;
            }

            if (!string.IsNullOrEmpty(product.currencySymbol) && product.currencySymbol.Length == 3)
            {
                sCurrencyCode = product.currencySymbol;
            }
        }
    }

    private static void LoadProductTiers()
    {
        sProductTiers = new Dictionary<string, int>();

        foreach (object item in SwrveConfig.Get<MarketItem>().GetAllInstance())
        {
            AddProductTier(((MarketItem.Item)item).ProductId, ((MarketItem.Item)item).Tier);
        }
        foreach (object item in SwrveConfig.Get<ConversionDeal>().GetAllInstance())
        {
            AddProductTier(((MarketItem.Item)item).ProductId, ((MarketItem.Item)item).Tier);
        }

        FortuneWheelConfig wheelConfig = SwrveConfig.Get<FortuneWheelConfig>();
        AddProductTier(wheelConfig.ScorescreenSecondSpinProductId, wheelConfig.ScorescreenTier);
        AddProductTier(wheelConfig.WorldmapSecondSpinProductId, wheelConfig.WorldmapTier);

        FriendReferralConfig referralConfig = SwrveConfig.Get<FriendReferralConfig>();
        AddProductTier(referralConfig.LowCostDoubleOfferProductId, referralConfig.LowCostTier);
        AddProductTier(referralConfig.MediumCostDoubleOfferProductId, referralConfig.MediumCostTier);
        AddProductTier(referralConfig.HighCostDoubleOfferProductId, referralConfig.HighCostTier);

        OneTimeDealConfig oneTimeDealConfig = SwrveConfig.Get<OneTimeDealConfig>();
        AddProductTier(oneTimeDealConfig.productId, oneTimeDealConfig.tier);

        BoosterOfferConfig boosterOfferConfig = SwrveConfig.Get<BoosterOfferConfig>();
        AddProductTier(boosterOfferConfig.ProductId, boosterOfferConfig.Tier);
    }

    private static void AddProductTier(string productId, int tier)
    {
        if (!string.IsNullOrEmpty(productId) && !sProductTiers.ContainsKey(productId))
        {
            sProductTiers.Add(productId, tier);
        }
    }
}
