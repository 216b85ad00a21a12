/*
 * Drives the world map's top menu bar and forwards each button click to the presenter. When the
 * bar opens, it sets which buttons are visible from tutorial flags and starts coroutines by name.
 * Each coroutine refreshes one button right away and then again every period seconds, showing or
 * hiding it or setting a "Shake" or "Idle" animator trigger. When the bar closes, it stops the
 * message, special offer, daily challenge and video ad loops and unregisters the presenter
 * callbacks it added on open. The achievement button also follows achievement manager events from
 * Start until OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DexterUtils;
using UnityEngine;
using UnityEngine.UI;
using CoreEngine.Social;

namespace BelsaZa
{
	[GUI(typeof(WorldmapMenuBarPresenter))]
	[MockModel(typeof(MockWorldmapMenuBarModel))]
	public class WorldmapMenuBarView : GUIBaseView, IWorldmapMenuBarView
	{
		/// <summary>
		/// Trigger names shared by the messages, daily quest, achievement and friend referral
		/// animators.
		/// </summary>
		const string ShakeTrigger = "Shake";
		const string IdleTrigger = "Idle";
		
		[SerializeField]
		private GameObject mMessagesButtonContainer;
		
		[SerializeField]
		private Text mMessagesAmountLabel;
		
		[SerializeField]
		private Animator mMessagesButtonAnimator;
		
		[SerializeField]
		private GameObject mMessageButtonEnable;
		
		[SerializeField]
		private GameObject mMessageButtonDisable;
		
		[SerializeField]
		private GameObject mSpecialOfferContainer;
		
		[SerializeField]
		private GameObject mMailboxButton;
		
		[SerializeField]
		private GameObject mDailyRewardsContainer;
		
		[SerializeField]
		private GameObject mVideoAdsContainer;
		
		[SerializeField]
		private GameObject mDailyQuestContainer;
		
		[SerializeField]
		private Animator mAchievementAnimator;
		
		[SerializeField]
		private Animator mDailyQuestAnimator;
		
		[SerializeField]
		private GameObject mReferralContainer;
		
		[SerializeField]
		private Animator mFriendReferralAnimator;
		
		[SerializeField]
		public GameObject mMarketButton;

		/// <summary>
		/// Holds the last trigger sent to the daily quest animator (true means Idle), so
		/// UpdateDailyChallenge sends a trigger only when the state changes.
		/// </summary>
		private bool mIsDailyChallengeButtonIdle = true;
		
		private WorldmapMenuBarPresenter Presenter
		{
			get
			{
				return mPresenter as WorldmapMenuBarPresenter;
			}
		}

		public override bool IsRoot
		{
			get
			{
				return true;
			}
		}

		public int CurrentReferredUsersCount
		{
			// Uses the saved recruited-friends count while BranchWrapper.IdMapping is null;
			// otherwise it uses the number of entries in that mapping.
			get { return (BranchWrapper.IdMapping == null) ? OldReferredUsersCount : BranchWrapper.IdMapping.Count; }
		}

		public int OldReferredUsersCount
		{
			get { return TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData().FriendsRecruted.Get(); }
		}

		public void OnOptionsClicked()
		{
			Presenter.OnOptionsClicked();
		}
		
		public void OnFriendGiftClicked()
		{
			Presenter.OnFriendGiftClicked();
		}

		public void OnSpecialOfferClicked()
		{
			Presenter.OnSpecialOfferClicked();
		}
		
		public void OnMailingClicked()
		{
			Presenter.OnMailingClicked();
		}

		public void OnAchievementsClicked()
		{
			Presenter.OnAchievementsClicked();
		}
		
		public void OnMarketClicked()
		{
			Presenter.OnMarketClicked();
		}
		
		public void OnDailyQuestClicked()
		{
			Presenter.OnDailyQuestClicked();
		}

		public void OnReferralPressed()
		{
			// Hands UpdateFriendReferral to the presenter so the referral button animation can be
			// refreshed from there.
			Presenter.OnReferralPressed(UpdateFriendReferral);
		}
		
		public void ClarificationBrandClicked()  
		{
			Presenter.OnClarificationBrandClicked();
		}

		public void OnVideoAdsClicked()
		{
			Presenter.OnVideoAdsClicked();
		}

		public override void OnOpenCompleted()
		{
			base.OnOpenCompleted();

			// The presenter decides first, but the else branch below still hides the container if
			// the tactical booster tutorial is not learned.
			mReferralContainer.SetActive(Presenter.IsFriendReferralOn);

			if (FTUEUtils.FTUEData.TacticalBoosterLearned.Get())
			{
				mDailyQuestAnimator.SetTrigger(IdleTrigger);
				// Started by string name so OnCloseCompleted can stop it by the same name; the
				// float is the polling period in seconds.
				this.StartCoroutine("CheckDailyChallenge", 5.0f);
				Presenter.RegisterOnDailyChallengeClose(UpdateDailyChallenge);
				Presenter.RegisterOnAchievementClose(UpdateAchievement);

				// Matches the Idle trigger set just above, so the first poll shakes the button if
				// a new quest exists.
				mIsDailyChallengeButtonIdle = true;
				UpdateFriendReferral();
			}
			else
			{
				mDailyQuestContainer.SetActive(false);
				mReferralContainer.SetActive(false);
			}
			
			if (!FTUEUtils.FTUEData.ResourceCashLearned.Get())
			{
				mMarketButton.SetActive(false);
			}
			
			UpdateAchievement();
			
			// Periods: gifts 10 s, messages 30 s, special offer 1 s, video ads 5 s; each loop runs
			// its update once before its first wait.
			this.StartCoroutine("CheckFriendGift", 10.0f);
			this.StartCoroutine("CheckNewMessages", 30.0f);
			this.StartCoroutine("CheckSpecialOffer", 1.0f);
			this.StartCoroutine("CheckVideoAds", 5.0f);
		}

		void Start()
		{
			// Subscribed here and removed in OnDestroy, so achievement updates arrive whether or
			// not the bar is open.
			AchievementManager.Instance.OnAchievementQuestItemCompleted += UpdateAchievement;
		}
		
		public override void OnCloseCompleted()
		{
			base.OnCloseCompleted();
			
			this.StopCoroutine("CheckNewMessages");
			this.StopCoroutine("CheckSpecialOffer");
			this.StopCoroutine("CheckDailyChallenge");
			Presenter.UnregisterOnDailyChallengeClose(UpdateDailyChallenge);
			Presenter.UnregisterOnAchievementClose(UpdateAchievement);
			this.StopCoroutine("CheckVideoAds");
		}

		public override void OnDestroy()
		{
			AchievementManager.Instance.OnAchievementQuestItemCompleted -= UpdateAchievement;
			base.OnDestroy();
		}

		IEnumerator CheckFriendGift(float period)
		{
			while (true)
			{
				UpdateDailyRewards();
				yield return new WaitForSeconds(period);
			}
		}
		
		private void UpdateDailyRewards()
		{
			FriendInviteModel model = new FriendInviteModel(FriendInviteType.SendGift);
			// Hidden until the cash tutorial is learned, or on Facebook when no gifts are left.
			// For example, on Facebook with GiftCountAvailable 0 it is hidden; off Facebook it is
			// shown whatever the count.
			if(!FTUEUtils.FTUEData.ResourceCashLearned.Value 
			   || (TaldavexSingleton.Context.IsFacebook && model.GiftCountAvailable == 0))
			{
				mDailyRewardsContainer.SetActive(false);
			}
			else
			{
				mDailyRewardsContainer.SetActive(true);
			}
		}
		
		public void DailyRewardsEnabled(bool enabled)
		{
			mDailyRewardsContainer.SetActive(enabled);
		}
		
		IEnumerator CheckNewMessages(float period)
		{
			while (true)
			{
				UpdateMessages();
				yield return new WaitForSeconds(period);
			}
		}
		
		public void UpdateMessages()
		{
			// When messages are unavailable, the mailbox is hidden and the count, icons and
			// animation are left as they were.
			if(!Presenter.MessageButtonAvailable())
			{
				mMailboxButton.SetActive(false);
				return;
			}
			
			int messagesAmount = Presenter.GetMessagesAmount();
			// The enable and disable objects are mutually exclusive. For example, 0 messages shows
			// "0", the disabled icon and Idle; 2 shows the enabled icon and Shake.
			mMessagesAmountLabel.text = string.Empty + messagesAmount;
			mMessageButtonEnable.SetActive(messagesAmount != 0); 
			mMessageButtonDisable.SetActive(messagesAmount == 0);
			if(messagesAmount > 0)
			{
				mMessagesButtonAnimator.SetTrigger(ShakeTrigger);
			}
			else
			{
				mMessagesButtonAnimator.SetTrigger(IdleTrigger);
			}
		}
		
		IEnumerator CheckSpecialOffer(float period)
		{
			while (true)
			{
				UpdateSpecialOffer();
				yield return new WaitForSeconds(period);
			}
		}
		
		public void UpdateSpecialOffer()
		{
			// Shown if any of three sources has an offer; the activeSelf checks skip SetActive
			// when nothing changes, since this runs every second.
			if(SwrveConfig.Get<StarterPackBundlePackConfig>().IsActive() || StateMachine.DynamicConversionSystem.HasDealAvailable || MarketIsInPromotion())
			{
				if(!mSpecialOfferContainer.activeSelf)
				{
					mSpecialOfferContainer.SetActive(true);
				}
			}
			else
			{
				if(mSpecialOfferContainer.activeSelf)
				{
					mSpecialOfferContainer.SetActive(false);
				}
			}
		}

		private bool MarketIsInPromotion()
		{
			string targetMarketInPromotion = SwrveConfig.Get<ToggleConfig>().TargetMarketInPromotion;

			// Counts only after the cash tutorial and when the configured target names Cash or
			// Energy, ignoring case, so "cash" matches while any other resource name does not.
			return (FTUEUtils.FTUEData.ResourceCashLearned.Get() && (
				targetMarketInPromotion.Equals(ResourceType.Cash.ToString(), StringComparison.OrdinalIgnoreCase) ||
				targetMarketInPromotion.Equals(ResourceType.Energy.ToString(), StringComparison.OrdinalIgnoreCase)));
		}
		
		IEnumerator CheckDailyChallenge(float period)
		{
			while (true)
			{
				UpdateDailyChallenge();
				yield return new WaitForSeconds(period);
			}
		}
		
		private void UpdateDailyChallenge()
		{
			// Fires only on a transition. A new quest while idle shakes the button once; with no
			// new quest left, it goes back to Idle; otherwise nothing is sent.
			if(QuestController.HasNewQuest() && mIsDailyChallengeButtonIdle)
			{
				mDailyQuestAnimator.SetTrigger(ShakeTrigger);
				mIsDailyChallengeButtonIdle = false;
			}
			else if(!QuestController.HasNewQuest() && !mIsDailyChallengeButtonIdle)
			{				
				mDailyQuestAnimator.SetTrigger(IdleTrigger);
				mIsDailyChallengeButtonIdle = true;
			}
		}
		
		private void UpdateAchievement()
		{
			bool shouldTakeAchievement = AchievementManager.ShouldAchievementBeenClaimed();
			if(shouldTakeAchievement)
			{
				mAchievementAnimator.SetTrigger(ShakeTrigger);
			}
			else
			{
				mAchievementAnimator.SetTrigger(IdleTrigger);
			}
		}

		private void UpdateFriendReferral()
		{
			SaveData.FriendReferralData data = TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData();
			FriendReferralConfig config = SwrveConfig.Get<FriendReferralConfig>();
			IDictionary<string, object> referralData = TaldavexSingleton.Context.CurrentUser.Get().ReferredFriends;

			// Shakes once the referred count reaches the number needed for the current reward
			// step. For example, with 3 referred and 3 needed it shakes; with fewer, it checks
			// below for a friend at or above the reward level still without a reward.
			bool shouldShakeButton = CurrentReferredUsersCount >= config.GetReferralsNeeded(data.CurrentRewardStep.Get());
			if (!shouldShakeButton)
			{
				foreach (SaveData.ReferredFriendData friend in referralData.Values)
				{
					if (!friend.RewardGiven.Get() && friend.Level.Get() >= config.RewardLevel)
					{
						shouldShakeButton = true;
						break;
					}
				}
			}

			if (shouldShakeButton)
			{
				mFriendReferralAnimator.SetTrigger(ShakeTrigger);
			}
			else
			{
				mFriendReferralAnimator.SetTrigger(IdleTrigger);
			}
		}

		IEnumerator CheckVideoAds(float period)
		{
			while (true)
			{
				UpdateVideoAds();
				yield return new WaitForSeconds(period);
			}
		}
		
		public void UpdateVideoAds()
		{
			// Only the Available result for the world map ad context shows the button; every other
			// result hides it.
			if (UnityAdsHelper.CanShowAd(ContextualAds.Worldmap) == AdDisponibility.Available)
			{
				if (!mVideoAdsContainer.activeSelf)
				{
					mVideoAdsContainer.SetActive(true);
				}
			}
			else
			{
				if (mVideoAdsContainer.activeSelf)
				{
					mVideoAdsContainer.SetActive(false);
				}
			}
		}
	}
}
