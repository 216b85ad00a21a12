using System;
using Taldavex.Data;
using UnityEngine;

/// <summary>
/// Turns the current user's experience into level-ups. It listens to the user's Experience changes
/// and, when a user is swapped, moves that subscription to the new user. When the XP threshold from
/// GetMaxXpForLevel is reached, it raises the level, keeps the leftover XP, reports level
/// achievements, updates the friend-referral flag and notifies listeners added through
/// RegisterOnLevelUp. One instance is kept across scene loads through the static _Instance.
/// </summary>
public class XpLevelManager : MonoBehaviour {
	private Action<int> OnLevelUp;
	static private XpLevelManager _Instance = null;

	public void Awake() {
		if (_Instance==null) {//first run
			   _Instance = this; //instance avail to all clients.
			   DontDestroyOnLoad(gameObject);
		} else {
		    // Only this component is destroyed, not its GameObject.
		    Destroy(this); //kill duplicate who call Awake()
		}
	}

	// Use this for initialization
	public void Start () {
		GameContext context = TaldavexSingleton.Context;
		
		Datum<SaveData.UserData> currentUser = context.CurrentUser;

		SaveData.UserData user = currentUser.Get();

        // When the current user object is replaced, the XP handler is moved from the old user to
        // the new one.
        currentUser.OnChanged += delegate(SaveData.UserData oldUser, SaveData.UserData newUser) {
            UnregisterCallbacks(oldUser);
            RegisterCallbacks(newUser);
        };

		RegisterCallbacks(user);

		int currentXp = user.Experience.Get();
		// Runs the check once with the stored XP, so a saved value already at or above the
		// threshold levels up at start.
		OnXpChanged(currentXp, currentXp);
	}

	void OnDestroy() {
        GameContext context = TaldavexSingleton.Context;

        if (context != null)
            UnregisterCallbacks(context.CurrentUser.Get());
    }

    private void RegisterCallbacks(SaveData.UserData user) {
        if (user == null)
            return;

        user.Experience.OnChanged += OnXpChanged;
    }

    private void UnregisterCallbacks(SaveData.UserData user) {
        if (user == null)
            return;

        user.Experience.OnChanged -= OnXpChanged;
    }

    private void OnXpChanged(int oldValue, int newValue) {
		SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();
		int currentLevel = user.Level.Get();
		
		int maxXp = GetMaxXpForLevel(currentLevel);

		// This call raises the level by at most one. The carried-over XP is newValue - maxXp; for
		// example, 130 XP against a threshold of 100 gives the next level with 30 XP.
		if (newValue >= maxXp) {
			user.Level.Set(currentLevel + 1);
			user.Experience.Value = newValue - maxXp;

            UpdateAchievementProgress(user.Level.Get());
            UpdateReferralEvents(user.Level.Get());

            if (OnLevelUp != null)
                OnLevelUp(user.Level.Value);
		}
	}

    void UpdateAchievementProgress(int currentLevel) {
        // Each of the five achievement ids receives the new level as its value.
        AchievementManager.ReportSetAchievementById("reachlevelxeasy", currentLevel);
        AchievementManager.ReportSetAchievementById("reachlevelxmedium", currentLevel);
        AchievementManager.ReportSetAchievementById("reachlevelxhard", currentLevel);
        AchievementManager.ReportSetAchievementById("reachlevelx_step1", currentLevel);
        AchievementManager.ReportSetAchievementById("reachlevelx_step3", currentLevel);
    }

	/// <summary>
	/// Returns the XP needed to finish the given level. Level 0 needs 0, and levels 1 to 10 read
	/// the config property named "Level" followed by the number. Levels 11 to 59 grow geometrically
	/// from Level10 by XpReqMultiplier, and level 60 adds Lv60XpFixer on top. Above 60 the value
	/// grows linearly from the level-60, 150 or 350 amount; for example, level 62 needs
	/// GetMaxXpForLevel(60) plus 2 times Lv61To150XpFixer.
	/// </summary>
	public static int GetMaxXpForLevel(int level) {
		if (level == 0) {
			return 0;
		}

		XpLevelConfig levelConfig = SwrveConfig.Get<XpLevelConfig>();

		if (level <= 10) {
			var levelCfg = levelConfig.GetType().GetProperty("Level" + level.ToString()).GetValue(levelConfig, null);
			return (int)levelCfg;
		} else if(level < 60) {
			return Mathf.RoundToInt(Mathf.Pow(levelConfig.XpReqMultiplier, (level - 10)) * levelConfig.Level10);
		} else if(level == 60) {
			return Mathf.RoundToInt(Mathf.Pow(levelConfig.XpReqMultiplier, (level - 10)) * levelConfig.Level10) + levelConfig.Lv60XpFixer;
		} else if(level <= 150) {
			return GetMaxXpForLevel(60) + (levelConfig.Lv61To150XpFixer * (level - 60));
		} else if(level <= 350) {
			return GetMaxXpForLevel(150) + (levelConfig.Lv151To350XpFixer * (level - 150));
		} else {
			return GetMaxXpForLevel(350) + (levelConfig.Lv351AndMoreXpFixer * (level - 350));
		}
	}

	public static void RegisterOnLevelUp(Action<int> onLevelUp) {
		// Listeners added before an instance exists are ignored, not queued.
		if (_Instance == null)
			return;

		_Instance.OnLevelUp+=onLevelUp;
	}

	public static void UnregisterOnLevelUp(Action<int> onLevelUp) {
		if (_Instance == null)
			return;

		_Instance.OnLevelUp-=onLevelUp;
	}

	private void UpdateReferralEvents(int level) {
		//update Referral data reached LEVEL:
		SaveData.FriendReferralData referralData = TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData();

		// The flag is set only once, and only when the new level equals RewardLevel exactly, the
		// user is referred and Facebook is logged in.
		if(!referralData.HasReachedLevel.Get() 
		   && CoreEngine.Social.SocialController.IsLoggedIn( CoreEngine.Social.SocialNetwork.Facebook )
		   && referralData.IsReferred.Get()
		   && level == SwrveConfig.Get<FriendReferralConfig>().RewardLevel) {
			referralData.HasReachedLevel.Set(true);
		}
	}
}
