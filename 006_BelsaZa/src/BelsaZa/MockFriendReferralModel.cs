/*
 * Fixed-data implementation of IFriendReferralModel: counts and level are constants, 300 referrals
 * are generated, and actions only log or do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelsaZa
{
	public sealed class MockFriendReferralModel : IFriendReferralModel
	{
		private FriendReferralModel.RewardData mRewardStepData;

		public MockFriendReferralModel()
		{
			// Starts on a step needing 10 friends for 1000.
			mRewardStepData = GetRewardData();
			GeneratePlaceholderData();
		}

		/// <summary>
		/// Never raised here.
		/// </summary>
		public event Action OnPushAvailabilityChanged;

	    public bool IsFacebook
	    {
	        get { return true; }
	    }

	    public int CurrentFriendCount
		{
			get { return 10; }
		}

		public int OldFriendCount
		{
			get { return 5; }
		}

		public int RequiredLevel
		{
			get { return 296; }
		}

		public IList<FriendReferralPresenter.ReferralData> ReferralsData { get; private set; }

		public int PreviousRequiredFriendNumber
		{
			get { return 5; }
		}

		public bool CanUseWakeupFriends
		{
			get { return false; }
		}

		public FriendReferralModel.RewardData RewardStepData
		{
			get { return mRewardStepData; }
		}

		public void Dispose()
		{
		}

		private void GeneratePlaceholderData()
		{
			ReferralsData = new List<FriendReferralPresenter.ReferralData>();
			// Builds 300 referrals, one for each index.
			for (int i = 0; i < 300; ++i)
			{
				ReferralsData.Add(new FriendReferralPresenter.ReferralData(i));
			}
		}

		public void OfferDoubleReward(Action onSequenceEnd)
		{
			Debug.Log("Claim prize!");
			// Moves to a step of 15 friends for 3000, then calls the callback synchronously, so
			// completion runs before this method returns.
			mRewardStepData = new FriendReferralModel.RewardData(15, 3000);
			onSequenceEnd();
		}

		private FriendReferralModel.RewardData GetRewardData()
		{
			return new FriendReferralModel.RewardData(10, 1000);
		}

		public void WakeupFriends()
		{
			Debug.Log("Wakeup friends!");
		}

		public void FacebookRecruit()
		{
			Debug.Log("Recruit on Facebook");
		}

		public void TriggerOSShare(Texture2D picture)
		{
			Debug.Log("Recruit on Native");
		}

		public void GiveReferralLevelReachedReward()
		{
			Debug.Log(" Trade Credits for Coffees. ");
		}

		public void UpdateFriendCount()
		{
		}

		public void CheatAddFakeFriend(int level)
		{
		}
	}
}
