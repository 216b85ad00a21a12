/*
 * Model shared by the leaderboard presenters. It holds a user entry and another entry for display,
 * plus a HoLaunchController that invite requests are sent to. LeaderboardEntry carries an id,
 * rank, score and display name. When it is built with an empty name, it looks one up from the
 * current user's details or from the Facebook or Game Center friend caches.
 */
using System;
using Fentera.Core;
using Fentera.Core.GUI;
using Taldavex;
using CoreEngine.Localisation;
using CoreEngine.Social;
using UnityEngine;
using static Taldavex.Request;
using CoreEngine.Loader;

namespace BelsaZa
{
    public sealed class Leaderboard_Model : IDisposable, IGUIModel, ILeaderboard_Model
    {
        LeaderboardEntry mUser;
        LeaderboardEntry mOther;

        private HoLaunchController mController;

        /// <summary>
        /// Leaves User, Other and the controller null, so ShowInviteFriend cannot be used on an
        /// instance built this way.
        /// </summary>
        public Leaderboard_Model()
        {
        }

        /// <summary>
        /// Sets only the controller. User and Other stay null.
        /// </summary>
        public Leaderboard_Model(HoLaunchController controller)
        {
            mController = controller;
        }

        public Leaderboard_Model(LeaderboardEntry user, LeaderboardEntry other, HoLaunchController controller)
        {
            mUser = user;
            mOther = other;
            mController = controller;
        }

        public LeaderboardEntry User
        {
            get { return mUser; }
        }

        public LeaderboardEntry Other
        {
            get { return mOther; }
        }

        public void Dispose()
        {
            // Only the controller is dropped. The entries stay readable after Dispose.
            mController = null;
        }

        public void ShowInviteFriend()
        {
            mController.ShowInviteFriend();
        }
    }

    public class LeaderboardEntry
    {
        public string UserID;
        public long Rank;
        public long Score;
        public string FacebookName;

        /// <summary>
        /// Only an empty string triggers the name lookup, and the default is empty. Passing null
        /// does not trigger it, because null is not equal to string.Empty.
        /// </summary>
        public LeaderboardEntry(string userID, long rank = 0, long score = 0, string facebookName = "")
        {
            UserID = userID;
            Rank = rank;
            Score = score;
            FacebookName = facebookName;
            if (facebookName == string.Empty)
            {
                InitUserName();
            }
        }
        private void SetMyName()
        {
            var user = GameContext.CurrentUserDetail;

            if (user != null)
            {
                // This name is not trimmed, unlike the friend names below, so an empty last name
                // leaves a trailing space.
                FacebookName = string.Format("{0} {1}", user.FirstName, user.LastName);
            }

        }
        private void InitUserName()
        {
            // The entry's id is compared with the current settings' user id.
            if (UserID == TaldavexSingleton.Context.CurrentSettings.Get().CurrentUserId.Get())
            {
                SetMyName();
            }
            else
            {
                UserDetail userDetails;
                // Facebook details win, and the method returns as soon as one is found. Game
                // Center names come from UserFromGCID. With neither, FacebookName stays empty.
                if (TaldavexSingleton.Context.IsFacebook && TaldavexSingleton.Context.FacebookUserDetails.TryGetValue(UserID, out userDetails))
                {
                    FacebookName = (userDetails.FirstName + " " + userDetails.LastName).Trim();
                    return;
                }
                if (TaldavexSingleton.Context.IsGameCenter && TaldavexSingleton.Context.UserFromGCID.TryGetValue(UserID, out userDetails))
                {
                    FacebookName = (userDetails.FirstName + " " + userDetails.LastName).Trim();
                }
            }
        }
    }
}
