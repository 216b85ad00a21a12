/*
 * Stands in for the worldmap menu bar model with fixed answers. Most button handlers only write a
 * debug log line or do nothing, friend referral always reports on, and the tournament always
 * reports unavailable with zero time left. Only the message and reward availability checks and the
 * message count read live game state.
 */
using System;
using System.Collections.Generic;
using CoreEngine.TimeTracker;
using Taldavex;
using static Taldavex.Requests.User.Notifications;
using UnityEngine;

namespace BelsaZa
{
	public sealed class MockWorldmapMenuBarModel : IDisposable, IGUIModel, IWorldmapMenuBarModel
	{
		public MockWorldmapMenuBarModel()
		{

		}

		public bool IsFriendReferralOn {
			get { return true; }
		}

		public void Dispose()
		{
			
		}

		public void OnOptionsClicked()
		{
			Debug.Log("Open Options Menu");
		}

		public void OpenDailyGift()
		{
			Debug.Log("Open Daily Bonus");
		}

		public void DailyGiftEnd()
		{
		}

		public void OnFriendGiftClicked()
		{
			Debug.Log("Open Friend Gift");
		}

		public void OnSpecialOfferClicked()
		{
			Debug.Log("Open Special Offer");
		}

		public void OnMarketClicked()
		{
			Debug.Log("Open Market Clicked");
		}

		public void OnDailyQuestClicked()
		{
			Debug.Log("Open DailyQuest Clicked");
		}

		public void ShowFriendReferralPopup(Action onClose)
		{
			Debug.Log("Open FriendReferral view");
		}

		public void OnMailingClicked()
		{
		}

        public void OnVideoAdsClicked()
        {
        }

		public void OnTournamentClicked()
		{
		}

		public bool IsTournamentAvailable()
		{
			return false;
		}

		public int TournamentTimeLeft()
		{
			return 0;
		}

		public void Init()
		{
		}

		public void OnAchievementsClicked()
		{
			Debug.Log("Open Game Center");
		}

		/// <summary>
		/// This check and the reward button check read the same tutorial flag, so the two buttons
		/// appear together once ResourceCashLearned is set.
		/// </summary>
		public bool MessageButtonAvailable()
		{
			return FTUEUtils.FTUEData.ResourceCashLearned.Get();
		}

		public bool RewardButtonAvailable()
		{
			return FTUEUtils.FTUEData.ResourceCashLearned.Get();
		}

		/// <summary>
		/// Adds up the list sizes of every notification group, so groups holding 3 and 2 entries
		/// give 5. A null dictionary gives 0.
		/// </summary>
		public int GetMessagesAmount()
		{
			int messagesAmount = 0;
			Dictionary<KeyValuePair<string, string>, List<NotificationResponse>> notifications = TaldavexSingleton.Context.Notifications;

			if (notifications == null)
			{
				return 0;
			}

			foreach (KeyValuePair<KeyValuePair<string, string>, List<NotificationResponse>> entry in notifications)
			{
				messagesAmount += entry.Value.Count;
			}

			return messagesAmount;
		}

		public void RegisterOnDailyChallengeClose(Action onClose)
		{
		}

		public void UnregisterOnDailyChallengeClose(Action onClose)
		{
		}

		public void RegisterOnAchievementClose(Action onClose)
		{
		}

		public void UnregisterOnAchievementClose(Action onClose)
		{
		}

		public void OnClarificationBrandClicked()
		{

		}
	}
}
