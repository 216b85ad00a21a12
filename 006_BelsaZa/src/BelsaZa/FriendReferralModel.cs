/*
 * Backs the friend-referral screen. It builds one row per referred friend from save entries keyed
 * "rf_" plus a Facebook id, adding a name and picture when social data has that id. It exposes
 * progress values read from the current user's save and remote config, and it runs the actions the
 * screen triggers. A step reward goes through OfferDoubleReward, whose offer view calls Claim to
 * grant cash, advance the saved step and reload mRewardStepData. mHasUnderleveledFriend is shared
 * by the constructor, RefreshLevelingReferredUsers and CanUseWakeupFriends. Level-up rewards are
 * counted in RefreshLevelingReferredUsers and granted by GiveReferralLevelReachedReward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using CoreEngine.Social;

namespace BelsaZa
{
	public sealed class FriendReferralModel : IDisposable, IGUIModel, IFriendReferralModel
	{
		/// <summary>
		/// Holds only the latest callback given to OfferDoubleReward, because the assignment
		/// replaces it; Claim invokes it after the reward is granted.
		/// </summary>
		private event Action mOnClaimed;
		/// <summary>
		/// Backing event for OnPushAvailabilityChanged, raised from WakeupFriends and
		/// RefreshLevelingReferredUsers.
		/// </summary>
		private event Action mOnPushAvailabilityChanged;

		const string CashSpriteName = "Cash";
		const string LowEnergyBoostSpriteName = "Coffee";

		const string SwrvePushURL = "https://service.swrve.com/push";
		const string SwrvePushKey = "YOUR_SWRVE_PUSH_KEY";
		const string WakeUpFriendLocale = "PARRAINAGE_NOTIF_WAKE_UP";

		/// <summary>
		/// Kept per instance, not saved; the per-friend RewardGiven flags are what stop a friend
		/// from being counted twice.
		/// </summary>
		int mLevelUpRewardCount = 0;

		/// <summary>
		/// Values are cast to SaveData.ReferredFriendData. This is null after the parameterless
		/// constructor, which makes CurrentFriendCount fall back to the saved count and makes
		/// WakeupFriends and RefreshLevelingReferredUsers do nothing.
		/// </summary>
		IDictionary<string, object> mReferrees;
		/// <summary>
		/// Set by the constructor when a friend's reward is not yet given, and recomputed from
		/// levels by RefreshLevelingReferredUsers; it gates CanUseWakeupFriends.
		/// </summary>
		bool mHasUnderleveledFriend = false;
		/// <summary>
		/// Required friend count and modified cash amount for the current step; Claim reloads it
		/// after the step advances.
		/// </summary>
		RewardData mRewardStepData;

		#region IFriendReferralModel implementation
		public FriendReferralModel(IDictionary<string, object> referrees, Dictionary<string, UserDetail> referreeSocialData)
		{
			this.mReferrees = referrees;
			mRewardStepData = GetRewardData(CurrentStep);
			this.ReferralsData = new List<FriendReferralPresenter.ReferralData>();

			if (referrees != null)
			{
				// Strips the prefix from each key, so "rf_12345" becomes "12345" for the social
				// data lookup.
				int prefixLength = "rf_".Length;
				foreach (KeyValuePair<string, object> entry in referrees)
				{
					SaveData.ReferredFriendData refereeStatsData = entry.Value as SaveData.ReferredFriendData;
					FriendReferralPresenter.ReferralData refereeData = new FriendReferralPresenter.ReferralData(refereeStatsData.Level.Get());

					string facebookId = entry.Key.Remove(0, prefixLength);

					if (referreeSocialData != null && referreeSocialData.ContainsKey(facebookId))
					{
						UserDetail refereeFBData = referreeSocialData[facebookId];
						refereeData.Name = refereeFBData.FirstName + " " +refereeFBData.LastName;

						// PictureUrl stays unset when the profile is flagged as a silhouette.
						if(!refereeFBData.IsSilhouhette)
						{
							refereeData.PictureUrl = refereeFBData.PictureUrl;
						}
					}

					refereeData.HasGivenCredit = refereeStatsData.RewardGiven.Get();

					// Pending here means the level-up reward has not been given; this is not a
					// check against RequiredLevel.
					if (!refereeStatsData.RewardGiven.Get())
					{
						mHasUnderleveledFriend = true;
					}

					ReferralsData.Add(refereeData);
				}
			}
		}

		/// <summary>
		/// Fills 300 placeholder rows with levels 0 to 299 and leaves mReferrees null.
		/// </summary>
		public FriendReferralModel()
		{
			mRewardStepData = GetRewardData(CurrentStep);
			GeneratePlaceholderData();
		}

		public event Action OnPushAvailabilityChanged
		{
			add { this.mOnPushAvailabilityChanged += value; }
			remove { this.mOnPushAvailabilityChanged -= value; }
		}

		public bool IsFacebook
		{
			get
			{
				return SocialController.IsLoggedIn(SocialNetwork.Facebook);
			}
		}

		public int CurrentFriendCount
		{
			get { return (mReferrees == null) ? OldFriendCount : mReferrees.Count; }
		}

		public int OldFriendCount
		{
			get	
			{
				return TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData().FriendsRecruted.Get();
			}
		}

		public int CurrentStep
		{
			get
			{
				return TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData().CurrentRewardStep.Get();
			}
		}

		public int RequiredLevel
		{
			get
			{
				return SwrveConfig.Get<FriendReferralConfig>().RewardLevel;
			}
		}

		public int PreviousRequiredFriendNumber
		{
			// Threshold of the previous step; at step 3 it is the friend count that step 2
			// required.
			get { return GetRewardData(CurrentStep - 1).RequiredFriends; }
		}

		public bool CanUseWakeupFriends
		{
			get 
			{
				// The cooldown end is stored as DateTime ticks. The feature is available once the
				// current time passes that end and some friend is still pending.
				long cooldown = TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData().WakeupFriendCooldownEnd.Get();
				return mHasUnderleveledFriend && cooldown < TaldavexSingleton.CurrentTime.Ticks;
			}
		}

		public IList<FriendReferralPresenter.ReferralData> ReferralsData
		{
			get;
			private set;
		}

		public RewardData RewardStepData
		{
			get
			{
				return mRewardStepData;
			}
		}
		#endregion

		public void Dispose()
		{
		}

		void GeneratePlaceholderData()
		{
			ReferralsData = new List<FriendReferralPresenter.ReferralData>();
			for (int i = 0; i < 300; i++)
			{
				ReferralsData.Add(new FriendReferralPresenter.ReferralData(i));
			}
		}

		/// <summary>
		/// Shows DoublePrizesView offering to double the current step's cash. The view calls Claim
		/// with the player's choice, and Claim then invokes onSequenceEnd.
		/// </summary>
		public void OfferDoubleReward(Action onSequenceEnd)
		{
			mOnClaimed = onSequenceEnd;

			Sprite reward = SwrveConfig.Get<FortuneWheelImageMapping>().GetImage(CashSpriteName);
			string productId = GetDoubleCoinsProductId();
			DoublePrizesModel doublePrizesModel = new DoublePrizesModel(
				() => { },//description, 
				reward,//sprite, 
				mRewardStepData.RewardAmount, 
				true, //wantPopup, 
				productId,//productId, 
				PriceTableManager.GetProductTier(productId),//priceTier, 
				Claim);//callback);

			GUIManager.ShowUI<DoublePrizesView>(doublePrizesModel, () => { }).Done();
		}

		/// <summary>
		/// Logs the claimed step, advances the step, grants RewardAmount times the multiplier and
		/// shows it. For example, a RewardAmount of 500 that is doubled grants 1000. The reward
		/// data is then reloaded for the new step before the callback runs.
		/// </summary>
		void Claim(bool doubleReward = false)
		{
			int doubleRewardMultiplier = (doubleReward) ? 2 : 1;

			SaveData.FriendReferralData friendReferralData = TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData();

			FenteRaAnalytics.LogEvent("FriendReferral;GiftClaimed", 
				new Dictionary<string, object>() 
				{ 
					{ "StepClaimed", friendReferralData.CurrentRewardStep.Value }
				},
				FenteRa.Analytics.TargetedAnalytics.All);

			if (doubleReward)
			{
				FenteRaAnalytics.LogEvent("FriendReferral;GiftDoubled", 
					new Dictionary<string, object>() 
					{ 
						{ "StepDoubled", friendReferralData.CurrentRewardStep.Value }
					},
					FenteRa.Analytics.TargetedAnalytics.All);
			}

			friendReferralData.CurrentRewardStep.Value++;

			ResourcesHelper.GiveResource(ResourceType.Cash, mRewardStepData.RewardAmount * doubleRewardMultiplier, true, true);
			ShowReward(CashSpriteName, mRewardStepData.RewardAmount * doubleRewardMultiplier);

			mRewardStepData = GetRewardData(friendReferralData.CurrentRewardStep.Get());
			mOnClaimed();
		}

		/// <summary>
		/// Picks a price tier from the current amount. With a low-cost max of 100 and a high-cost
		/// min of 1000, an amount of 100 gets the low tier, 1000 gets the high tier and 500 gets
		/// the medium tier. The low check runs first, so it wins if the two ranges overlap.
		/// </summary>
		string GetDoubleCoinsProductId()
		{
			FriendReferralConfig friendReferralConfig = SwrveConfig.Get<FriendReferralConfig>();

			if (mRewardStepData.RewardAmount <= friendReferralConfig.MaxDoubledValueForLowCost)
			{
				return friendReferralConfig.LowCostDoubleOfferProductId;
			}

			if (mRewardStepData.RewardAmount >= friendReferralConfig.MinDoubledValueForHighCost)
			{
				return friendReferralConfig.HighCostDoubleOfferProductId;
			}

			return friendReferralConfig.MediumCostDoubleOfferProductId;
		}

		RewardData GetRewardData(int step)
		{
			FriendReferralConfig friendReferralConfig = SwrveConfig.Get<FriendReferralConfig>();

			// The RewardData constructor applies the happy-hours cash modifier to the configured
			// reward.
			return new RewardData(friendReferralConfig.GetReferralsNeeded(step), friendReferralConfig.GetReward(step));
		}

		/// <summary>
		/// Needs a full network connection, otherwise it shows the offline view. It returns quietly
		/// if there are no referrees or BranchWrapper.IdMapping is empty. It sends a push to every
		/// referree whatever their level, starts the cooldown and saves. The availability event is
		/// raised only if some referree is below RewardLevel.
		/// </summary>
		public void WakeupFriends()
		{
			if (NetworkStatusWatcher.NetworkStatus == NetworkStatusWatcher.Status.Full)
			{
				if (mReferrees == null || BranchWrapper.IdMapping == null || BranchWrapper.IdMapping.Count == 0)
				{
					return;
				}

				bool hasUnderleveledFriend = false;

				foreach (string key in mReferrees.Keys)
				{
					SaveData.ReferredFriendData refereeStatsData = (mReferrees[key] as SaveData.ReferredFriendData);
	 
					if(refereeStatsData.Level.Get() < SwrveConfig.Get<FriendReferralConfig>().RewardLevel)
					{
						hasUnderleveledFriend = true;
					}

					SendPushToFriend(refereeStatsData.LongSwrveId.Get());
				}

				// WakeupFriendCooldown is in hours; the end time is stored as ticks for
				// CanUseWakeupFriends to compare.
				DateTime cooldownEnd = TaldavexSingleton.CurrentTime.AddHours(SwrveConfig.Get<FriendReferralConfig>().WakeupFriendCooldown); 
				TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData().WakeupFriendCooldownEnd.Set(cooldownEnd.Ticks);

				if(hasUnderleveledFriend)
				{
					mOnPushAvailabilityChanged();
				}

				TaldavexSingleton.Context.Save();
			}
			else
			{
				GUIManager.ShowUI<InternetConnexionFailView>(new InternetConnexionFailModel(), () => { }).Done();
			}
		}

		/// <summary>
		/// Posts the push key, the target user id and the localized message as form fields. The
		/// coroutine only logs the outcome and nothing waits on it.
		/// </summary>
		void SendPushToFriend(string swrveId)
		{
			WWWForm form = new WWWForm();
			form.AddField("push_key", SwrvePushKey);
			form.AddField("user", swrveId);
			form.AddField("message", LocalizationManager.GetLocal(WakeUpFriendLocale));

			WWW request = new WWW(SwrvePushURL, form);
			CoreEngine.CoroutineHelper.StartCoroutine(WaitForRequest(request));
		}
		
		/// <summary>
		/// Yields until the request finishes, then logs the response headers as JSON on success or
		/// a warning with the error text.
		/// </summary>
		IEnumerator WaitForRequest(WWW www)
		{
			yield return www;
			if (www.error == null)
			{
				Debug.Log("WWW Response : " + Json.Serialize(www.responseHeaders));
			}
			else
			{
				Debug.LogWarning("WWW Error: " + www.error);
			}
		}
		/// <summary>
		/// When the network is full and Facebook is logged in, it locks GUI input and requests a
		/// referral link, which arrives in OnLinkReceived. Otherwise it shows the Facebook connect
		/// view or the offline view.
		/// </summary>
		public void FacebookRecruit()
		{
			if (NetworkStatusWatcher.NetworkStatus == NetworkStatusWatcher.Status.Full)
			{
				if (SocialController.IsLoggedIn(SocialNetwork.Facebook))
				{
					LockInputManager.DisableGUIInput();
					BranchWrapper.GetReferralLink(this.OnLinkReceived);
				}
				else
				{
					GUIManager.ShowUI<FacebookConnectView>(new FacebookConnectModel((SocialResult result) => { }, null), () => { }, addToList: false).Done();
				}
			}
			else
			{
				GUIManager.ShowUI<InternetConnexionFailView>(new InternetConnexionFailModel(), () => { }).Done();
			}
		}

		void OnLinkReceived(string url)
		{
			FeedDataConfig feedDataConfig = SwrveConfig.Get<FeedDataConfig>();
			FeedDataConfig.FeedData feedDataInstance = (feedDataConfig.GetInstance("FeedData_Referral") as FeedDataConfig.FeedData).Clone();

			// Input is re-enabled before the empty-url check, so the early return does not leave
			// the GUI locked.
			LockInputManager.EnableGUIInput();

			if (string.IsNullOrEmpty(url))
			{
				return;
			}

			FeedData data = new FeedData(string.Empty, url, feedDataInstance.LinkName, feedDataInstance.LinkDescription, feedDataInstance.Picture, null);

			SocialController.Feed(SocialNetwork.Facebook, data, (SocialResult result) =>
			{
				if (string.IsNullOrEmpty(result.Error))
				{
					SaveData.FriendReferralData friendReferralData = TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData();

					// Marks the user as a referrer after the first successful post, and saves only
					// when the flag changes.
					if(!friendReferralData.IsReferrer.Get())
					{
						friendReferralData.IsReferrer.Set(true);
						TaldavexSingleton.Context.Save();
					}
				}
			});
		}

		/// <summary>
		/// Runs the refresh first, so friends who have just reached the level are counted. For
		/// example, two newly levelled friends grant two small energy packs, and the firework shows
		/// 2.
		/// </summary>
		public void GiveReferralLevelReachedReward()
		{
			RefreshLevelingReferredUsers();

			Sprite sprite = SwrveConfig.Get<FortuneWheelImageMapping>().GetImage(LowEnergyBoostSpriteName);

			// The count is accumulated by RefreshLevelingReferredUsers and is reset once granted.
			SaveData.InventoryData.AddInventoryItem(EconomyConfig.EnergyPackType.Small, mLevelUpRewardCount);

			ShowReward(LowEnergyBoostSpriteName, mLevelUpRewardCount);
			mLevelUpRewardCount = 0;
		}

		/// <summary>
		/// Shows an activity indicator while the referral link is fetched. If the link comes back
		/// empty, the shared text is OSSHARE_TEXT formatted with the configured OSShareURL.
		/// Underscores are removed from all three localized strings, and the indicator is hidden
		/// after sharing.
		/// </summary>
		public void TriggerOSShare(Texture2D picture)
		{
			if (NetworkStatusWatcher.NetworkStatus == NetworkStatusWatcher.Status.Full)
			{
				EtceteraWrapper.showActivityView("", true);
				BranchWrapper.GetReferralLink((string content) => 
				{
					string title = LocalizationManager.GetLocal("OSSHARE_TITLE").Replace("_", string.Empty);
					string subject = LocalizationManager.GetLocal("OSSHARE_SUBJECT").Replace("_", string.Empty);
					string text = LocalizationManager.GetLocal("OSSHARE_TEXT").Replace("_", string.Empty);

					if (string.IsNullOrEmpty(content))
					{
						content = string.Format(text, SwrveConfig.Get<FriendInviteConfig>().OSShareURL);
					}

					Sharing.Share(title, subject, content, picture, "image");
					EtceteraWrapper.hideActivityView();
				});
			}
			else
			{
				GUIManager.ShowUI<InternetConnexionFailView>(new InternetConnexionFailModel(), () => { }).Done();
			}
		}

		void ShowReward(string spriteName, int count)
		{
			FortuneWheelImageMapping imageMapping = SwrveConfig.Get<FortuneWheelImageMapping>();
			Sprite icon = imageMapping.GetImage(spriteName);

			GUIManager.ShowUI<PrizeFireworkView>(new PrizeFireworkModel(false, icon, count), () => { }).Done();
		}

		/// <summary>
		/// Each referree at or above RequiredLevel whose reward is not given adds one to
		/// mLevelUpRewardCount and gets its saved RewardGiven flag set, so it is counted once
		/// across calls. The flag for underlevelled friends is rebuilt from levels; when none are
		/// left, the push availability event is raised and the save is written. With no referrees
		/// the method does nothing.
		/// </summary>
		void RefreshLevelingReferredUsers()
		{
			//Update references levels to give single upgrade rewards
			if (mReferrees != null && mReferrees.Count > 0)
			{
				mHasUnderleveledFriend = false;

				foreach (KeyValuePair<string, object> entry in mReferrees)
				{
					SaveData.ReferredFriendData refereeStatsData = entry.Value as SaveData.ReferredFriendData;

					if (refereeStatsData.Level.Get() >= RequiredLevel)
					{
						if (!refereeStatsData.RewardGiven.Get())
						{
							mLevelUpRewardCount++;
							refereeStatsData.RewardGiven.Set(true);
						}
					}
					else
					{
						mHasUnderleveledFriend = true;
					}
				}

				if(!mHasUnderleveledFriend)
				{
					mOnPushAvailabilityChanged();
				}

				TaldavexSingleton.Context.Save();
			}
		}

		/// <summary>
		/// Stores the current count so OldFriendCount returns it afterwards. With null referrees it
		/// writes back the saved value unchanged.
		/// </summary>
		public void UpdateFriendCount()
		{
			TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData().FriendsRecruted.Set(CurrentFriendCount);
		}

		/// <summary>
		/// Adds a save entry under "rf_" plus a random number, with the given level and a random
		/// id, and increments the saved recruited count.
		/// </summary>
		public void CheatAddFakeFriend(int level)
		{
			SaveData.UserData userData = TaldavexSingleton.Context.CurrentUser.Get();

			string key = "rf_" + UnityEngine.Random.Range(0, int.MaxValue).ToString();
			SaveData.ReferredFriendData refereeStatsData = userData.GetReferredFriendData(key);

			refereeStatsData.Level.Set(level);
			refereeStatsData.LongSwrveId.Set(UnityEngine.Random.Range(0, int.MaxValue).ToString());
			userData.ReferredFriends[key] = refereeStatsData;
			TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData().FriendsRecruted.Value++;
		}

		/// <summary>
		/// RewardAmount is stored after the HappyHoursConfig cash modifier, so the offer tier, the
		/// claim and the display all use the modified amount.
		/// </summary>
		public class RewardData
		{
			public int RequiredFriends;
			public int RewardAmount;

			public RewardData(int requiredFriends, int rewardAmount)
			{
				RequiredFriends = requiredFriends;
				RewardAmount = SwrveConfig.Get<HappyHoursConfig>().ApplyResourceModifier(rewardAmount, ResourceType.Cash);
			}
		}
	}
}
