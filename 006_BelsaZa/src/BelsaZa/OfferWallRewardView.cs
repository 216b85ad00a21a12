/*
 * Shows the rubies received from the offer wall and, when rewards are collected, has the presenter
 * launch the ruby animation. The model calls OnResourcesGiven back, which updates the market
 * inventory quantity and closes the GUI.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    [GUIAttribute(typeof(OfferWallRewardPresenter))]
    public class OfferWallRewardView : GUIBaseView, IOfferWallRewardView
    {
        [SerializeField]
        private Text mRubyAmountText;
        [SerializeField]
        private RectTransform mRubyIcon;

        private int mRubyAmount;
        private bool mCollectingRewards;
        private bool mRubyAnimEnded;

        private OfferWallRewardPresenter Presenter
        {
            get { return mPresenter as OfferWallRewardPresenter; }
        }

        /// <summary>
        /// Updates the amount of rubies on start.
        /// </summary>
        public void OnStart()
        {
            mRubyAmount = Presenter.GetTotalRubyReceived();
            mRubyAmountText.text = mRubyAmount.ToString();
        }

        /// <summary>
        /// Launches rewards animation
        /// </summary>
        public void GiveRewards()
        {
            // The flag is never cleared, so repeated presses start only one collection coroutine.
            if (!mCollectingRewards)
            {
                mCollectingRewards = true;
                StartCoroutine(LaunchAnimationAndClose());
            }
        }
        
        private IEnumerator LaunchAnimationAndClose()
        {
            // Waits until the end of the current frame before logging the UI event and launching
            // the animation.
            yield return new WaitForEndOfFrame();

            UIEventManager.LogEvent(mRubyIcon.gameObject, Vector2.zero);
            Presenter.LaunchAnimation(mRubyIcon);
        }

        /// <summary>
        /// Called from animation completion
        /// </summary>
        public void OnResourcesGiven()
        {
            // Recorded here, but nothing in this class reads it.
            mRubyAnimEnded = true;
            Close();
        }

        /// <summary>
        /// Closes GUI and updates inventory
        /// </summary>
        public void Close()
        {
            MarketController.UpdateInventoryQuantity();
            CloseGui();
        }
    }
}
