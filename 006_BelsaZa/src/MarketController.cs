using System;
using System.Collections.Generic;
using BelsaZa;
using Taldavex.Promise;

/// <summary>
/// The markets (the energy one and the cash one) as preloaded popups: StartPreloadMarket loads
/// them hidden, OpenMarket shows one for the scene that asks, DestroyMarkets unloads them. Views
/// set IsMarketBusy while a purchase or a tab animation runs.
/// </summary>
public static class MarketController
{
    private class Market
    {
        public MarketPopUpModel Model;
        public IPromise<MarketPopUpView> View;
    }

    private static readonly Dictionary<ResourceType, Market> sMarkets = new Dictionary<ResourceType, Market>();
    private static readonly Dictionary<ResourceType, Action> sOnOpenCompleted = new Dictionary<ResourceType, Action>();
    private static bool sMarketsDirty;

    public static bool IsMarketBusy { get; set; }

    /// <summary>
    /// A player who has never paid for anything.
    /// </summary>
    public static bool IsGrinder()
    {
        return !TaldavexSingleton.Context.CurrentUser.Get().HasPlayerAlreadyBought.Get();
    }

    public static void StartPreloadMarket()
    {
        if (sMarketsDirty)
        {
            DestroyMarkets();
        }

        PreloadMarket(ResourceType.Energy);
        PreloadMarket(ResourceType.Cash);
    }

    /// <summary>
    /// Shows the market of the type (preloading it first if needed); the resource controller of
    /// the scene plays the bought resources' effects. onClose runs when the market closes, then
    /// the callbacks registered for that type run once it is shown.
    /// </summary>
    public static void OpenMarket(ResourceType type, Action onClose, IResourceTranslationController resourceController)
    {
        if (sMarketsDirty)
        {
            DestroyMarkets();
        }

        Market market = PreloadMarket(type);
        market.Model.ResourceController = resourceController;
        market.View.Then((MarketPopUpView view) =>
        {
            view.Show(onClose, type);

            Action onOpenCompleted;
            if (sOnOpenCompleted.TryGetValue(type, out onOpenCompleted) && onOpenCompleted != null)
            {
                onOpenCompleted();
            }
        }).Done();
    }

    public static void RegisterOnOpenCompleted(ResourceType type, Action callback)
    {
        Action callbacks;
        sOnOpenCompleted.TryGetValue(type, out callbacks);
        sOnOpenCompleted[type] = callbacks + callback;
    }

    public static void UnregisterOnOpenCompleted(ResourceType type, Action callback)
    {
        Action callbacks;
        if (sOnOpenCompleted.TryGetValue(type, out callbacks))
        {
            sOnOpenCompleted[type] = callbacks - callback;
        }
    }

    public static void CloseAllMarket()
    {
        foreach (Market market in sMarkets.Values)
        {
            market.View.Then((MarketPopUpView view) => view.CloseIfOpen()).Done();
        }
    }

    public static void UpdateInventoryQuantity()
    {
        foreach (Market market in sMarkets.Values)
        {
            market.View.Then((MarketPopUpView view) => view.UpdateInventoryQuantity()).Done();
        }
    }

    public static void DestroyMarkets()
    {
        sMarketsDirty = false;
        foreach (Market market in sMarkets.Values)
        {
            market.View.Then((MarketPopUpView view) =>
            {
                if (view != null)
                {
                    GUIManager.DestroyPreloadedUI(view);
                }
            }).Done();
        }
        sMarkets.Clear();
        IsMarketBusy = false;
    }

    /// <summary>
    /// The markets are made again on their next preload or opening (their texts changed).
    /// </summary>
    public static void SetMarketsDirty()
    {
        sMarketsDirty = true;
    }

    private static Market PreloadMarket(ResourceType type)
    {
        Market market;
        if (sMarkets.TryGetValue(type, out market))
        {
            return market;
        }

        market = new Market();
        market.Model = new MarketPopUpModel();
        market.View = GUIManager.ShowUI<MarketPopUpView>(new GUIManager.ShowDescription
        {
            model = market.Model,
            showModal = true,
            preloadUI = true
        }).Then((MarketPopUpView view) => view.LoadAllGUIsPromise(type));
        sMarkets[type] = market;
        return market;
    }
}
