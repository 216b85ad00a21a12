/*
 * Presenter for the come-back gift popup. When the view connects, it picks the achievement or
 * retention layout from the model's flag. Accepting applies the gift through the model and then
 * closes the view.
 */
using static DynamicRetentionSystem;

namespace BelsaZa
{
    public class ComeBackGiftPresenter : GUIPresenter
    {
        private IComeBackGiftView View
        {
            get { return mView as IComeBackGiftView; }
        }

        private IComeBackGiftModel Model
        {
            get { return mModel as IComeBackGiftModel; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            if (Model.IsAchievementReward)
            {
                View.InitAchievementReward(Model.ResourceTexture, Model.ResourceAmount);
            }
            else
            {
                View.InitRetention();
            }
        }

        public Reward GetRewardInfo()
        {
            return Model.GetRewardInfo();
        }

        public void AcceptGift()
        {
            // The gift is applied before closing begins, and the view is destroyed on a later
            // frame.
            Model.AcceptGift();
            (View as GUIBaseView).CloseGui();
        }
    }
}
