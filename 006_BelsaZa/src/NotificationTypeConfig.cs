/*
 * Turns nine serialized 0/1 flags into a lookup from NotificationType to its flag, rebuilt
 * whenever Init or SelfInit runs, and answers whether a notification type is enabled. Only a
 * stored value of exactly 1 enables a mapped type. Types missing from the map count as enabled,
 * which includes every type before the map is first built.
 */
using UnityEngine;
using System.Collections.Generic;
using CoreEngine;

public class NotificationTypeConfig : SwrveConfig
{

    #region members

    #region Excelized

    [Range(0, 1)]
    [ToolTip("0 = false, 1 = true")]
    [SerializeField]
    [SwrveResource("starterPackNotification")]
    int mStarterPackNotification;

    [Range(0, 1)]
    [ToolTip("0 = false, 1 = true")]
    [SerializeField]
    [SwrveResource("TodoTimewallEnd")]
    int mTodoTimewallEnd;

    [Range(0, 1)]
    [ToolTip("0 = false, 1 = true")]
    [SerializeField]
    [SwrveResource("CaseUnlocked")]
    int mCaseUnlocked;

    [Range(0, 1)]
    [ToolTip("0 = false, 1 = true")]
    [SerializeField]
    [SwrveResource("EnergyFull")]
    int mEnergyFull;

    [Range(0, 1)]
    [ToolTip("0 = false, 1 = true")]
    [SerializeField]
    [SwrveResource("Retention")]
    int mRetention;

    [Range(0, 1)]
    [ToolTip("0 = false, 1 = true")]
    [SerializeField]
    [SwrveResource("Reengagement")]
    int mReengagement;

    [Range(0, 1)]
    [ToolTip("0 = false, 1 = true")]
    [SerializeField]
    [SwrveResource("Story")]
    int mStory;

    [Range(0, 1)]
    [ToolTip("0 = false, 1 = true")]
    [SerializeField]
    [SwrveResource("Quest")]
    int mQuest;

    [Range(0, 1)]
    [ToolTip("0 = false, 1 = true")]
    [SerializeField]
    [SwrveResource("DailyGift")]
    int mDailyGift;

    #endregion

    #region Custom
    /// <summary>
    /// The map starts empty, so IsEnable reports every type as enabled until Populate has run.
    /// </summary>
    Dictionary<NotificationType, int> mTypes = new Dictionary<NotificationType, int>();
    #endregion
    #endregion



    #region methods
    public override void Init()
    {
        base.Init();
        Populate();
    }

    public override void SelfInit()
    {
        base.SelfInit();
        Populate();
    }

    void Populate()
    {
        // A new dictionary is built from the current field values each time, so changes to the
        // fields take effect only after the next Init or SelfInit.
        mTypes = new Dictionary<NotificationType, int>
        {
            { NotificationType.starterPackNotification, mStarterPackNotification },
            {NotificationType.TodoTimewallEnd, mTodoTimewallEnd},
            {NotificationType.CaseUnlocked, mCaseUnlocked},
            {NotificationType.EnergyFull, mEnergyFull},
            {NotificationType.Retention, mRetention},
            {NotificationType.Reengagement, mReengagement},
            {NotificationType.Story, mStory},
            {NotificationType.Quest, mQuest},
            {NotificationType.DailyGift, mDailyGift}
        };
    }

    public bool IsEnable(NotificationType type)
    {
        // Any stored value other than 1, such as 0 or an out-of-range 2, disables a mapped type.
        if (mTypes.ContainsKey(type))
            return mTypes[type] == 1;
        // Types without an entry default to enabled.
        return true;
    }
    #endregion
}
