/*
 * View contract for the friend referral screen. It is initialized with the model's referral data,
 * can disable its push, and raises OnFriendsLevelUpFeedbackCompleted.
 */
using System;
using System.Collections.Generic;

namespace BelsaZa
{
    public interface IFriendReferralView : IGUIView
    {
        event Action OnFriendsLevelUpFeedbackCompleted;

        void Init (IList<FriendReferralPresenter.ReferralData> referralsData);

        void DisablePush ();
    }
}
