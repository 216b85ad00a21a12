/*
 * Presenter for the daily reward popup. It initialises the view and hooks the view's StartSequence
 * to the event that will start it. Beyond that, it only forwards the view's reward, controller,
 * resources view, save and close requests to the model.
 */
namespace BelsaZa
{
    public class DailyRewardPopupPresenter : GUIPresenter
    {
        private IDailyRewardPopupView View
        {
            get { return mView as IDailyRewardPopupView; }
        }

        private IDailyRewardPopupModel Model
        {
            get { return mModel as IDailyRewardPopupModel; }
        }

        /// <summary>
        /// The sequence starts once the popup is open, or once the loading screen has faded when one
        /// is up; the view unhooks itself from both.
        /// </summary>
        public override void OnViewConnected()
        {
            base.OnViewConnected();
            View.Init();
            // The loading state is read once, when the view connects. Only the one event that
            // matches it at this moment is subscribed, never both.
            if (LoadingController.IsLoading)
            {
                LoadingController.EndFadeEvent += View.StartSequence;
            }
            else
            {
                (View as GUIBaseView).OnOpenComplete += View.StartSequence;
            }
        }

        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }

        public IResourceTranslationController GetController()
        {
            return Model.GetController();
        }

        public ResourcesView GetResourcesView()
        {
            return Model.GetResourcesView();
        }

        /// <summary>
        /// The data goes straight to the model, which parses its RewardType text into a
        /// ResourceType, ignoring case, before giving the resource.
        /// </summary>
        public void ApplyReward(DailyRewardConfig.DailyRewardData data)
        {
            Model.ApplyReward(data);
        }

        public RandomDailyReward.Reward GetRandomReward()
        {
            return Model.GetRandomReward();
        }

        public void SaveAndUpdateAchievements()
        {
            Model.SaveAndUpdateAchievements();
        }
    }
}
