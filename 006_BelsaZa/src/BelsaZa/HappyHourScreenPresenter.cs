namespace BelsaZa
{
    using System;
    using CoreEngine.Loader;
    using CoreEngine.Social;
    using FacebookController.Internal;

    /// <summary>
    /// Presenter for happy hour screen.
    /// </summary>
    public class HappyHourScreenPresenter : GUIPresenter
    {
        /// <summary>
        /// Gets the view connected to this presenter.
        /// </summary>
        private IHappyHourScreenView View
        {
            get { return this.mView as IHappyHourScreenView; }
        }

        /// <summary>
        /// Gets the model connected to this presenter.
        /// </summary>
        private IHappyHourScreenModel Model
        {
            get { return this.mModel as IHappyHourScreenModel; }
        }

        /// <summary>
        /// Called once the view has been connected to this presenter.
        /// </summary>
        public override void OnViewConnected()
        {
            // Base connection runs first so the view is bound before texts are set.
            base.OnViewConnected();
            this.View.SetTexts();
            this.View.PlayPopupSound();
        }

        #region Actions
        /// <summary>
        /// Shares the HH on facebook.
        /// </summary>
        /// <param name="onClose">The action to take when closing the view after sharing.</param>
        public void ShareOnFacebook(Action onClose)
        {
            // Share gating and popups live in the model.
            this.Model.ShareOnFacebook(onClose);
        }
        #endregion
    }
}
