/*
 * Holds the world map controller and which side the theater sits on, and turns world-map ad
 * availability into calls on two callbacks that the presenter assigns from the view. The callbacks
 * start as empty actions, so UpdateStatus does nothing harmful if it runs before they are
 * assigned.
 */
namespace BelsaZa
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class AdsTheaterModel : IAdsTheaterModel
    {
        private WorldMapController mController;
        private bool mEnableLeft;

        protected Action mActivateTheater = () =>
        {
        };

        protected Action mDeactivateTheater = () =>
        {
        };

        public AdsTheaterModel()
        {
        }

        public AdsTheaterModel(WorldMapController controller, bool enableLeft)
        {
            this.mController = controller;
            this.mEnableLeft = enableLeft;
        }

        public bool EnableLeft()
        {
            return mEnableLeft;
        }

        public void AssignActivateTheater(Action activateTheater)
        {
            this.mActivateTheater = activateTheater;
        }

        public void AssignDeactivateTheater(Action deactivateTheater)
        {
            this.mDeactivateTheater = deactivateTheater;
        }

        public void Dispose()
        {
            this.mActivateTheater = null;
            this.mDeactivateTheater = null;
            this.mController = null;
        }

        /// <summary>
        /// Clicking needs both an available world-map ad and the controller allowing a popup,
        /// whereas UpdateStatus checks only availability. The theater can therefore look enabled
        /// while a click does nothing.
        /// </summary>
        public bool CanShowAds()
        {
            return UnityAdsHelper.CanShowAd(ContextualAds.Worldmap) == AdDisponibility.Available && mController.CanOpenPopup;
        }

        /// <summary>
        /// Opens the market on energy rather than playing an ad directly.
        /// </summary>
        public void LaunchAd()
        {
            mController.OpenMarketOnResource(ResourceType.Energy);
        }

        private void OnResult(bool isFinished)
        {
            mController.VideoAdsCallback(isFinished);
        }

        public void UpdateStatus()
        {
            if (UnityAdsHelper.CanShowAd(ContextualAds.Worldmap) == AdDisponibility.Available)
            {
                mActivateTheater();
            }
            else
            {
                mDeactivateTheater();
            }
        }
    }
}
