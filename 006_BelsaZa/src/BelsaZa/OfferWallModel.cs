/*
 * Keeps the callback to run when the offer wall closes. On click, it stores the player's current
 * energy in metrics data, logs an analytics event and opens the offer wall through
 * OfferwallManager with that callback.
 */
using FenteRa.Analytics;
using System;

namespace BelsaZa
{
    public sealed class OfferWallModel : IDisposable, IGUIModel, IOfferWallModel
    {
        public Action mOnOfferWallClosed;
        public Action mOnOfferWallOpen;

        public OfferWallModel(Action onOfferWallClosed)
        {
            mOnOfferWallClosed = onOfferWallClosed;            
        }

        public void Dispose()
        {
            
        }

        /// <summary>
        /// Launches the offer wall
        /// </summary>
        public void OnClick()
        {
            SaveData.UserData userData = TaldavexSingleton.Context.CurrentUser.Get();
            // Record the metrics.
            userData.GetMetricsData().EnergyBeforeOpeningOfferwall.Value = userData.Energy.Get();
            FenteRaAnalytics.LogEvent("Offerwall;Clicked");

            OfferwallManager.ShowOfferwall(mOnOfferWallClosed);
        }
    }
}
