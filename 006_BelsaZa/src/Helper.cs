/*
 * Holds one helper's hint count and level, and for player friends a cooldown kept in the friend's
 * save data. Every constructor chains to the default one, which sets the starting hint count; the
 * others then overwrite the name and user details, and for friends the hint count and level. Each
 * assignment to IndiceCount raises HintCountChangedEvent. HelperComparer orders helpers by
 * cooldown, hints, level and name.
 */
using CoreEngine.Social;
using Taldavex.Logger;
using System;
using System.Collections.Generic;
using SaveData;

public class Helper {
    private string mUserId;
    private int _IndiceCount;

    public event Action<int> HintCountChangedEvent
    {
        add
        {
            mHintCountChangedEvent += value;
        }
        remove
        {
            mHintCountChangedEvent -= value;
        }
    }

    private Action<int> mHintCountChangedEvent = a => { }; 

    public Helper() {
        Name = string.Empty;
        // In a case whose name contains ftue, ignoring case, the starting hint count comes from
        // the HO config; otherwise it is 1.
        if(NavigationController.CurrentCase != null && NavigationController.CurrentCase.ToLower().Contains("ftue"))
        {
            IndiceCount = SwrveConfig.Get<ho_config>().HelperFTUEHint;
        }
        else
        {
            IndiceCount = 1;
        }
        
        Level = 0;
    }

    public Helper(string name) : this() {
        Name = name;
        IsGeneric = true;
    }

    public Helper(UserDetail userDetail) : this() {
        Name = userDetail.FirstName;
        UserDetail = userDetail;
    }

    public Helper(string userId, UserDetail userDetail, FriendData friend) : this() {
        Name = userDetail.FirstName;
        UserDetail = userDetail;
        mUserId = userId;
        IsPlayer = true;
		// Hints equal consecutive played days capped to 0..5, e.g. 7 days gives 5.
		IndiceCount = UnityEngine.Mathf.Clamp(friend.ConsecutivePlayedDays.Get(), 0, 5);
        Level = friend.Level.Get();
    }

    public UserDetail UserDetail {
        get;
        set;
    }

    public string Name {
        get;
        set;
    }

    public int IndiceCount {
        get {
            return _IndiceCount;
        }
        // Raises the event on every assignment, even when the value does not change.
        set {
            _IndiceCount = value;
            if (mHintCountChangedEvent != null)
                mHintCountChangedEvent(value);
        }
    }

    public bool IsGeneric {
        get;
        set;
    }

    public bool IsPlayer {
        get;
        set;
    }

    public int Level {
        get;
        set;
    }

    public DateTime CooldownEndTime {
        get {
            // Only helpers built with a user id read the friend's stored ticks; others report the
            // file-time epoch, and setting their cooldown does nothing.
            if (mUserId != null) {
                var friend = TaldavexSingleton.Context.CurrentUser.Get().GetFriendData(mUserId);
                return new DateTime(friend.CooldownEndTime.Get());
            }
            return DateTime.FromFileTimeUtc(0);
        }
        set {
            if (mUserId != null) {
                TaldavexSingleton.Context.Logger.Debug("Setting Cooldown to: " + value);
                var friend = TaldavexSingleton.Context.CurrentUser.Get().GetFriendData(mUserId);
                friend.CooldownEndTime.Set(value.Ticks);
            }
        }
    }

    public bool HasIndiceAvailable {
        get {
            return IndiceCount > 0;
        }
    }

    public void AddAvailableIndice() {
        // Adds a hint only when the helper has none, so through this method the count goes from 0
        // to 1 at most.
        if (IndiceCount < 1) {
            IndiceCount++;
        }
        else {
            UnityEngine.Debug.LogError("Helper already has 1 indice.");
        }
    }

    public void SpendIndice() {
        if (HasIndiceAvailable) {
            IndiceCount--;
        }
    }

    public void Use() {
        if (IsPlayer) {
            // Only player helpers get a cooldown, ending the configured number of minutes after
            // the current time.
            CooldownEndTime = TaldavexSingleton.CurrentTime.AddMinutes(SwrveConfig.Get<EconomyConfig>().HelperCooldownLenght);
        }
    }

    public class HelperComparer : IComparer<Helper> {
        public int Compare(Helper a, Helper b) {
            // Null helpers sort after any helper.
            if (a == null) {
                return 1;
            }

            if (b == null) {
                return -1;
            }

            // Cooldown counts only while at least one of the two is cooling down, and the one free
            // sooner comes first. After that, more hints come first, then higher level, then name.
            // E.g. two free helpers with 1 and 0 hints: CompareTo gives 1, negated to -1, so the
            // one with 1 hint sorts first.
            if (a.CooldownEndTime > TaldavexSingleton.CurrentTime ||
                b.CooldownEndTime > TaldavexSingleton.CurrentTime) {
                int cooldownSorting = a.CooldownEndTime.CompareTo(b.CooldownEndTime);
                if (cooldownSorting != 0) {
                    return cooldownSorting;
                }
            }

            int hintsSorting = a.IndiceCount.CompareTo(b.IndiceCount);
            if (hintsSorting != 0) {
                return -hintsSorting;
            }

            int levelSorting = a.Level.CompareTo(b.Level);
            if (levelSorting != 0) {
                return -levelSorting;
            }

            return a.Name.CompareTo(b.Name);
        }
    }
}
