/*
 * Model contract for the friend referral screen. It exposes friend counts, the current reward
 * step, the required level, the Facebook flag and the referral data list that
 * IFriendReferralView.Init takes. It also offers actions to recruit, wake up friends, share a
 * picture, offer a double reward and grant the level reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelsaZa
{
    public interface IFriendReferralModel : IDisposable, IGUIModel
    {
        event Action OnPushAvailabilityChanged;

        int CurrentFriendCount { get; }

        FriendReferralModel.RewardData RewardStepData { get; }

        int RequiredLevel { get; }

        int PreviousRequiredFriendNumber { get; }

        IList<FriendReferralPresenter.ReferralData> ReferralsData { get; }

        bool IsFacebook { get; }

        int OldFriendCount { get; }

        bool CanUseWakeupFriends { get; }

        void OfferDoubleReward (Action onSequenceEnd);

        void WakeupFriends ();

        void FacebookRecruit ();

        void GiveReferralLevelReachedReward ();

        void UpdateFriendCount ();

        void TriggerOSShare (Texture2D picture);

        void CheatAddFakeFriend (int level);
    }
}
