/*
 * Connects the score screen view to its model: the model's show events become view display calls,
 * and the view's animation-completed and button callbacks are forwarded to the model.
 * Subscriptions are made when the view connects and removed once on dispose. The presenter also
 * picks which bottom GUI to show, with tournaments getting their own, and closes the GUI.
 */
using CoreEngine.UIToolkit.Presenter;

namespace BelsaZa
{
    public sealed class ScoreScreenPresenter : GUIPresenter
    {
        private bool mDisposed;

        /// <summary>
        /// Cast with as, so this is null if the connected view or model does not implement the
        /// expected interface.
        /// </summary>
        private IScoreScreenView View
        {
            get
            {
                return mView as IScoreScreenView;
            }
        }

        private IScoreScreenModel Model
        {
            get
            {
                return mModel as IScoreScreenModel;
            }
        }

        #region GUIPresenter

        /// <summary>
        /// Copies the replay flag to the view before subscribing, so the flag is already set when
        /// any model event reaches the view.
        /// </summary>
        public override void OnViewConnected()
        {
            base.OnViewConnected();

            View.CanReplay = Model.CanReplay;

            RegisterCallbacks();
        }

        /// <summary>
        /// The flag limits unsubscription to one run, even if Dispose is called more than once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                UnregisterCallbacks();
                mDisposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion

        public void SetScores(ScoreScreenModel.ScoreData scores)
        {
            Model.SetScoreData(scores);
        }

        public void RegisterCallbacks()
        {
            Model.ShowFinalScore += ShowFinalScore;
            Model.ShowStars += ShowStars;
            Model.ShowRewards += ShowRewards;
            Model.ShowBottomGUI += ShowBottomGUI;
        }

        public void UnregisterCallbacks()
        {
            // Covers the case where no model of the expected type is attached.
            if (Model != null)
            {
                Model.ShowFinalScore -= ShowFinalScore;
                Model.ShowStars -= ShowStars;
                Model.ShowRewards -= ShowRewards;
                Model.ShowBottomGUI -= ShowBottomGUI;
            }
        }

        public void OnScoreAnimationCompleted()
        {
            Model.OnScoreAnimationCompleted();
        }

        public void OnFinalScoreAnimationCompleted()
        {
            Model.OnFinalScoreAnimationCompleted();
        }

        public void OnStarsAnimationCompleted()
        {
            Model.OnStarAnimationCompleted();
        }

        public void OnRewardsAnimationCompleted()
        {
            Model.OnRewardsAnimationCompleted();
        }

        public void FifthStarFilledByAd()
        {
            Model.FifthStarFilledByAd();
        }

        public void ShowFinalScore()
        {
            View.DisplayFinalScore();
        }

        public void ShowStars()
        {
            View.DisplayStars();
        }

        public void ShowRewards()
        {
            View.DisplayRewards();
        }

        public void ShowBottomGUI()
        {
            if (NavigationController.IsTournament)
            {
                View.ShowTournamentBottomGUI();
            }
            else
            {
                View.ShowBottomGUI();
            }
        }

        #region Possible GUI events
        //> Called by GUI button
        public void OnIgnoreClicked()
        {
            // Closes the GUI before the model logs the decline and leaves the screen.
            Close();
            Model.IgnoreShare();
        }

        //> Called by GUI button
        public void OnShareClicked()
        {
            Model.ShareScoreScreen();
            // Subscribed after ShareScoreScreen returns, so Close reacts only to later raises of
            // OnQuitScoreScreen.
            Model.OnQuitScoreScreen += Close;
        }

        //> Called by GUI button
        public void OnReplayClicked()
        {
            Model.Replay();
        }

        #endregion


        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }

        public bool UserHasEnoughtEnergyForReplay()
        {
            return Model.UserHasEnoughtEnergyForReplay;
        }

        public bool IsVideoAdsEnable()
        {
            return Model.IsVideoAdsEnable();
        }
    }
}
