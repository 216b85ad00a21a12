using Taldavex.Data;
using System.Collections.Generic;
using System;

namespace SaveData
{
public class FriendData : DataComponent
{
    public FriendData(IDictionary<string, object> data = null) : base(data)
    {

    }

    /// <summary>
    /// Integer representing level of the user
    /// </summary>
    public Datum<int> Level
    {
        get
        {
            return GetOrCreateCachedDatum("Level", () => 0);
        }
    }

    /// <summary>
    /// String of current case of the user in username
    /// </summary>
    public Datum<string> CurrentCase
    {
        get
        {
            return GetOrCreateCachedDatum("CurrentCase", () => string.Empty);
        }
    }

    /// <summary>
    /// Integer representing amount of consecutive played days of the user
    /// </summary>
    public Datum<int> ConsecutivePlayedDays
    {
        get
        {
            // A friend with no stored value counts as one consecutive day, not zero.
            return GetOrCreateCachedDatum("ConsecutivePlayedDays", () => 1);
        }
    }

    /// <summary>
    /// Date when user wakeup friend action will be finished
    /// </summary>
    public Datum<long> CooldownEndTime
    {
        get
        {
            // A missing cooldown defaults to the current time, so the cooldown reads as already
            // over.
            return GetOrCreateCachedDatum("CooldownEndTime", () => TaldavexSingleton.CurrentTime.Ticks, this);
        }
    }

    /// <summary>
    /// Date when user day gift was send
    /// </summary>
    public Datum<long> LastDayGiftSent
    {
        get
        {
            return GetOrCreateCachedDatum("LastDayGiftSent", () => 0L, this);
        }
    }

    public class FriendComparer : IComparer<FriendData>
    {
        /// <summary>
        /// Ranks by consecutive days and breaks ties by level, both ascending.
        /// </summary>
        public int Compare(FriendData a, FriendData b)
        {
            int result = a.ConsecutivePlayedDays.Get().CompareTo(b.ConsecutivePlayedDays.Get());
            if (result != 0)
            {
                return result;
            }

            int levelResult = a.Level.Get().CompareTo(b.Level.Get());

            return levelResult;
        }
    }
}
}
