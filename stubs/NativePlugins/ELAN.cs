// Stand-in for the ELAN local-notification plugin (ELANManager, ELANNotification): notifications are kept in a list instead of being handed to the system.
using System.Collections.Generic;

/// <summary>
/// A local notification to show after delay seconds.
/// </summary>
public class ELANNotification
{
	public int ID;
	public string title;
	public string message;
	public string compactMessage;
	public long delay;

	/// <summary>
	/// Schedules the notification; one with the same ID replaces it.
	/// </summary>
	public void send()
	{
		ELANManager.Scheduled.RemoveAll(n => n.ID == ID);
		ELANManager.Scheduled.Add(this);
	}
}

public static class ELANManager
{
	/// <summary>
	/// The notifications scheduled and not cancelled. There is no system to show them.
	/// </summary>
	public static readonly List<ELANNotification> Scheduled = new List<ELANNotification>();

	/// <summary>
	/// Forgets the notifications already shown by the system; none is ever shown.
	/// </summary>
	public static void ClearActiveNotificationsCache()
	{
	}

	public static void CancelAllNotifications()
	{
		Scheduled.Clear();
	}

	public static void CancelLocalNotification(int id)
	{
		Scheduled.RemoveAll(n => n.ID == id);
	}

	/// <summary>
	/// Cancels the repeating notification; send never schedules one.
	/// </summary>
	public static void CancelRepeatingNotification()
	{
	}
}
