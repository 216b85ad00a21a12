/*
 * Stores a player's referral progress as keyed datums on a DataComponent. Each getter creates its
 * datum with a zero or false default on first read and returns the cached datum afterwards. The
 * only logic is CanReceiveLevelReward, which combines two of the flags.
 */
using System.Collections.Generic;
using Taldavex.Data;

namespace SaveData
{
    public class FriendReferralData : DataComponent
    {
        public FriendReferralData(IDictionary<string, object> json = null) : base(json)
        {
        }

        public Datum<int> CurrentRewardStep
        {
            get
            {
                return GetOrCreateCachedDatum("CurrentRewardStep", () => {
					return 0;
				});
            }
        }

        public Datum<int> FriendsRecruted
        {
            get
            {
                return GetOrCreateCachedDatum("FriendsRecruted", () => {
					return 0;
				});
            }
        }

        public Datum<bool> IsReferrer
        {
            get
            {
                return GetOrCreateCachedDatum("IsReferrer", () => {
					return false;
				});
            }
        }

        public Datum<bool> IsReferred
        {
            get
            {
                return GetOrCreateCachedDatum("IsReferred", () => {
					return false;
				});
            }
        }

        public Datum<long> WakeupFriendCooldownEnd
        {
            get
            {
                return GetOrCreateCachedDatum("WakeupFriendCooldownEnd", () => {
					return 0L;
				});
            }
        }

        public Datum<bool> HasReachedLevel
        {
            get
            {
                return GetOrCreateCachedDatum("HasReachedLevel", () => false);
            }
        }

        public Datum<bool> HasReceivedLevelReward
        {
            get
            {
                return GetOrCreateCachedDatum("HasReceivedLevelReward", () => false);
            }
        }

        /// <summary>
        /// True only while the level has been reached and the reward has not been taken. Once
        /// HasReceivedLevelReward is set, this stays false, so the reward is granted at most once
        /// as long as callers set that flag.
        /// </summary>
        public bool CanReceiveLevelReward()
        {
            return HasReachedLevel.Get() == true && HasReceivedLevelReward.Get() == false;
        }
    }
}
