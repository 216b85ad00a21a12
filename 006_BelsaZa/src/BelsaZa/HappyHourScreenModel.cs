namespace BelsaZa
{
    using System;
    using CoreEngine.Loader;
    using CoreEngine.Social;
    using FacebookController.Internal;

    /// <summary>
    /// Model for happy hour screens.
    /// </summary>
    public sealed class HappyHourScreenModel : IDisposable, IHappyHourScreenModel
    {
        /// <summary>
        /// Whether we already showed the connect popup for this HH screen.
        /// </summary>
        private bool mFacebookPopupShown;

        /// <summary>
        /// Whether there is already a share in progress.
        /// </summary>
        private bool mShareInProgress;

        /// <summary>
        /// Shares the HH on facebook.
        /// </summary>
        /// <param name="onClose">If not null, action to execute when closing.</param>
        public void ShareOnFacebook(Action onClose = null)
        {
            // Repeated taps are ignored once a feed post has started; nothing in the shown code
            // clears this flag.
            if (this.mShareInProgress)
            {
                return;
            }

            if (NetworkStatusWatcher.NetworkStatus == NetworkStatusWatcher.Status.Full)
            {
                // Logged-in players post directly; otherwise the connect popup is offered once per
                // model.
                if (SocialController.IsLoggedIn(SocialNetwork.Facebook))
                {
                    this.mShareInProgress = true;
                    FeedDataConfig feedDataConfig = SwrveConfig.Get<FeedDataConfig>();
                    // The config entry is cloned so reading it here cannot alter the shared config
                    // data.
                    FeedDataConfig.FeedData feedDataConfigData = (feedDataConfig.GetInstance("FeedData_PlayAndShareHappyHour") as FeedDataConfig.FeedData).Clone();
                    FeedData feedData = new FeedData(string.Empty, feedDataConfigData.Link, feedDataConfigData.LinkName, feedDataConfigData.LinkDescription, feedDataConfigData.Picture, null);
                    SocialController.FrictionlessFeed(SocialNetwork.Facebook, feedData, string.Empty, this.OnShareFacebook);
                    if (onClose != null)
                    {
                        onClose();
                    }
                }
                else if (!this.mFacebookPopupShown)
                {
                    GUIManager.ShowUI<FacebookConnectView>(
                        new FacebookConnectModel(
                            (a) =>
                            {
                                // Marks the popup as shown before the retry so a failed login does
                                // not reopen it.
                                this.mFacebookPopupShown = true;
                                if (onClose != null)
                                {
                                    onClose.Invoke();
                                }

                                // Retries without onClose, since it was already invoked above.
                                this.ShareOnFacebook();
                            },
                            null),
                        () => { },
                        true,
                        null,
                        false,
                        false,
                        true).Done();
                }
            }
            else
            {
                // Any status other than full connectivity shows the connection failure popup
                // instead.
                GUIManager.ShowUI<InternetConnexionFailView>(new InternetConnexionFailModel(), () => { }, true, null, true, false, true).Done();
            }
        }

        /// <summary>
        /// Callback after attempting to share to facebook for the HH screen.
        /// </summary>
        /// <param name="result">Result from share attempt.</param>
        private void OnShareFacebook(SocialResult result)
        {
            // Currently not in use.
        }

        #region IDisposable
        /// <summary>
        /// Dispose of system resources.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
