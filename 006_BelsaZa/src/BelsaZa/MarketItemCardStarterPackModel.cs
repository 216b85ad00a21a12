/*
 * Market card model for the starter pack, a unique, bloody-styled deal. Its timer function reports
 * the time left until the pack ends. The constructor stores the purchase callbacks and derives
 * ItemType from the item's type string.
 */
using Taldavex;
using Taldavex.Personalization;
using SaveData;
using System;

namespace BelsaZa
{
    using System;

    public class MarketItemCardStarterPackModel : MarketItemCardModel
    {
        private StarterPackBundlePackConfig mConfig;

        public MarketItemCardStarterPackModel() : base()
        { }

        public MarketItemCardStarterPackModel(MarketItem.Item marketItem,
            Action<MarketItem.Item> onItemBought,
            Action<MarketItem.Item> onItemBoughtWithDexterDollars,
            Action onNotEnoughCash)
        {
            mTimerFonction = TimeLeftInString;
            mConfig = SwrveConfig.Get<StarterPackBundlePackConfig>();

            mIsUniqueDeal = true;
            mIsBloodyCard = true;
            mMarketItem = marketItem;
            mOnItemBought = onItemBought;
            mOnItemBoughtWithDexterDollars = onItemBoughtWithDexterDollars;
            mOnNotEnoughCash = onNotEnoughCash;

            // The parse ignores case. Enum.Parse throws if mType names no ResourceType member.
            ItemType = (ResourceType)Enum.Parse(typeof(ResourceType), marketItem.mType, true);
        }

        private string TimeLeftInString()
        {
            // An empty string signals the end of the deal, and MarketItemCardView hides the card's
            // dock when the timer text is empty.
            if (mConfig.TimeLeft() < 0 || !mConfig.IsActive())
            {
                return string.Empty;
            }
            DateTime spinTime = TaldavexSingleton.Context.CurrentUser.Get().StarterPackInitTime.Get();
            // The deadline is the user's starter-pack init time plus the config's Time in hours,
            // for example 48 hours after it.
            DateTime endTime = spinTime.AddHours(mConfig.Time);

            TimeSpan span = endTime.Subtract(TaldavexSingleton.CurrentTime);
            return MarketPopUpModel.StringFromTimespan(span);
        }
    }
}
