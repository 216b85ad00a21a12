/*
 * Market card model for the offer wall. It builds a placeholder cash item, and a buy press records
 * the user's energy in metrics, logs an analytics event and opens the offer wall with a close
 * callback.
 */
using FenteRa.Analytics;

namespace BelsaZa
{
    public class MarketItemCardOfferWallModel : MarketItemCardModel
    {
        private System.Action mOnOfferWallClosed;

        public MarketItemCardOfferWallModel(System.Action onOfferWallClosed)
        {
            mOnOfferWallClosed = onOfferWallClosed;

            mIsBloodyCard = false;

            mMarketItem = new MarketItem.Item();
            mMarketItem.mTier = -1;
            mMarketItem.mImageName = "offerWall";
            mMarketItem.mType = "cash";
        }

        public override void TriggerItemBought()
        {
            OnClick();
        }

        public void OnClick()
        {
            SaveData.UserData userData = TaldavexSingleton.Context.CurrentUser.Get();
            // Energy is captured into the metrics before the offer wall opens.
            userData.GetMetricsData().EnergyBeforeOpeningOfferwall.Value = userData.Energy.Get();

            FenteRaAnalytics.LogEvent("Offerwall;Clicked");
            OfferwallManager.ShowOfferwall(mOnOfferWallClosed);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Dispose invokes the close callback and then clears it, so a second Dispose does not
            // run it again.
            if (mOnOfferWallClosed != null)
            {
                mOnOfferWallClosed();
            }

            mOnOfferWallClosed = null;
        }
    }
}
