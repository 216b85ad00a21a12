using FenteRa.Analytics;
using DarkTonic.MasterAudio;
using System;

namespace BelsaZa
{
    public sealed class OfferWallRewardModel : IDisposable, IGUIModel, IOfferWallRewardModel
    {
        public Action Close;

        private int mRubyReceived;
        private IResourceTranslationController mController;
        private ResourceDelayedPayload mPayloads;

        public OfferWallRewardModel(int energyReceived, IResourceTranslationController controller)
        {
            this.mController = controller;
            this.mRubyReceived = energyReceived;
        }

        /// <summary>
        /// Returns the ruby amount that has been gained.
        /// </summary>
        /// <returns></returns>
        public int GetTotalRubyReceived()
        {
            return mRubyReceived;
        }

        /// <summary>
        /// Launches the animation of the ruby going to the upper bar
        /// </summary>
        public void LaunchAnimation(UnityEngine.RectTransform rubyIconTransform)
        {
            // A reward of zero or less skips the fly animation and the grant, and closes straight
            // away. The save runs in both cases.
            if(mRubyReceived > 0)
            {
                // Record Metrics.
                TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().TotalOfferwallRubyGain.Value += mRubyReceived;
                // The fly animation calls OnResourcesGiven when it finishes, and that in turn
                // invokes Close, so the view closes on completion.
                mController.InventoryItemBeenUsed(ResourceType.Cash, mRubyReceived, OnResourcesGiven, () => { }, rubyIconTransform);
                mPayloads = ResourcesHelper.GiveResourceWithPayload(ResourceType.Cash, mRubyReceived) as ResourceDelayedPayload;
                mPayloads.Apply();
            }
            else
            {
                OnResourcesGiven();
            }
            TaldavexSingleton.Context.Save();
        }

        /// <summary>
        /// Closes the GUI
        /// </summary>
        private void OnResourcesGiven()
        {
            Close();
        }

        public void Dispose()
        {
            
        }

        /// <summary>
        /// Sets the callback
        /// </summary>
        /// <param name="callback">Closing callback</param>
        public void SetCloseCallback(Action callback)
        {
            Close = callback;
        }
    }
}
