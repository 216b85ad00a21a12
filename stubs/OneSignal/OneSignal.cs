// Stand-in for the OneSignal push SDK: only the names the game's OneSignalPlatform interface uses; nothing is ever sent.
using System.Collections.Generic;

public class OneSignal
{
	public enum LOG_LEVEL
	{
		NONE,
		FATAL,
		ERROR,
		WARN,
		INFO,
		DEBUG,
		VERBOSE
	}

	/// <summary>
	/// Called for a push notification that arrived; none ever arrives.
	/// </summary>
	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);
}
