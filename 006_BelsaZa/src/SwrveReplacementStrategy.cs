using System;
using System.Collections;
using System.Collections.Generic;
using CoreEngine;
using Taldavex;

/// <summary>
/// The strategy SwrveWrapper runs without the Swrve SDK. No remote service is reached: the session
/// starts at Init, and the resources it reports, one frame later and on every request, are empty,
/// so each config keeps the values it holds itself.
/// </summary>
public class SwrveReplacementStrategy : ISwrveStrategy
{
	public event Action OnSessionStart;

	private Action mResourcesUpdatedCallback;
	private bool mResourcesReady;
	private string mUserId = string.Empty;

	public int GameId
	{
		get { return 0; }
	}

	public string ApiKey
	{
		get { return string.Empty; }
	}

	public string UserId
	{
		get { return mUserId; }
	}

	/// <summary>
	/// A callback set once the resources are ready is called at once.
	/// </summary>
	public Action ResourcesUpdatedCallback
	{
		set
		{
			mResourcesUpdatedCallback = value;

			if (mResourcesReady && mResourcesUpdatedCallback != null)
			{
				mResourcesUpdatedCallback();
			}
		}
	}

	public void Init()
	{
		if (OnSessionStart != null)
		{
			OnSessionStart();
		}

		CoroutineHelper.StartCoroutine(ResourcesReceived());
	}

	private IEnumerator ResourcesReceived()
	{
		yield return null;

		mResourcesReady = true;

		if (mResourcesUpdatedCallback != null)
		{
			mResourcesUpdatedCallback();
		}
	}

	public void NamedEvent(string name, Dictionary<string, string> payload = null)
	{
	}

	public void SwitchUser(string newSwrveId)
	{
		mUserId = newSwrveId;
	}

	public void GetUserResources(Action<Dictionary<string, Dictionary<string, string>>, string> onResult, Action<Exception> onError)
	{
		onResult(new Dictionary<string, Dictionary<string, string>>(), "{}");
	}

	public void SendIAMEvent(string eventName, bool forceThroughTutorial = false)
	{
	}

	public void MainMenuLoaded()
	{
	}

	public void GetSwrveLocation(IContext context)
	{
	}
}
