/*
 * Holds one of two gift kinds, and the constructor decides which. The reward-and-notification
 * constructor leaves IsAchievementReward false, so AcceptGift passes the reward and number to
 * DynamicRetentionSystem. The texture-and-amount constructor leaves mReward at its default, and
 * AcceptGift does nothing when its flag is true.
 */
using System;
using UnityEngine;
using static DynamicRetentionSystem;

namespace BelsaZa
{
    /// <summary>
    /// A retention gift, given by DynamicRetentionSystem when accepted, or an achievement reward,
    /// which the caller gives when the popup closes.
    /// </summary>
    public sealed class ComeBackGiftModel : IDisposable, IGUIModel, IComeBackGiftModel
    {
        private Reward mReward;
        private int mNotifNumber;

        public ComeBackGiftModel(Reward reward, int notifNumber)
        {
            mReward = reward;
            mNotifNumber = notifNumber;
        }

        public ComeBackGiftModel(bool isAchievementReward, Texture resourceTexture, int resourceAmount)
        {
            IsAchievementReward = isAchievementReward;
            ResourceTexture = resourceTexture;
            ResourceAmount = resourceAmount;
        }

        public bool IsAchievementReward { get; private set; }

        public Texture ResourceTexture { get; private set; }

        public int ResourceAmount { get; private set; }

        public void AcceptGift()
        {
            if (!IsAchievementReward)
            {
                DynamicRetentionSystem.GiveReward(mReward, mNotifNumber);
            }
        }

        public Reward GetRewardInfo()
        {
            return mReward;
        }

        /// <summary>
        /// Only the texture reference is dropped; the reward and the notification number are kept.
        /// </summary>
        public void Dispose()
        {
            ResourceTexture = null;
        }
    }
}
