/*
 * Remotely configured starter-pack offer with per-language title and description. The offer is a
 * window of Time hours that begins when LaunchStarterPackTimer stamps the user's
 * StarterPackInitTime. TimeLeft and IsActive read that stamp and the user's bought flag.
 * DisableStarterPack sets the bought flag and cancels the two reminders the timer scheduled under
 * fixed ids. The static in-app helpers gate and show the offer popup, then record each one as seen
 * and save; only the first starts the timer, and the second needs IsActive, which depends on that
 * stamp.
 */
using System;
using System.Collections.Generic;
using SaveData;
using Swrve;
using Taldavex;
using UnityEngine;
using CoreEngine;

public sealed class StarterPackBundlePackConfig : SwrveConfig {

	/// <summary>
	/// Prefix for analytics events; ".Activated" and ".Bought" are appended to it.
	/// </summary>
	public const string StarterPackEventTag = "Markets.StarterPack";

	/// <summary>
	/// Each field is filled from the resource key named in its attribute.
	/// </summary>
	[SwrveResourceAttribute("TargetRubyBundle")]
	[SerializeField]
	string mTargetRubyBundle = "";
	[SwrveResourceAttribute("ImageName")]
	[SerializeField]
	string mImageName = "";
	/// <summary>
	/// Length of the offer window in hours, since TimeLeft compares it with elapsed TotalHours.
	/// </summary>
	[SwrveResourceAttribute("Time")]
	[SerializeField]
	int mTime;

	/// <summary>
	/// Hours before the window ends at which each reminder fires; zero or below, or a value not
	/// below mTime, schedules no reminder.
	/// </summary>
	[SerializeField]
	[SwrveResourceAttribute("FirstNotifTimeLeft")]
	int mFirstNotifTimeLeft;
	[SwrveResourceAttribute("SecondNotifTimeLeft")]
	[SerializeField]
	int mSecondNotifTimeLeft;

	[SwrveResourceAttribute("Title_FR")]
	[SerializeField]
	string mTitle_FR = "";
	[SerializeField]
	[SwrveResourceAttribute("Description_FR")]
	string mDescription_FR = "";
	[SwrveResourceAttribute("Title_EN")]
	[SerializeField]
	string mTitle_EN = "";
	[SwrveResourceAttribute("Description_EN")]
	[SerializeField]
	string mDescription_EN = "";
	[SwrveResourceAttribute("Title_IT")]
	[SerializeField]
	string mTitle_IT = "";
	[SwrveResourceAttribute("Description_IT")]
	[SerializeField]
	string mDescription_IT = "";
	[SwrveResourceAttribute("Title_ES")]
	[SerializeField]
	string mTitle_ES = "";
	[SwrveResourceAttribute("Description_ES")]
	[SerializeField]
	string mDescription_ES = "";
	[SerializeField]
	[SwrveResourceAttribute("Title_DE")]
	string mTitle_DE = "";
	[SwrveResourceAttribute("Description_DE")]
	[SerializeField]
	string mDescription_DE = "";
	[SwrveResourceAttribute("Title_PT")]
	[SerializeField]
	string mTitle_PT = "";
	[SerializeField]
	[SwrveResourceAttribute("Description_PT")]
	string mDescription_PT = "";

	const double FacebookNotifTimer = 12.0;

	public string TargetBundle { get { return mTargetRubyBundle; } }
	public string ImageName { get { return mImageName; } }
	public int Time { get { return mTime; } }

	/// <summary>
	/// Picks the title for the current UI language; any language outside the six cases falls back
	/// to the English text.
	/// </summary>
	public string GetTitle() {
		switch (LocalizationManager.CurrentUILanguage) {
			case (LanguageManager.LanguageList.fr):
			return mTitle_FR;
			case (LanguageManager.LanguageList.en):
			return mTitle_EN;
			case (LanguageManager.LanguageList.it):
			return mTitle_IT;
			case (LanguageManager.LanguageList.es):
			return mTitle_ES;
			case (LanguageManager.LanguageList.de):
			return mTitle_DE;
			case (LanguageManager.LanguageList.pt):
			return mTitle_PT;
		}

		return mTitle_EN;
	}

	/// <summary>
	/// Same language lookup as GetTitle, with the same English fallback.
	/// </summary>
	public string GetDescription() {
		switch (LocalizationManager.CurrentUILanguage) {
			case (LanguageManager.LanguageList.fr):
			return mDescription_FR;
			case (LanguageManager.LanguageList.en):
			return mDescription_EN;
			case (LanguageManager.LanguageList.it):
			return mDescription_IT;
			case (LanguageManager.LanguageList.es):
			return mDescription_ES;
			case (LanguageManager.LanguageList.de):
			return mDescription_DE;
			case (LanguageManager.LanguageList.pt):
			return mDescription_PT;
		}

		return mDescription_EN;
	}

	/// <summary>
	/// Fractional hours remaining: Time 48 with a stamp 50 hours old gives 48 - 50 = -2, so the
	/// offer has expired; a DateTime.MinValue stamp, as the reset cheat writes, gives a hugely
	/// negative value.
	/// </summary>
	public double TimeLeft() {
		DateTime lInit = TaldavexSingleton.Context.CurrentUser.Get ().StarterPackInitTime.Get ();

		return (Time - TaldavexSingleton.CurrentTime.Subtract (lInit).TotalHours);
	}

	/// <summary>
	/// Active while the remaining time is zero or more, so the exact end instant still counts, and
	/// only until the pack is bought.
	/// </summary>
	public bool IsActive() {
		return TimeLeft() >= 0 && !TaldavexSingleton.Context.CurrentUser.Get ().GetMetricsData ().StarterPackBought.Get ();
	}

	public void LaunchStarterPackTimer() {
		// Overwrites any earlier stamp, so later TimeLeft values are measured from this call.
		TaldavexSingleton.Context.CurrentUser.Get ().StarterPackInitTime.Set (TaldavexSingleton.CurrentTime);

		FenteRaAnalytics.LogEvent (StarterPackBundlePackConfig.StarterPackEventTag + ".Activated");

		// Delay is the hours from start to the reminder point times 3600: Time 48 and
		// FirstNotifTimeLeft 12 give 36 * 3600 = 129600, when 12 hours remain; that hour count is
		// also formatted into the localized text.
		if(mFirstNotifTimeLeft > 0 && mFirstNotifTimeLeft < mTime)
			SystemNotification.ScheduleSingleNotification (new SystemNotification.Notification ((((mTime - mFirstNotifTimeLeft) * 3600)), string.Format (LocalizationManager.GetLocal ("STARTER_PACK_NOTIFICATION_FIRST"), mFirstNotifTimeLeft), false, "STARTER_PACK_NOTIFICATION_FIRST", false, NotificationType.starterPackNotification));

		if(mSecondNotifTimeLeft > 0 && mSecondNotifTimeLeft < mTime)
			SystemNotification.ScheduleSingleNotification (new SystemNotification.Notification ((((mTime - mSecondNotifTimeLeft) * 3600)), string.Format (LocalizationManager.GetLocal ("STARTER_PACK_NOTIFICATION_SECOND"), mSecondNotifTimeLeft), false, "STARTER_PACK_NOTIFICATION_SECOND", false, NotificationType.starterPackNotification));
	}

	/// <summary>
	/// Marking the pack bought makes IsActive false; the reminders are cancelled by the same ids
	/// LaunchStarterPackTimer used.
	/// </summary>
	public void DisableStarterPack() {
		// Truncated toward zero for the analytics payload, e.g. 5.9 hours logs as 5 and -0.5 as 0.
		int lTimeLeft = (int)TimeLeft ();

		TaldavexSingleton.Context.CurrentUser.Get ().GetMetricsData ().StarterPackBought.Set (true);

		FenteRaAnalytics.LogEvent (StarterPackBundlePackConfig.StarterPackEventTag + ".Bought", new Dictionary<string, object> { { "TimeLeft", lTimeLeft } });

		SystemNotification.StopNotificationById ("STARTER_PACK_NOTIFICATION_FIRST");
		SystemNotification.StopNotificationById ("STARTER_PACK_NOTIFICATION_SECOND");
	}

	/// <summary>
	/// The first popup is allowed once, and only after the tactical booster tutorial step is
	/// recorded as learned.
	/// </summary>
	public static bool CanSendStarterPackFirstInapp() {
		var CurrentUser = TaldavexSingleton.Context.CurrentUser.Get ();
		var MetricsData = CurrentUser.GetMetricsData ();
		var FTUEData = CurrentUser.GetFTUEData ();

		return !MetricsData.StarterPackFirstInAppSeen.Get () && FTUEData.TacticalBoosterLearned.Get ();
	}

	/// <summary>
	/// The second popup is allowed once, and only while the offer is active, before expiry or
	/// purchase.
	/// </summary>
	public static bool CanSendStarterPackSecondInapp() {
		var CurrentUser = TaldavexSingleton.Context.CurrentUser.Get ();
		
		return !CurrentUser.GetMetricsData ().StarterPackSecondInAppSeen.Get () && SwrveConfig.Get<StarterPackBundlePackConfig>().IsActive();
	}

	public static void LaunchStarterPackFirstInapp() {
		var Config = SwrveConfig.Get<StarterPackBundlePackConfig>();
		var CurrentUser = TaldavexSingleton.Context.CurrentUser.Get ();
		var MetricsData = CurrentUser.GetMetricsData ();
    
		// The timer starts before the popup, so the offer is live and its reminders scheduled when
		// it appears.
		Config.LaunchStarterPackTimer ();
		StateMachine.DynamicConversionSystem.ShowLimitedTimeOfferPopup (() => { }, () => { });

		// Saved at once so CanSendStarterPackFirstInapp stays false on later checks.
		MetricsData.StarterPackFirstInAppSeen.Set (true);
		TaldavexSingleton.Context.Save ();
	}

	public static void LaunchStarterPackSecondInapp() {
		var CurrentUser = TaldavexSingleton.Context.CurrentUser.Get ();
		var MetricsData = CurrentUser.GetMetricsData ();
		
		// Does not restart the timer; the popup shows the window already running.
		StateMachine.DynamicConversionSystem.ShowLimitedTimeOfferPopup (() => { }, () => { });

		MetricsData.StarterPackSecondInAppSeen.Set (true);
		TaldavexSingleton.Context.Save ();
	}
	
	//CHEAT
	public static void CheatSetStarterPackToTimeLimit(int seconds)
	{
		// Backdates the stamp by Time hours, then moves it forward by seconds, leaving
		// seconds/3600 hours: Time 48 and 60 seconds give a TimeLeft of 1/60 hour.
		DateTime mEndDate = TaldavexSingleton.CurrentTime.AddHours (-(SwrveConfig.Get<StarterPackBundlePackConfig> ().Time));
		mEndDate = mEndDate.AddSeconds (seconds);
		var lUser = TaldavexSingleton.Context.CurrentUser.Get ();
		lUser.StarterPackInitTime.Set (mEndDate);
		TaldavexSingleton.Context.Save ();
	}

	public static void CheatResetStarterPack()
	{
		// Restores the never-started state: reminders cancelled, the stamp at DateTime.MinValue so
		// TimeLeft is negative, and all three flags cleared, then saved.
		SystemNotification.StopNotificationById ("STARTER_PACK_NOTIFICATION_FIRST");
		SystemNotification.StopNotificationById ("STARTER_PACK_NOTIFICATION_SECOND");
		var lUser = TaldavexSingleton.Context.CurrentUser.Get ();
		lUser.StarterPackInitTime.Set (DateTime.MinValue);
		lUser.GetMetricsData ().StarterPackBought.Set (false);
		lUser.GetMetricsData ().StarterPackFirstInAppSeen.Set (false);
		lUser.GetMetricsData ().StarterPackSecondInAppSeen.Set (false);
		TaldavexSingleton.Context.Save ();
	}
}
