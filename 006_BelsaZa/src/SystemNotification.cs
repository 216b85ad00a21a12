/*
 * Schedules and cancels local notifications through ELANManager and ELANNotification, gated by a
 * backend flag, the type config and the user's NotificationsOn setting. Awake registers the
 * settings and user change callbacks once, so turning notifications off or changing user cancels
 * everything. Each sent notification gets an ID from the hash of its UniqueId. The static
 * mNotifUniqueIds map, shared by all callers, keeps those IDs per UniqueId so StopNotificationById
 * can cancel them later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taldavex;
using Taldavex.Data;
using Taldavex.Requests.Entity;
using SaveData;
using UnityEngine;

////////////////////////////////////////////
/// <summary>
/// System notification manager.
/// Listens to the NotificationsOn property in Settings
/// to add and / or remove notifications.
/// </summary>
public class SystemNotification : MonoBehaviour
{
    private const string NOTIFICATION_UNIQUEID_DICT_KEY = "UniqueID";
    private const string NOTIFICATION_TYPE_DICT_KEY = "Type";
    private const string NOTIFICATION_COMEBACK_TYPE = "Comeback";

    /// <summary>
    /// Describes one notification to schedule; the delay is passed in seconds but stored in days.
    /// </summary>
    public class Notification 
    {
        private bool mIsTextLocalized = false;

        public Notification(double fireDateDelay, string alertBody, bool repeat, string uniqueId, bool isTextLocalized, NotificationType type, bool isBackendActive = true)
        {
            // Converts seconds to days, so 7200 seconds is stored as one twelfth of a day.
            FireDateDelay = fireDateDelay / SECONDS_IN_A_DAY;
            AlertBody = alertBody;
            Repeat = repeat;
            UniqueId = uniqueId;
            mIsTextLocalized = isTextLocalized;
            Type = type;
            IsBackendActive = isBackendActive;
        }

        // Delay before the notification fires, in seconds.
        public int FireDateDelaySeconds 
        {
            // Converts the stored day fraction back to seconds, truncating any fraction toward
            // zero.
            get { return (int)(FireDateDelay * SECONDS_IN_A_DAY); }
        }

        public string UniqueId
        {
            get;
            set;
        }

        public double FireDateDelay
        {
            get;
            set;
        }

        // The text that displays in the noification alert.
        public string AlertBody
        {
            get;
            set;
        }

        public bool Repeat
        {
            get;
            set;
        }

        public string RepeatDelay
        {
            get;
            set;
        }

        public NotificationType Type
        {
            get;
            set;
        }

        public string Platform
        {
            get;
            set;
        }

        public string LocalizedText
        {
            get
            {
                // When localized, AlertBody is a key looked up through LocalizationManager rather
                // than the text itself.
                if (mIsTextLocalized)
                {
                    return LocalizationManager.GetLocal(AlertBody);
                }
                return AlertBody;
            }
        }
        public bool IsBackendActive 
        {
            get;
            set;
        }
    }

    public const int SECONDS_IN_A_DAY = 3600*24;
    public const int SECONDS_IN_A_HOUR = 3600;
    public const int MINUTES_IN_A_DAY = 60 * 24;

    private const string ComeBackNotificationsKey = "ComeBackNotifications";
    private static bool mAreSettingsCallbacksRegistered = false;
    /// <summary>
    /// Maps each UniqueId to the IDs sent under it; scheduling the same UniqueId again adds another
    /// entry, and cancelling by that UniqueId removes the whole list.
    /// </summary>
    private static Dictionary<string, List<int>> mNotifUniqueIds = new Dictionary<string, List<int>>();

    static private string mNotificationTitle
    {
        get
        {
            return LocalizationManager.GetLocal("NOTIFICATION_TITLE");
        }
    }

    static private string mNotificationCompactBody
    {
        get
        {
            return LocalizationManager.GetLocal("NOTIFICATION_COMPACT_BODY");
        }
    }

    public void OnApplicationPause(bool pause)
    {
        // Runs on resume, when pause is false, and clears the cache of active notifications.
        if (!pause)
        {
            ClearIconBadgeNumber();
            ELANManager.ClearActiveNotificationsCache();
        }
    }

    public void Awake()
    {
        DontDestroyOnLoad(this);
        ClearIconBadgeNumber();

        // Register callbacks to know when settings option changed
        RegisterSettingsCallbacks();

        //Init notification state once we start the app
        InitNotificationSettings(null, TaldavexSingleton.Context.CurrentSettings.Get());
        ELANManager.ClearActiveNotificationsCache();
    }

    public static void StopNotificationById(string uniqueIdToStop = "")
    {
        StopNotification(NOTIFICATION_UNIQUEID_DICT_KEY, uniqueIdToStop);
    }

    public static void StopNotificationByType(NotificationType type)
    {
        StopNotification(NOTIFICATION_TYPE_DICT_KEY, type.ToString());
    }

    private static void StopAllNotifications(UserData oldUnused = null, UserData newUnused = null)
    {
        StopNotification(string.Empty, string.Empty);
    }

    /// <summary>
    /// An empty key takes the by-ID path, so StopAllNotifications, which passes empty strings,
    /// cancels everything. Stopping by type only logs a warning and cancels nothing.
    /// </summary>
    private static void StopNotification(string notifInfoKey, string notifInfoValue = "")
    {
        if (NOTIFICATION_TYPE_DICT_KEY.Equals(notifInfoKey))
        {
            Debug.LogWarning("Stop notification by type is not implemented for Android");
        }
        else
        {
            if (string.IsNullOrEmpty(notifInfoValue))
            {
                // default scenario - call this api function to cancel all notifications
                ELANManager.CancelAllNotifications();
            }
            else
            {
                List<int> notifIDsToCancel = new List<int>();
                // Recorded IDs are used and then forgotten; for a UniqueId not in the map, the ID
                // is recomputed from the string hash the same way ScheduleSingleNotification
                // derives it.
                if (mNotifUniqueIds.ContainsKey(notifInfoValue))
                {
                    notifIDsToCancel = mNotifUniqueIds[notifInfoValue];
                    mNotifUniqueIds.Remove(notifInfoValue);
                }
                else
                {
                    // otherwise, add hashed value of the string
                    notifIDsToCancel.Add(Mathf.Abs(notifInfoValue.GetHashCode()));
                }

                foreach (int notifID in notifIDsToCancel)
                {
                    // An ID of -1 is treated as the repeating notification.
                    if (notifID == -1)
                    {
                        ELANManager.CancelRepeatingNotification();
                    }
                    else
                    {
                        ELANManager.CancelLocalNotification(notifID);
                    }
                }
            }
        }
    }

    static private void ClearIconBadgeNumber()
    {
    }

    public static void ScheduleAllNotifications(params List<Notification>[] notifications)
    {
        foreach (List<Notification> list in notifications)
        {
            // Groups each list by fire delay and schedules one randomly chosen notification per
            // group, so one list never yields two notifications at the same time. Lists are
            // grouped separately, so two lists can still share a delay.
            var sameTimeNotifications = from notify in list
                                        group notify by notify.FireDateDelay into groupedByDelay
                                        select new { Key = groupedByDelay.Key, Notifications = groupedByDelay };

            foreach (var group in sameTimeNotifications)
            {
                Notification[] notifs = group.Notifications.ToArray();
                // The integer Random.Range excludes its upper bound, so the index stays inside
                // notifs.
                Notification randomPick = notifs[UnityEngine.Random.Range(0, notifs.Length)];
                ScheduleSingleNotification(randomPick);
            }
        }

        ClearIconBadgeNumber();
    }

    public static void ScheduleSingleNotification(Notification notification)
    {
        // Returns without sending when the backend flag is off, the user turned notifications off,
        // or the type is disabled in config.
        if (!IsActive(notification))
            return;

        NotificationTypeConfig config = SwrveConfig.Get<NotificationTypeConfig>();

        if (!config.IsEnable(notification.Type))
        {
            return;
        }

        if (notification.Repeat)
        {
            Debug.LogWarning("Repeating notifications are not implemented for Android");
        }
        else
        {
            string notificationUniqueID = notification.UniqueId;
            ELANNotification notif = new ELANNotification();
            notif.title = mNotificationTitle;
            notif.message = notification.LocalizedText;
            notif.compactMessage = mNotificationCompactBody;
            // With the cheat toggle the delay is divided by 1440, so one day becomes one minute:
            // 86400 seconds becomes 60. Integer division makes delays under 1440 seconds become 0.
            if(!CheatMenu.ToggleVal("ReduceNotificationTimer"))
                notif.delay = notification.FireDateDelaySeconds;
            else
                notif.delay = notification.FireDateDelaySeconds / MINUTES_IN_A_DAY;
            // The absolute hash of UniqueId, which StopNotification recomputes when the map has no
            // entry.
            notif.ID = Mathf.Abs(notification.UniqueId.GetHashCode());
            notif.send();
            // Only non-empty UniqueIds are recorded for later cancellation.
            if (!string.IsNullOrEmpty(notificationUniqueID) && notif.ID!=-1)
            {
                if (!mNotifUniqueIds.ContainsKey(notificationUniqueID))
                {
                    mNotifUniqueIds.Add(notificationUniqueID, new List<int>());
                }
                mNotifUniqueIds[notificationUniqueID].Add(notif.ID);
            }
        }
    }

    public static bool IsActive(Notification notification)
    {
        // Both the notification's backend flag and the current settings' NotificationsOn must be
        // true.
        return notification.IsBackendActive && TaldavexSingleton.Context.CurrentSettings.Get().NotificationsOn.Get();
    }

    private void RegisterSettingsCallbacks()
    {
        // The static flag lets only the first instance register, so handlers are never added
        // twice.
        if (!mAreSettingsCallbacksRegistered)
        {
            // A replaced settings object gets its own NotificationsOn listener; a user change
            // cancels all notifications.
            TaldavexSingleton.Context.CurrentSettings.OnChanged += InitNotificationSettings;
            TaldavexSingleton.Context.CurrentUser.OnChanged += StopAllNotifications;
            mAreSettingsCallbacksRegistered = true;
        }
    }

    private void InitNotificationSettings(LocalSettings oldValueIgnored, LocalSettings settings)
    {
        // Listens on the given settings object. Only a change to false acts, cancelling
        // everything; turning notifications back on schedules nothing here.
        settings.NotificationsOn.OnChanged += (bool oldValue, bool newValue) =>
        {
            if (!newValue)
            {
                StopAllNotifications();
            }
        };
    }
}
