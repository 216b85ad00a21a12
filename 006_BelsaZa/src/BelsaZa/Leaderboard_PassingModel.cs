/*
 * Backs the popup shown when the player passes another leaderboard entry. It holds the player's
 * entry and the passed entry, and Init grants the configured cash reward. It also reacts to share
 * results by reporting share achievements and counting successful shares.
 */
using System;
using System.Collections.Generic;

namespace BelsaZa
{
	using MiniJSON;

	public sealed class Leaderboard_PassingModel : IDisposable, IGUIModel, ILeaderboard_PassingModel
	{
		/// <summary>
		/// Compared as a string with the result's error_code value. A match is treated the same as
		/// a cancellation.
		/// </summary>
		private const string CancelledErrorCode = "4201";
		private LeaderboardEntry mUserEntry = null;
		private LeaderboardEntry mOtherEntry = null;

		public Leaderboard_PassingModel() { }
		public Leaderboard_PassingModel(LeaderboardEntry UserEntry, LeaderboardEntry OtherEntry)
		{
			mUserEntry = UserEntry;
			mOtherEntry = OtherEntry;
		}
		public LeaderboardEntry UserEntry { get { return mUserEntry; } set { mUserEntry = value; } }
		public LeaderboardEntry OtherEntry { get { return mOtherEntry; } set { mOtherEntry = value; } }
		/// <summary>
		/// The presenter calls this once per view connection, so each time the popup is shown the
		/// reward is granted again.
		/// </summary>
		public void Init()
		{
			GiveTargetToBeatCash();
		}

		public void Dispose()
		{

		}

		private void GiveTargetToBeatCash()
		{
			var cash = SwrveConfig.Get<SocialConfig>().CashGain_TargetBeaten;
			// A zero or negative configured amount grants nothing.
			if (cash > 0)
				ResourcesHelper.GiveResource(ResourceType.Cash, cash, false, true);
		}

		private void OnShareResult(CoreEngine.Social.SocialResult result)
		{
			Dictionary<string, object> dict = Json.Deserialize(result.Text) as Dictionary<string, object>;

			// A cancelled flag or the cancel error code returns early, so neither achievements nor
			// metrics change.
			if ((dict.ContainsKey("cancelled") && (bool)dict["cancelled"]) || (dict.ContainsKey("error_code") && (string)dict["error_code"] == CancelledErrorCode))
			{
				return;
			}

			// Achievements are updated even when Error is set. Only the share counter depends on
			// an empty error.
			UpdateShareAchievement();

			if (result != null && string.IsNullOrEmpty(result.Error))
				TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().NumberOfFacebookShare.Value += 1;
		}

		/// <summary>
		/// The callback runs exactly once, whether or not a SocialController instance exists.
		/// </summary>
		public void Share(Action callback)
		{
			if (!CoreEngine.Social.SocialController.HasInstance())
			{
				callback();
				return;
			}
			callback();
		}

		private void UpdateShareAchievement()
		{
			SingleTrigger mt = AchievementManager.Instance.Get<SingleTrigger>("sharebeatfriend");
			// The single trigger fires only once, while the two count achievements each gain 1 on
			// every call.
			if (mt != null && !mt.trigerred)
			{
				mt.Trigger();
				mt.ReportProgress();
			}
			AchievementManager.ReportCountAchievementById("sharebeatfriend_step2", 1);
			AchievementManager.ReportCountAchievementById("sharebeatfriendhard", 1);
		}
	}
}
