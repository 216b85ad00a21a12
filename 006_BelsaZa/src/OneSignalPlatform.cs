using System.Collections.Generic;

/// <summary>
/// Platform layer for OneSignal push notifications. It sets the log levels, registers for pushes,
/// sends, reads and deletes tags, forwards the app pause state, requests ids, and fires the
/// notification-received event from a JSON string.
/// </summary>
public interface OneSignalPlatform
{
	void SetLogLevel(OneSignal.LOG_LEVEL logLevel, OneSignal.LOG_LEVEL visualLevel);

	void RegisterForPushNotifications();

	void SendTag(string tagName, string tagValue);

	void SendTags(IDictionary<string, string> tags);

	void GetTags();

	void DeleteTag(string key);

	void DeleteTags(IList<string> keys);

	void OnApplicationPause(bool paused);

	void IdsAvailable();

	void FireNotificationReceivedEvent(string jsonString, OneSignal.NotificationReceived notificationReceived);
}
