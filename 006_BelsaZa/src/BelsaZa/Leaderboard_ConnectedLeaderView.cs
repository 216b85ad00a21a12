/*
 * Displays a single leaderboard entry: avatar, name and score. The name goes through the ellipsis
 * component when one is assigned and otherwise into plain Text. A zero score hides the frame
 * instead of writing a score. An invite click travels from this view to the presenter, then to the
 * model, then to the controller.
 */
using Fentera.Core.GUI;
using UnityEngine;
using UnityEngine.UI;
using CoreEngine.Loader;
using Taldavex;
using CoreEngine.Social;

namespace BelsaZa
{
    [GUIAttribute(typeof(Leaderboard_ConnectedLeaderPresenter))]
    public class Leaderboard_ConnectedLeaderView : GUIBaseView, ILeaderboard_ConnectedLeaderView
    {
        //============================================================================================================================

        #region Public data

        //============================================================================================================================

        #endregion

        #region Custom Properties
        private Leaderboard_ConnectedLeaderPresenter Presenter
        {
            get { return mPresenter as Leaderboard_ConnectedLeaderPresenter; }
        }

        public override bool IsRoot
        {
            get { return true; }
        }

        //============================================================================================================================

        #endregion

        #region Private API

        [SerializeField]
        private TextOverflowEllipsis mName;

        [SerializeField]
        private Text mPlayerName;

        [SerializeField]
        private Text mPlayerScore;

        [SerializeField]
        private RawImage mPlayerImage;

        [SerializeField]
        private GameObject mDefaultImage;

        [SerializeField]
        private GameObject mFrame;

        //============================================================================================================================

        #endregion
        #region Functions
        //============================================================================================================================

        #endregion

        public void SetLeader(LeaderboardEntry leader)
        {
            // The picture load is asynchronous and starts before the text is filled.
            SetPicture(leader);

            // mName is optional. When it is not assigned in the inspector, mPlayerName must be.
            if (mName != null)
            {
                mName.SetText(leader.FacebookName);
            }
            else
            {
                mPlayerName.text = leader.FacebookName;
            }

            // A zero score counts as unplayed. The frame is hidden and mPlayerScore is left
            // unchanged.
            if (leader.Score != 0)
            {
                mPlayerScore.text = leader.Score.ToStringWithThousandsSeparator();
            }
            else
            {
                SetUnplayed();
            }
        }

        private void SetPicture(LeaderboardEntry player)
        {
            // The current user's picture comes from GameContext.CurrentUserDetail, and nothing
            // loads when that is null. The friend lookup is skipped for this id.
            if (player.UserID == TaldavexSingleton.Context.CurrentSettings.Get().CurrentUserId.Get())
            {
                if (GameContext.CurrentUserDetail != null)
                {
                    LoadImage(GameContext.CurrentUserDetail);
                }
                return;
            }

            UserDetail userDetails;
            // Facebook details are checked first, then Game Center. With no match, no load starts.
            if ((TaldavexSingleton.Context.IsFacebook && TaldavexSingleton.Context.FacebookUserDetails.TryGetValue(player.UserID, out userDetails)) ||
                 (TaldavexSingleton.Context.IsGameCenter && TaldavexSingleton.Context.GameCenterUserDetails.TryGetValue(player.UserID, out userDetails)))
            {
                LoadImage(userDetails);
                return;
            }
        }

        private void LoadImage(UserDetail user)
        {
            var imageLoader = new ImageLoader(user.PictureCache);
            // The callback is given both mPlayerImage and mDefaultImage.
            imageLoader.LoadAsync(user.PictureUrl, new SimpleRawImageDownloadCallback(mPlayerImage, mDefaultImage));
        }
        private void SetUnplayed()
        {
            // Only the frame is hidden. The name and picture stay as set.
            mFrame.SetActive(false);
        }
        public void OnInviteClicked()
        {
            // Presenter is an `as` cast and is null when the framework's presenter is not a
            // Leaderboard_ConnectedLeaderPresenter.
            Presenter.ShowInviteFriend();
        }

    }
}
