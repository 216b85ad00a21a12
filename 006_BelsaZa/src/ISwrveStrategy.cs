/*
 * Abstraction over a Swrve client. It exposes the game id, API key and user id, raises a
 * session-start event, sends named and in-app message events, switches users and fetches user
 * resources through separate result and error callbacks.
 */
using Taldavex;
using System;
using System.Collections.Generic;

public interface ISwrveStrategy
{
	event Action OnSessionStart;

	int GameId
	{
		get;
	}

	string ApiKey
	{
		get;
	}

	string UserId
	{
		get;
	}

	Action ResourcesUpdatedCallback
	{
		set;
	}

	void Init();

	/// <summary>
	/// payload is optional and defaults to null.
	/// </summary>
	void NamedEvent(string name, Dictionary<string, string> payload = null);

	void SwitchUser(string newSwrveId);

	void GetUserResources(Action<Dictionary<string, Dictionary<string, string>>, string> onResult, Action<Exception> onError);

	void SendIAMEvent(string eventName, bool forceThroughTutorial = false);

	void MainMenuLoaded();

	void GetSwrveLocation(IContext context);
}
