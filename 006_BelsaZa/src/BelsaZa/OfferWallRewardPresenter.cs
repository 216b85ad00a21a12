/*
 * Links the offer wall reward view and model. When the view connects, it first gives the model the
 * view's OnResourcesGiven as the close callback, then calls View.OnStart. It forwards the ruby
 * amount and the animation launch to the model. The callback must be set before LaunchAnimation
 * can invoke it.
 */
using UnityEngine;

namespace BelsaZa
{
    public class OfferWallRewardPresenter : GUIPresenter
    {
        private IOfferWallRewardView View
        {
            get { return mView as IOfferWallRewardView; }
        }

        private IOfferWallRewardModel Model
        {
            get { return mModel as IOfferWallRewardModel; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            Model.SetCloseCallback(View.OnResourcesGiven);
            View.OnStart();
        }

        /// <summary>
        /// Returns the ruby amount received.
        /// </summary>
        public int GetTotalRubyReceived()
        {
            return Model.GetTotalRubyReceived();
        }

        public void LaunchAnimation(RectTransform rubyIconTransform)
        {
            Model.LaunchAnimation(rubyIconTransform);
        }
    }
}
