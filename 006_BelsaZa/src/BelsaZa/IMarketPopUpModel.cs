/*
 * Model contract for the market popup of one MarketType. It lists market items, handles purchases
 * through OnItemBought or OnItemBoughtWithDexterDollars, inventory use, video ad animations and
 * offer wall credits. Its OnCloseClicked and OnNotEnoughCash events share their names with methods
 * on IMarketPopUpView.
 */
using System.Collections.Generic;
using System;

namespace BelsaZa
{
    public interface IMarketPopUpModel : IDisposable, IGUIModel
    {
        event Action OnPricesUpdated;

        event Action OnCloseClicked;

        event Action OnNotEnoughCash;

        ResourceType MarketType { get; }

        List<MarketItem.Item> GetMarketItems ();

        void OnItemBought (MarketItem.Item boughtItem);

        void OnItemBoughtWithDexterDollars (MarketItem.Item boughtItem);

        void OnInventoryItemUsed (EconomyConfig.EnergyPackType packType);

        void TriggerInventoryUsedFeedback (EconomyConfig.EnergyPackType packType);

        void LaunchVideoAdAnimation (Action onTrigger, Action onAnimEnd, int quantity, ResourceType resourceType);

        void OnOfferWallCreditReceived (int credits);

        void CheckForStarterPackEnd ();

        /// <summary>
        /// Takes a refresh Action, two purchase callbacks with the same Item parameter as the
        /// purchase methods above, and a resource type, and returns a list of card models.
        /// </summary>
        List<MarketItemCardModel> SetupMarketItem (Action refreshMarket, Action<MarketItem.Item> onItemBought, 
            Action<MarketItem.Item> onItemBoughtWithDexterDollars, ResourceType type);
    }
}
