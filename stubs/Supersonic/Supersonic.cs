// Stand-in for the Supersonic ads SDK (Supersonic.Agent, SupersonicEvents, SupersonicError): no ad is ever available.
using System;
using System.Collections.Generic;

/// <summary>
/// Entry point of the ads SDK. Every init answers with the init-failed event, availability stays
/// false, and a show answers as closed with no reward.
/// </summary>
public class Supersonic
{
	public const int NoAdServiceCode = 508;
	public const string NoAdServiceDescription = "no ad service";

	static readonly Supersonic sAgent = new Supersonic();

	public static Supersonic Agent { get { return sAgent; } }

	static SupersonicError NoAdService() { return new SupersonicError(NoAdServiceCode, NoAdServiceDescription); }

	public void start() { }
	public void onPause() { }
	public void onResume() { }

	public void initInterstitial(string appKey, string userId)
	{
		SupersonicEvents.InterstitialInitFailed(NoAdService());
	}

	public bool isInterstitialAdAvailalbe() { return false; }

	public void showInterstitial() { }

	public void initRewardedVideo(string appKey, string userId)
	{
		SupersonicEvents.RewardedVideoInitFailed(NoAdService());
	}

	public bool isRewardedVideoAvailable() { return false; }

	/// <summary>
	/// There is no video: the closed event comes with no reward.
	/// </summary>
	public void showRewardedVideo(string placementName)
	{
		SupersonicEvents.RewardedVideoClosed();
	}

	public void initOfferwall(string appKey, string userId)
	{
		SupersonicEvents.OfferwallInitFailed(NoAdService());
	}

	public bool isOfferwallAvailable() { return false; }

	/// <summary>
	/// There is no offer wall: the closed event comes at once.
	/// </summary>
	public void showOfferwall()
	{
		SupersonicEvents.OfferwallClosed();
	}

	/// <summary>
	/// No credit can be earned: the credits request fails.
	/// </summary>
	public void getOfferwallCredits()
	{
		SupersonicEvents.OfferwallCreditsFailed(NoAdService());
	}
}

public static class SupersonicEvents
{
	public static event Action<bool> onInterstitialAvailabilityEvent;
	public static event Action onInterstitialInitSuccessEvent;
	public static event Action<SupersonicError> onInterstitialInitFailEvent;

	public static event Action onRewardedVideoInitSuccessEvent;
	public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
	public static event Action<bool> onVideoAvailabilityChangedEvent;
	public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;

	public static event Action onOfferwallInitSuccessEvent;
	public static event Action<SupersonicError> onOfferwallInitFailEvent;
	public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
	public static event Action<SupersonicError> onGetOfferwallCreditsFailEvent;
	public static event Action onOfferwallClosedEvent;

	internal static void InterstitialInitFailed(SupersonicError error) { onInterstitialInitFailEvent?.Invoke(error); }
	internal static void RewardedVideoInitFailed(SupersonicError error) { onRewardedVideoInitFailEvent?.Invoke(error); }
	internal static void RewardedVideoClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }
	internal static void OfferwallInitFailed(SupersonicError error) { onOfferwallInitFailEvent?.Invoke(error); }
	internal static void OfferwallCreditsFailed(SupersonicError error) { onGetOfferwallCreditsFailEvent?.Invoke(error); }
	internal static void OfferwallClosed() { onOfferwallClosedEvent?.Invoke(); }
}

public class SupersonicError
{
	readonly int mCode;
	readonly string mDescription;

	public SupersonicError(int code, string description)
	{
		mCode = code;
		mDescription = description;
	}

	public int getCode() { return mCode; }
	public string getDescription() { return mDescription; }

	public override string ToString() { return mCode + " : " + mDescription; }
}
