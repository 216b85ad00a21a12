// Stand-in for the Branch deep-link and referral SDK (Branch, BranchData): no link opened the app and no referral exists.
using System;
using System.Collections.Generic;

/// <summary>
/// Deep links and referral credits. The session starts with empty link parameters; no referral
/// link can be made; there are no credits and no credit history. Callbacks run before the call
/// returns.
/// </summary>
public static class Branch
{
	public const string NoReferralError = "no referral service";

	public delegate void BranchCallbackWithParams(Dictionary<string, object> parameters, string error);
	public delegate void BranchCallbackWithUrl(string url, string error);
	public delegate void BranchCallbackWithBool(bool changed, string error);
	public delegate void BranchCallbackWithList(List<object> list, string error);

	public static void setDebug()
	{
	}

	public static void initSession(BranchCallbackWithParams callback)
	{
		callback(new Dictionary<string, object>(), null);
	}

	public static void setIdentity(string userId, BranchCallbackWithParams callback)
	{
		callback(new Dictionary<string, object>(), null);
	}

	public static void userCompletedAction(string action)
	{
	}

	public static void userCompletedAction(string action, Dictionary<string, object> state)
	{
	}

	public static void getReferralURL(Dictionary<string, object> parameters, string channel, BranchCallbackWithUrl callback)
	{
		callback(null, NoReferralError);
	}

	public static void loadRewards(BranchCallbackWithBool callback)
	{
		callback(false, null);
	}

	public static int getCredits(string bucket)
	{
		return 0;
	}

	public static void getCreditHistory(BranchCallbackWithList callback)
	{
		callback(new List<object>(), null);
	}
}

/// <summary>
/// The SDK's settings asset.
/// </summary>
public static class BranchData
{
	/// <summary>
	/// Keeps the settings across builds; there are none to keep.
	/// </summary>
	public static void MakeSureFixPersist()
	{
	}
}
