/*
 * Unity component singleton that owns the game context and a time synchronizer and exposes them
 * statically. When no instance exists, it falls back to null contexts and DateTime.Now. Awake
 * builds the context, wires energy handlers that follow the current user across swaps, and starts
 * synchronization. Update grants starting energy once and advances energy regeneration. The
 * synchronizer's clock offset is cached and kept in PlayerPrefs through QueryDelta and
 * OnDeltaUpdated. OnEnable and OnDisable add and remove cheat-menu entries for saving, resetting
 * the user and shifting time.
 */
using CoreEngine;
using UnityEngine;

using Taldavex;
using Taldavex.Promise;
using SaveData;
using System;
using BelsaZa;
using Taldavex.Data;
using ArticyEngine;

public class TaldavexSingleton : PersistentRAIISingleton<TaldavexSingleton>
{
    #region static API
    public static GameContext Context { get { return HasInstance ? Instance.mTaldavexContext : null; } }
    public static TaldavexContext MarketContext { get { return HasInstance ? Instance.mMarketContext : null; } }

    /// <summary>
    /// Synced time shifted by DebugOffset seconds; an offset of 3600 reads one hour ahead. Ticks
    /// follows the same rule.
    /// </summary>
    public static DateTime CurrentTime { get { return HasInstance ? Instance.mDebugOffset != 0 ? Instance.mTimeSynchronizer.Time.AddSeconds(Instance.mDebugOffset) : Instance.mTimeSynchronizer.Time : DateTime.Now; } }
    public static long Ticks { get { return HasInstance ? Instance.mDebugOffset != 0 ? Instance.mTimeSynchronizer.Time.AddSeconds(Instance.mDebugOffset).Ticks : Instance.mTimeSynchronizer.Ticks : DateTime.Now.Ticks; } }

    /// <summary>
    /// Setting it without an instance does nothing.
    /// </summary>
    public static double DebugOffset { get { return HasInstance ? Instance.mDebugOffset : 0; } set { if (HasInstance) { Instance.mDebugOffset = value; } } }
	#endregion

	private const int TimeRefreshRateInMinute = 5;

    private GameContext mTaldavexContext;
    private TaldavexContext mMarketContext;

	private Taldavex.TimeSynchronizer mTimeSynchronizer;

    private bool mDidGiveStartingEnergy = false;

    private TimeSpan mDelta;
    private bool mHasDelta;

    private double mDebugOffset;

    private const string EnergyFullSystemNotifID = "ENERGY_FULL_NOTIF";
    private const string EnergyFullLocalID = "USER_SYSTEMNOTIF_ONFULLENERGY";
    
    public override void Awake()
    {
        base.Awake();
		DeferredLog.Init();

		//force singleton start
		mTaldavexContext = new GameContext(this);
	    Datum<UserData> userData = mTaldavexContext.CurrentUser;
        userData.Value.Energy.OnRegen += OnEnergyRegen;
        // Moves the regen handler from the replaced user to the new one, so analytics follow
        // whichever user is current.
        userData.OnChanged += delegate (UserData oldValue, UserData newValue)
        {
            oldValue.Energy.OnRegen -= OnEnergyRegen;
            newValue.Energy.OnRegen += OnEnergyRegen;
        };
        mMarketContext = mTaldavexContext;

		//force getter call
		mTaldavexContext.CurrentUser.Get();
		mTaldavexContext.CurrentSettings.Get();
        
		// QueryDelta supplies the last known offset and OnDeltaUpdated receives new ones. Refresh
		// runs every TimeRefreshRateInMinute minutes.
		mTimeSynchronizer = new TimeSynchronizer(QueryDelta, OnDeltaUpdated);
		mTimeSynchronizer.Run(mTaldavexContext, TimeSpan.FromMinutes(TimeRefreshRateInMinute));

        userData.OnChanged += delegate (UserData oldUser, UserData newUser)
        {
            UnregisterCallbacks(oldUser);
            RegisterCallbacks(newUser);
        };

        // The initial user is registered directly because OnChanged only covers later swaps.
        RegisterCallbacks(userData.Value);
    }

    private void RegisterCallbacks(UserData user)
    {
        if (user != null)
        {
            user.Energy.OnChanged += UpdateEnergyNotification;
        }
    }

    private void UnregisterCallbacks(UserData user)
    {
        if (user != null)
        {
            user.Energy.OnChanged -= UpdateEnergyNotification;
        }
    }

    public void Update()
	{
        if (SwrveDataManager.IsInstanciated)
        {
            // Checked once per session after data is ready; the StartingEnergyGiven datum limits
            // the grant to once per user.
            if (!mDidGiveStartingEnergy)
            {
                mDidGiveStartingEnergy = true;
                //give starting energy if needed
                var startingEnergyGiven = Context.CurrentUser.Get().StartingEnergyGiven;
                if (!startingEnergyGiven.Get())
                {
                    ResourcesHelper.GiveResource(ResourceType.Energy, SwrveConfig.Get<EconomyConfig>().StartingEnergy, false, true);
                    startingEnergyGiven.Set(true);
                }
            }

            // Regeneration is driven by the synchronizer's ticks, without DebugOffset.
            Context.CurrentUser.Value.Energy.Update(mTimeSynchronizer.Ticks);
        }       
    }

	public void OnEnable ()
	{
        CheatMenu.AddAction ("LoopTournament", UnityEngine.KeyCode.Alpha3, delegate {
		    // Moves the clock by one full tournament cycle. For example, 4 tournaments of 7 days
		    // add 4*7*86400 = 2,419,200 seconds.
		    DebugOffset += SwrveConfig.Get<TournamentConfig>().OrderedTournaments.Count*SwrveConfig.Get<TournamentGlobalConfig>().TournamentLengthInDays * 24 * 60 * 60;
		});

        CheatMenu.AddAction("taldavexSave", "Save data", UnityEngine.KeyCode.F11, delegate {
		    Context.Save();
		});

		CheatMenu.AddAction("taldavexClear", "Clear user", UnityEngine.KeyCode.F12, delegate {
		    ResetData();
		});

        CheatMenu.AddAction("taldavexClearFTUE1", "Clear user + FTUE 2", KeyCode.None, delegate {
		    ResetData(true, false);
		});

        CheatMenu.AddAction("taldavexClearFTUE1&2", "Clear user + FTUE 1 & 2", UnityEngine.KeyCode.F10, delegate {
            ResetData(false, true);
        });

        CheatMenu.AddAction("taldavexClearFTUENOSC", "Clear user no Social Coin", KeyCode.None, delegate {
		    ResetData(true, true, false);
		});

        CheatMenu.AddAction("displayTimeMachine", "Time Machine", KeyCode.None, delegate {
            CheatMenu.Close();
            var time = new TimeMachineModel();
            GUIManager.ShowUI<TimeMachineView>(time).Done();
        });

        // Stored in PlayerPrefs; UpdateConsecutiveDays reads this toggle to count minutes instead
        // of days.
        CheatMenu.AddToggle("ReduceNotificationTimer", "Reduce Notification Timers", KeyCode.None, () => {
            return PlayerPrefs.GetInt("ReduceNotifTimers", 0) > 0;
        }, (val) => {
            PlayerPrefs.SetInt("ReduceNotifTimers", val ? 1 : 0);
        });
	}

	public void OnDisable()
	{
        // Removes each entry added in OnEnable by the same id.
        CheatMenu.RemoveItem("LoopTournament");
        CheatMenu.RemoveItem("taldavexSave");
        CheatMenu.RemoveItem("taldavexClear");
        CheatMenu.RemoveItem("taldavexClearFTUE1");
        CheatMenu.RemoveItem("taldavexClearFTUE1&2");
        CheatMenu.RemoveItem("taldavexClearFTUENOSC");
        CheatMenu.RemoveItem("displayTimeMachine");
        CheatMenu.RemoveItem("ReduceNotificationTimer");
	}

    public void OnLevelWasLoaded(int level)
    {
        Context.Logger.Info("LevelLoaded: " + Application.loadedLevelName + " (" + level + ")");
    }

	public void ResetData(bool skipFTUE = true, bool skipFTUE2 = true, bool socialCoinsLearned = true)
	{
        // Highscores are reset first; the user is replaced only after that promise resolves.
        LeaderboardExtension.ResetAllHighscores(Context).Then(() => {
            Context.CurrentUser.Set(new UserData(Context.DeviceIdentifier));
            if (Context.IsFacebook)
            {
                ((IPromise)Taldavex.Requests.Entity.Storage.SendRemoveRequest(Context, Context.CurrentSettings.Get().CurrentUserId.Get())).Then(() => {
                    CoreEngine.Social.SocialController.Logout(CoreEngine.Social.SocialNetwork.Facebook);
                    Context.UseDeviceId();
                    ResetInternal(skipFTUE, skipFTUE2, true);
                }).Done();
            }
            else
            {
                ResetInternal(skipFTUE, skipFTUE2, socialCoinsLearned);
            }
            // These run right after the removal request starts, so on the remote path they come
            // before ResetInternal.
            PlayerPrefs.SetInt("FirstLaunch", 1);
            PlayerPrefs.DeleteKey("HOLaunch.ShareOn");
        }).Done(Context);
	}

    void OnEnergyRegen(int amount)
    {
        FenteRaAnalytics.CurrencyGiven("energy", amount);
    }

    void ResetInternal(bool skipFTUE, bool skipFTUE2 = true, bool socialCoinsLearned = true)
    {
        ArticyWrapper.ResetProgression();
        if (skipFTUE)
        {
            FTUEData ftueData = FTUEUtils.FTUEData;
            ftueData.FTUECompleted.Set(true);
            if (skipFTUE2)
            {
                ftueData.TimeWallLearned.Set(true);
            }
            else
            {
                // Starting the second tutorial puts the user at level 2 with LastLevelUpSeen set
                // to match, so the two values agree.
                int level = 2;
                ftueData.InitializeFTUE2();
                UserData userData = Context.CurrentUser.Get();
                userData.Level.Set(level);
                userData.LastLevelUpSeen.Set(level);
            }
            PlayerPrefs.SetInt("FTUECompleted", 1);
            // The social coin step can be marked unlearned only on the skipped-tutorial path.
            if (!socialCoinsLearned)
            {
                ftueData.ResourceSocialCoinLearned.Set(false);
            }
        }
        else
        {
            PlayerPrefs.SetInt("FTUECompleted", 0);
        }
        
        // Saved with sync before ForceQuit so the reset state is written before Application.Quit
        // ends the app.
        Context.Save(true);

        ForceQuit();
    }

    private void UpdateEnergyNotification(int oldValue, int newValue)
    {
        // Any pending full-energy notification is cancelled first, so at or above the cap none
        // stays scheduled.
        SystemNotification.StopNotificationById(EnergyFullSystemNotifID);

        Datum<UserData> userDatum = mTaldavexContext.CurrentUser;
        RegeneratedInt energyObj = userDatum.Value.Energy;
        int regenCap = energyObj.RegenCap.Value;
        if (newValue >= regenCap)
        {
            return;
        }

        //we assume -> val < regenCap
        int missing = regenCap - newValue;

        int regenAmount = energyObj.RegenAmount.Value;
        long regenDelay = energyObj.RegenDelay.Value;

        // Counts whole regen steps, rounding up. Cap 10, energy 7 and RegenAmount 2 give missing 3
        // and ceil(1.5) = 2 steps. With a RegenDelay of 3,000,000,000 ticks (5 minutes), the
        // notification fires after 600 seconds.
        float missingTime = Mathf.Ceil((float)missing / (float)regenAmount);

        TimeSpan result = TimeSpan.FromTicks( (long)(missingTime * regenDelay) );

        double secondsUntilEnergyFull = result.TotalSeconds;

        SystemNotification.ScheduleSingleNotification(new SystemNotification.Notification(secondsUntilEnergyFull, LocalizationManager.GetLocal(EnergyFullLocalID), false, EnergyFullSystemNotifID, false, NotificationType.EnergyFull, true));
    }

    private static void ForceQuit()
    {
        Application.Quit();
    }

    private TimeSpan QueryDelta()
	{
        // Loaded lazily from PlayerPrefs as Base64 of the 8-byte tick count. When the key is
        // absent, Zero is returned without caching, so later calls check again.
        if ( !mHasDelta )
		{
			if (!PlayerPrefs.HasKey("TimeOffset"))
			{
                return TimeSpan.Zero;
			}

			byte[] data = Convert.FromBase64String(PlayerPrefs.GetString("TimeOffset"));

            mDelta = TimeSpan.FromTicks( BitConverter.ToInt64(data, 0) );
            mHasDelta = true;
		}

		return mDelta;
	}

    private void OnDeltaUpdated(TimeSpan newDelta)
	{
        // Stored in the same Base64 tick format that QueryDelta reads, and cached so the next
        // query skips PlayerPrefs.
        byte[] data = BitConverter.GetBytes(newDelta.Ticks);
        PlayerPrefs.SetString("TimeOffset", Convert.ToBase64String(data));
        mDelta = newDelta;
        mHasDelta = true;
    }
}
