/*
 * Shows two leaderboard rows, the player and a leader, each through a serializable PlayerDisplay
 * that holds its own widgets. Init fills the reward label from the social config's target-beaten
 * cash gain and shows the reward only when the user's FTUE data says resource cash was learned. It
 * then fills both rows. Each row writes its name, score and rank, starts an asynchronous avatar
 * load and lights one of four rank flags. SetPlayerFirst later hides the arrow and the reward and
 * shows both rows' swap backgrounds.
 */
using System;
using Fentera.Core.GUI;
using CoreEngine.Loader;
using CoreEngine.Localisation;
using CoreEngine.Social;
using UnityEngine;
using UnityEngine.UI;
using Taldavex;

namespace BelsaZa
{
    [GUIAttribute(typeof(Leaderboard_ConnectedFollowerPresenter))]
    public class Leaderboard_ConnectedFollowerView : GUIBaseView, ILeaderboard_ConnectedFollowerView
    {
        //============================================================================================================================

        #region Public data

        [Serializable]
        public class PlayerDisplay
        {
            [SerializeField]
            TextOverflowEllipsis Name;

            [SerializeField]
            Text Score;
            [SerializeField]
            Text Rank;
            [SerializeField]
            RawImage Image;
            [SerializeField]
            GameObject DefaultImage;
            /// <summary>
            /// Indices 0 to 2 are lit for ranks 1 to 3. The last slot is shared by every rank above
            /// 3.
            /// </summary>
            [SerializeField]
            GameObject[] RankingFlags = new GameObject[4];

            [SerializeField]
            public Image SwapBackground;

            public void Init(LeaderboardEntry player, Leaderboard_ConnectedFollowerView owner)
            {
                Name.SetText(player.FacebookName);

                // A zero score leaves the Score text as it already was, instead of writing "0".
                if (player.Score != 0)
                {
                    Score.text = player.Score.ToStringWithThousandsSeparator();
                }

                Rank.text = player.Rank.ToString();
                Image.enabled = true;
                SetPicture(player);
                // Rank is a long and is narrowed to int here.
                SetTextures((int)player.Rank,owner);
            }

            private void SetPicture(LeaderboardEntry player)
            {
                // For the current user, the picture comes only from GameContext.CurrentUserDetail.
                // When that is null, nothing is loaded, and the method returns either way, so the
                // friend lookup below is skipped.
                if (player.UserID == TaldavexSingleton.Context.CurrentSettings.Get().CurrentUserId.Get())
                {
                    if (GameContext.CurrentUserDetail != null)
                    {
                        LoadImage(GameContext.CurrentUserDetail);
                    }
                    return;
                }

                UserDetail userDetails;
                // The Facebook cache is checked first. Game Center is checked only when the
                // Facebook check fails. With no match, no load starts and the widgets stay as they
                // are.
                if ((TaldavexSingleton.Context.IsFacebook && TaldavexSingleton.Context.FacebookUserDetails.TryGetValue(player.UserID, out userDetails)) ||
                     (TaldavexSingleton.Context.IsGameCenter && TaldavexSingleton.Context.GameCenterUserDetails.TryGetValue(player.UserID, out userDetails)))
                {
                    LoadImage(userDetails);
                    return;
                }
            }
            private void LoadImage(UserDetail user)
            {
                // The loader is built around the user's own picture cache. The callback receives
                // both the RawImage and the default-image object.
                var imageLoader = new ImageLoader(user.PictureCache);
                imageLoader.LoadAsync(user.PictureUrl, new SimpleRawImageDownloadCallback(Image, DefaultImage));
            }


            private void SetTextures(int rank,Leaderboard_ConnectedFollowerView owner)
            {
                // Example: rank 5 lights RankingFlags[3] (Length - 1), and rank 2 lights
                // RankingFlags[1]. This method never turns off a flag that is already lit.
                if (rank > 3)
                {
                    RankingFlags[RankingFlags.Length - 1].SetActive(true);
                    return;
                }
                RankingFlags[rank - 1].SetActive(true);
            }
            /// <summary>
            /// Only logs. The view's own OnDestroy calls this for each row.
            /// </summary>
            public void OnDestroy()
            {
                Debug.Log("Leaderboard_ConnectedFollowerView::OnDestroy");
            }
        }

        //============================================================================================================================

        #endregion

        #region Custom Properties
        private Leaderboard_ConnectedFollowerPresenter Presenter
        {
            get { return mPresenter as Leaderboard_ConnectedFollowerPresenter; }
        }

        public override bool IsRoot
        {
            get { return true; }
        }

        //============================================================================================================================

        #endregion

        #region Private API

        [SerializeField]
        private PlayerDisplay mPlayer;

        [SerializeField]
        private PlayerDisplay mLeader;

        [SerializeField]
        private Image mReward;

        [SerializeField]
        private Text mRewardText;

        [SerializeField]
        private GameObject mArrow;
        //============================================================================================================================

        #endregion
        #region Functions
        //============================================================================================================================

        #endregion
        public override void OnDestroy()
        {
            // Each row is notified before the base class tears down the view.
            if(mPlayer != null)
            {
                mPlayer.OnDestroy();
            }
            if(mLeader != null)
            {
                mLeader.OnDestroy();
            }
            base.OnDestroy();
        }

        public void Init(LeaderboardEntry player, LeaderboardEntry leader)
        {
            // The label shows "+" followed by the config value.
            mRewardText.text = "+" + SwrveConfig.Get<SocialConfig>().CashGain_TargetBeaten;
            bool needDisplay = TaldavexSingleton.Context.CurrentUser.Get().GetFTUEData().ResourceCashLearned.Get();
            // The reward is visible only once the FTUE flag is set. SetPlayerFirst can hide it
            // again afterwards.
            mReward.gameObject.SetActive(needDisplay);
            mPlayer.Init(player, this);
            mLeader.Init(leader, this);

        }

        /// <summary>
        /// Hides the arrow and the reward and shows both swap backgrounds. Row contents are not
        /// changed.
        /// </summary>
        public void SetPlayerFirst()
        {
            mArrow.gameObject.SetActive(false);
            mReward.gameObject.SetActive(false);
            mPlayer.SwapBackground.gameObject.SetActive(true);
            mLeader.SwapBackground.gameObject.SetActive(true);
        }

        public SpriteRenderer mGoldRanking;
        public SpriteRenderer mSilverRanking;
        public SpriteRenderer mBronzeRanking;
        public SpriteRenderer mGoldShadow;
        public SpriteRenderer mSilverShadow;
        public SpriteRenderer mBronzeShadow;
    }
}
