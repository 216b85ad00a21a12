/*
 * Tracks how long a player stays away, schedules local comeback notifications for each configured
 * retention step, and grants a gift when the player returns. OnApplicationFocus drives the flow on
 * regaining focus: it updates the inactive-day count, reschedules the remaining notifications
 * while the received count is below the number of RetentionDays entries, and then checks for a
 * reward on the world map or before the FTUE is completed. Shared state lives in PlayerPrefs: the
 * last-launch time in ticks, the accumulated inactive days, and the next step index, stored as the
 * received count. Each static method forwards to the singleton Instance's Impl method.
 */
using System;
using System.Collections.Generic;
using CoreEngine;
using UnityEngine;

public class DynamicRetentionSystem : PersistentRAIISingleton<DynamicRetentionSystem>
{
	/// <summary>
	/// The placeholder takes the 1-based step number, which is the step index plus 1.
	/// </summary>
	const string DynamicRetentionLocale = "DYNAMIC_RETENTION_NOTIFICATION_{0}";
	/// <summary>
	/// The placeholder takes the 0-based step index, so each step has one notification id that can
	/// be cancelled or replaced.
	/// </summary>
	const string DynamicRetentionId = "DYNAMIC_RETENTION_{0}";
	public const string SteakId = "Steak";
	public const string VipId = "VIPCoins";
	public const string CashId = "Cash";
	/// <summary>
	/// A reward marker for a claim window that has passed; GiveRewardImpl skips the grant and the
	/// analytics for it but still advances the step.
	/// </summary>
	public const string TooLateId = "None";
	public const int TooLateAmount = 0;

	public struct Reward
	{
		public int resourceAmount;
		public string resourceName;

		public override string ToString()
		{
			// For example, a steak reward of 5 prints as "Steak:5".
			return resourceName + ":" + resourceAmount;
		}
	}

	/// <summary>
	/// Set once a step is picked in CheckForDynamicRetentionRewardsImpl and cleared only in
	/// GiveRewardImpl; while it is set, no other step can be picked.
	/// </summary>
	bool popupShown = false;

	public static Reward GetRewardInfo(int notifNumber)
	{
		return Instance.GetRewardInfoImpl(notifNumber);
	}

	/// <summary>
	/// Each call rolls again, so the reward shown in a scheduled notification and the reward
	/// granted later for the same step can differ.
	/// </summary>
	public Reward GetRewardInfoImpl(int notifNumber)
	{
		return GetRandomResource(notifNumber);
	}

	void OnApplicationFocus(bool hasFocus)
	{
		if (hasFocus)
		{
            if (CheatMenu.ToggleVal("ReduceNotificationTimer"))
            {
                TaldavexSaveExtensions.Save(TaldavexSingleton.Context);
            }

            SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();
            DynamicRetentionConfig config = SwrveConfig.Get<DynamicRetentionConfig>();
			// Runs before the scheduling and reward checks so that both read the updated
			// inactive-day count.
			SetInactiveDays();

			// If the player has already received all the notifications, we shouldn't schedule more
			if (PlayerPrefs.GetInt("DynamicRetentionNotificationsReceived") < config.RetentionDays.Length)
			{
				ScheduleDynamicRetentionNotifs(user);
			}

			// If the player is in navigation, check for rewards and let him know.
			if (NavigationController.CurrentLocation == "WorldMap" || !FTUEUtils.FTUEData.FTUECompleted.Get())
			{
				CheckForDynamicRetentionRewards();
			}
		}
	}

	public static void SetInactiveDays()
	{
		Instance.SetInactiveDaysImpl();
	}

	public void SetInactiveDaysImpl()
	{
		DynamicRetentionConfig config = SwrveConfig.Get<DynamicRetentionConfig>();
		SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();
		int daysToBecomeActive = config.DaysToBecomeActive;
		int daysToBecomeInactive = config.DaysToBecomeInactive;
		int daysToAdd = 0;
		bool isActivePlayer = user.IsActivePlayer.Get();

		// Must be read before the next line overwrites the launch timestamp, or the elapsed time
		// would always be zero.
		int numOfDaysToAdd = GetInactiveDays();

		PlayerPrefs.SetString("LastDateGameLaunched", TaldavexSingleton.CurrentTime.Ticks.ToString());

		// Example with DaysToBecomeInactive 3: an active player away 5 days adds 2, and one away 3
		// days adds 0 but is still demoted below; an inactive player away 2 days adds 2.
		if (numOfDaysToAdd >= 1)
		{
			
			if (isActivePlayer && numOfDaysToAdd > daysToBecomeInactive)
			{
				daysToAdd = numOfDaysToAdd - daysToBecomeInactive;
			}
			else if (!isActivePlayer)
			{
				daysToAdd = numOfDaysToAdd;
			}
			
			PlayerPrefs.SetInt("DynamicRetentionInactiveDays", (PlayerPrefs.GetInt("DynamicRetentionInactiveDays", 0) + daysToAdd));
		}

		// Promotion depends on the consecutive play streak; demotion depends on being away at
		// least DaysToBecomeInactive days.
		if (user.ConsecutivePlayedDays.Get() >= daysToBecomeActive && !isActivePlayer)
		{
			user.IsActivePlayer.Set(true);
		}
		else if (isActivePlayer && numOfDaysToAdd >= config.DaysToBecomeInactive)
		{
			user.IsActivePlayer.Set(false);
		}
	}

	public static void ScheduleDynamicRetentionNotifs(SaveData.UserData user)
	{
		Instance.ScheduleDynamicRetentionNotifsImpl(user);
	}

	public void ScheduleDynamicRetentionNotifsImpl(SaveData.UserData user)
	{
		DynamicRetentionConfig config = SwrveConfig.Get<DynamicRetentionConfig>();
		int numberOfSentNotifications = PlayerPrefs.GetInt("DynamicRetentionNotificationsReceived", 0);
		int daysToReceive = 0;

		if(numberOfSentNotifications == 0)
		{
			daysToReceive += config.RetentionDays[numberOfSentNotifications];
		}

		int startAtNotification = numberOfSentNotifications;

		if (user.IsActivePlayer.Get())
		{
			daysToReceive += config.DaysToBecomeInactive;
		}

		int[] retentionDays = config.RetentionDays;
		int lastRetentionPeriodInDays = retentionDays.Length - 1;
		int coffeeCupExpirationPeriod = config.DaysToClaimReward;
		string localizedResource = string.Empty;
		int resourceAmount = 0;
		int numOfInactiveDays = PlayerPrefs.GetInt("DynamicRetentionInactiveDays", 0);
		int inactiveDaysAsActive = user.IsActivePlayer.Get() ? config.DaysToBecomeInactive : 0;
		string id;

		// All step notifications are cancelled first, so rescheduling never leaves duplicates
		// pending.
		for (int i = 0; i <= lastRetentionPeriodInDays; i++)
		{
			id = string.Format(DynamicRetentionId, i);
			SystemNotification.StopNotificationById(id);
		}

		// Starts at the first step that has not been received yet.
		for (; startAtNotification <= lastRetentionPeriodInDays; startAtNotification++)
		{
			string local = LocalizationManager.GetLocal(string.Format(DynamicRetentionLocale, (startAtNotification + 1).ToString()));

			Reward reward = GetRewardInfo(startAtNotification);

			localizedResource = GetLocalizedResourceName(reward.resourceName);
			resourceAmount = reward.resourceAmount;
			local = string.Format(local, resourceAmount);
			// Example: RetentionDays {3,7,14}, 2 inactive days, active player with
			// DaysToBecomeInactive 3 gives step 0 a delay of 3-2+3 = 4 days. A step whose day has
			// already passed (result 0 or less) is not scheduled.
			daysToReceive = config.RetentionDays[startAtNotification] - numOfInactiveDays;

			if (daysToReceive > 0)
			{
				daysToReceive += inactiveDaysAsActive;
				id = string.Format(DynamicRetentionId, startAtNotification);
				// The delay is in seconds, at 86400 seconds per day.
				var notification = new SystemNotification.Notification(daysToReceive * 86400, local, false, id, false, NotificationType.DynamicRetention);
				SystemNotification.ScheduleSingleNotification(notification);
			}
		}
	}

	public static Reward GetRandomResource(int notifNumber)
	{
		return Instance.GetRandomResourceImpl(notifNumber);
	}

	public Reward GetRandomResourceImpl(int notifNumber)
	{
		int resourceAmount;
		DynamicRetentionConfig config = SwrveConfig.Get<DynamicRetentionConfig>();
		// Returns an int from 0 to 99, so a SteakGiftPercentage of 30 matches values 0–29, which
		// is a 30% chance.
		int percentage = UnityEngine.Random.Range(0, 100);
		int chanceToGetSteak = config.SteakGiftPercentage;
		Reward resource = new Reward();

		if (percentage < chanceToGetSteak)
		{
			resource.resourceName = SteakId;
		}
		else
		{
			// The other current choice is Cash.
			resource.resourceName = CashId;
		}

		// The amount array for each resource is indexed by step, so it needs an entry for every
		// retention step.
		resourceAmount = config.GetResourceAmounts(resource.resourceName)[notifNumber];
		resource.resourceAmount = resourceAmount;

		return resource;
	}

	public static string GetLocalizedResourceName(string resourceName)
	{
		return Instance.GetLocalizedResourceNameImpl(resourceName);
	}

	public string GetLocalizedResourceNameImpl(string resourceName)
	{
		string localizedResourceName;

		if (resourceName == SteakId)
		{
			localizedResourceName = LocalizationManager.GetLocal("he_steak_001");
		}
		else if (resourceName == VipId)
		{
			localizedResourceName = LocalizationManager.GetLocal("RESOURCE_VIP_COINS");
		}
		else
		{
			localizedResourceName = LocalizationManager.GetLocal("RESOURCE_CASH");
		}

		return localizedResourceName;
	}

	public static void CheckForDynamicRetentionRewards(Action onClose = null)
	{
		Instance.CheckForDynamicRetentionRewardsImpl(onClose);
	}

	public void CheckForDynamicRetentionRewardsImpl(Action onClose = null)
	{
		DynamicRetentionConfig config = SwrveConfig.Get<DynamicRetentionConfig>();
		int numberOfReceivedNotifications = PlayerPrefs.GetInt("DynamicRetentionNotificationsReceived");
		int lastRetentionPeriodInDays = config.RetentionDays.Length - 1;

		if (numberOfReceivedNotifications <= lastRetentionPeriodInDays)
		{
			// Walks from the last step down, so the highest step already reached wins. Example:
			// RetentionDays {3,7,14}, 9 inactive days and 0 received picks step 1.
			for (int i = lastRetentionPeriodInDays; i >= numberOfReceivedNotifications; i--)
			{
				if (PlayerPrefs.GetInt("DynamicRetentionInactiveDays", 0) >= config.RetentionDays[i] && PlayerPrefs.GetInt("DynamicRetentionNotificationsReceived") <= i && !popupShown)
				{
					popupShown = true;

					SystemNotification.StopNotificationById(string.Format(DynamicRetentionId, i));

					Reward reward;

					// The claim window is RetentionDays[i] + DaysToClaimReward. With
					// DaysToClaimReward 2, 9 inactive days still claims step 1, and 10 inactive
					// days gets the too-late marker.
					if (PlayerPrefs.GetInt("DynamicRetentionInactiveDays", 0) <= config.RetentionDays[i] + config.DaysToClaimReward)
					{
						reward = GetRewardInfo(i);
					}
					else
					{
						reward.resourceName = TooLateId;
						reward.resourceAmount = TooLateAmount;
					}

					var model = new BelsaZa.ComeBackGiftModel(reward, i);

					// The popup is shown only after the FTUE and outside a tutorial; onClose then
					// runs when the popup closes, and the return skips the call at the end.
					if (FTUEUtils.IsFtueCompleted && !TutorialPlayer.HasInstance)
					{
						WorldMapController.ShownPopups++;

						BelsaZa.GUIManager.ShowUI<BelsaZa.ComeBackGiftView>(model, () => {if(onClose != null) onClose();}, true).Done();
						return;
					}
					else
					{
						// Without a popup, the reward is granted immediately.
						GiveReward(reward, i);
					}

					break;
				}
			}
		}

		// Reached whenever no popup was opened, including when no step qualified.
		if (onClose != null)
			onClose();
	}

	public static void GiveReward(Reward reward, int notifNumber)
	{
		Instance.GiveRewardImpl(reward, notifNumber);
	}

	public void GiveRewardImpl(Reward reward, int notifNumber)
	{
		if (reward.resourceName != TooLateId)
		{
			if (reward.resourceName == SteakId)
			{
				// A steak reward is granted as Large energy pack items; every other name is
				// granted as cash.
				SaveData.InventoryData.AddInventoryItem(EconomyConfig.EnergyPackType.Large, reward.resourceAmount);
			}
			else
			{
				ResourcesHelper.GiveResource(ResourceType.Cash, reward.resourceAmount);
			}

			FenteRaAnalytics.LogEvent("DynamicRetention;Claimed", new Dictionary<string, object>()
			{
				{"step", notifNumber + 1}
			});
		}

		// The step counter jumps to the step after the one claimed, so any lower steps that were
		// not claimed are skipped.
		PlayerPrefs.SetInt("DynamicRetentionNotificationsReceived", notifNumber + 1);
		popupShown = false;
		TaldavexSingleton.Context.Save();
	}

	/// <summary>
	/// Calculates the amount of days the user has been inactive, based on the last time he entered the game.
	/// </summary>
	public static int GetInactiveDays()
	{
		return Instance.GetInactiveDaysImpl();
	}

	public int GetInactiveDaysImpl()
	{
		// The stored value is in ticks. If the key is missing, it defaults to now, so the first
		// launch counts as 0 days.
		long milisecondsBeforeOpeningTheGame = System.Convert.ToInt64(PlayerPrefs.GetString("LastDateGameLaunched", TaldavexSingleton.CurrentTime.Ticks.ToString()));
		var timeSinceGameLastLaunched = new TimeSpan(milisecondsBeforeOpeningTheGame);
		var timeNow = new TimeSpan(TaldavexSingleton.CurrentTime.Ticks);
		TimeSpan elapsedTime = timeNow - timeSinceGameLastLaunched;
		float elapsedPeriodInDays; 

		if (CheatMenu.ToggleVal("ReduceNotificationTimer"))
		{
			// With the cheat on, each elapsed minute counts as one day.
			elapsedPeriodInDays = (float)elapsedTime.TotalMinutes;
		}
		else
		{
			elapsedPeriodInDays = (float)elapsedTime.TotalDays;
		}

		PlayerPrefs.SetFloat("CheatQA", elapsedPeriodInDays);

		// Partial days are floored: 1.9 elapsed days counts as 1.
		return Mathf.FloorToInt(elapsedPeriodInDays);
	}
}
