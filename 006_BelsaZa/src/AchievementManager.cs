/*
 * Runs achievement and leaderboard tracking as a single Unity object that survives scene loads. It
 * forwards platform work to a backend chosen in Awake: Google Play Games on Android, a logging
 * backend in the editors and WebGL, and a do-nothing backend elsewhere. Callers must supply a
 * serializer through Init, and the achievement, family, leaderboard and reference dictionaries
 * through the Set methods, before reporting. Static report calls update, report and save a count
 * achievement; completion reaches OnAchievementCompleted through the AchievementCompleted event,
 * which saves the achievement and records its family for the banner flag. Resets end in
 * OnResetAchievementsFinished, which clears local achievements and leaderboards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnionAssets.FLE;
using AchievementsEntities;

public class AchievementManager : MonoBehaviour, IAchievementManager
{
	#region Events
	/// <summary>
	/// Raised when an achievement reaches completion; Init subscribes OnAchievementCompleted to it,
	/// so the manager marks and saves the achievement itself.
	/// </summary>
	public event Action<string> AchievementCompleted;
	public event Action OnAchievementQuestItemCompleted;
	/// <summary>
	/// Raised by LocalImpl after a delayed reset; Init subscribes OnResetAchievementsFinished,
	/// which clears the local state.
	/// </summary>
	public event Action ResetAchievementsFinished;
	public event Action<string> ResetAchievementsFailed;
	#endregion
	
	#region Properties
	public IAchievementSerializer Serializer { get; private set; }
			
	private static AchievementManager PrivateInstance { get { return _instance; } }
	
	/// <summary>
	/// Stays null until Awake has run Init on the first instance.
	/// </summary>
	public static IAchievementManager Instance { get { return PrivateInstance; } }
		
	/// <summary>
	/// Picks the backend from the running platform: Android gets Google Play Games, the macOS and
	/// Windows editors and WebGL get LocalImpl, and any other platform gets NullImpl, where every
	/// call does nothing and authentication reports false.
	/// </summary>
	private AchievementManagerImpl CreateImpl()
	{
		switch(Application.platform)
		{
			case RuntimePlatform.Android:
				return new GooglePlayGamesImpl();
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.WebGLPlayer:
				return new LocalImpl();
			default:
				return new NullImpl();
		}
	}

	/// <summary>
	/// Persisted through Serializer with a default of true. With the null serializer, LoadBool
	/// ignores that default and returns false, which keeps AuthenticatePlayerIfPossible from
	/// signing in.
	/// </summary>
	private bool UserWantsAchievements
	{
		get{ return Serializer.LoadBool("UserWantsAchievements", true);}
		set{ Serializer.SaveBool("UserWantsAchievements", value);}
	}

	#region Privates
	private Dictionary<string, Achievement> _achievements;
	private Dictionary<string, Leaderboard> _leaderboards;
	private Dictionary<string, AchievementsFamily> _achievementFamily;
	/// <summary>
	/// Maps each step achievement ID to its family ID; filled by SetAchievementReferences and used
	/// to tell whether a completed achievement belongs to a family.
	/// </summary>
	private readonly Dictionary<string, string> _achievementReferences = new Dictionary<string, string>();
	private AchievementManagerImpl impl;
	private static AchievementManager _instance;
	#endregion

	#endregion
	
	#region Implementation
	/// <summary>
	/// Reads the static flag that SaveLastAchievementFamily sets and SetBannerBeenShown clears;
	/// being static, it is shared by all instances.
	/// </summary>
	public static bool HasAchievementBeenCompleted()
	{
		return mHasAchievementBeenCompleted;
	}

	/// <summary>
	/// True as soon as any family can be claimed. The families dictionary must already be set, and
	/// the Facebook flag comes from the shared context with blocking turned off.
	/// </summary>
	public static bool ShouldAchievementBeenClaimed()
	{
		if (Instance == null) 
		{
			return false;	
		}

		var isFacebook = TaldavexSingleton.Context.IsFacebook;
		var achievements = Instance.GetAchievementFamilies().Values.ToList();
		foreach (AchievementsFamily family in achievements) 
		{
			var claimable = family.ShouldBeClaimed(isFacebook, blockIfNotFacebook: false);
			if (claimable) 
			{
				return true;
			}
		}

		return false;
	}

	public static void SetBannerBeenShown()
	{
		mHasAchievementBeenCompleted = false;
	}

	/// <summary>
	/// Returns an empty string when the achievement belongs to no family.
	/// </summary>
	public string GetFamilyOfAchievement(string id)
	{
		if (_achievementReferences.ContainsKey(id))
			return _achievementReferences[id];
		return string.Empty;
	}

	/// <summary>
	/// Must run before anything reads UserWantsAchievements. A null serializer is replaced by
	/// NullAchievementSerializer, which stores nothing and loads zero or false.
	/// </summary>
	public void Init(IAchievementSerializer serializer)
	{
		if (serializer == null) 
		{
			Serializer = new NullAchievementSerializer();
		} 
		else 
		{
			Serializer = serializer;
		}
	}
	
	/// <summary>
	/// Returns null both for an unknown ID and for an achievement of another type, since the cast
	/// uses as.
	/// </summary>
	public T Get<T>(string id) where T:Achievement
	{
		if(_achievements.ContainsKey(id))
			return _achievements[id] as T;
		return null;
	}
	
	public T GetAchievementFamily<T>(string id) where T:AchievementsFamily
	{
		if(_achievementFamily.ContainsKey(id))
			return _achievementFamily[id] as T;
		return null;
	}

	/// <summary>
	/// Marks only the first matching step that is still unclaimed, checking first, second, then
	/// third, and serializes the family even when nothing changed.
	/// </summary>
	public void SetFallbackStepToCompleted(AchievementsFamily family, string achievementName)
	{
		if (family.FirstStepAchievementName == achievementName && !family.FirstStepHasClaimed)
		{
			family.FirstStepHasClaimed = true;
		}
		else if (family.SecondStepAchievementName == achievementName && !family.SecondStepHasClaimed)
		{
			family.SecondStepHasClaimed = true;
		}
		else if (family.ThirdStepAchievementName == achievementName && !family.ThirdStepHasClaimed)
		{
			family.ThirdStepHasClaimed = true;
		}

		family.Serialize();
	}

	/// <summary>
	/// Returns false when no live instance exists, since Unity's bool conversion also treats a
	/// destroyed object as missing, or when the ID is not a CountAchievement.
	/// </summary>
	public static bool ReportCountAchievementById(string achievementID, int amount)
	{
		if( !_instance ) 
		{
			return false;	
		}
		return _instance.ReportCountAchievementByIdImpl( achievementID, amount );
	}
	
	/// <summary>
	/// Adds amount to the stored count, then reports and serializes the achievement; the Set
	/// variant below follows the same steps but replaces the count.
	/// </summary>
	bool ReportCountAchievementByIdImpl( string achievementID, int amount )
	{
		CountAchievement achievement = Get<CountAchievement>(achievementID);
		if( achievement == null )
		{
			Debug.LogError( "Achievement : " + achievementID + ", not found" );
			return false;
		}
		achievement.AddToCount( amount );
		achievement.ReportProgress();
		achievement.Serialize();
		return true;
	}
		
	public static bool ReportSetAchievementById(string achievementID, int amount)
	{
		if( !_instance ) 
		{
			return false;	
		}
		return _instance.ReportSetAchievementByIdImpl( achievementID, amount );
	}
	
	bool ReportSetAchievementByIdImpl( string achievementID, int amount )
	{
		CountAchievement achievement = Get<CountAchievement>(achievementID);
		if( achievement == null )
		{
			Debug.LogError( "Achievement : " + achievementID + ", not found" );
			return false;
		}
		achievement.SetCount(amount);
		achievement.ReportProgress();
		achievement.Serialize();
		return true;
	}

	/// <summary>
	/// Called by the Google backend at the end of every progress report; does nothing without an
	/// instance.
	/// </summary>
	static void ReportCompletedAchievement(string id)
	{
		if(!PrivateInstance)
		{
			return;
		}
		
		PrivateInstance.ReportCompletedAchievementImpl(id);
	}

	/// <summary>
	/// Fires AchievementCompleted only once progress reaches 100 or more and the achievement is not
	/// yet completed; an unknown id throws KeyNotFoundException. If the player is not
	/// authenticated, ShouldSync marks the achievement so ReportSyncIfNeeded pushes it to Google
	/// once achievements load.
	/// </summary>
	void ReportCompletedAchievementImpl(string id)
	{
		var achievement = PrivateInstance._achievements[id];

		if (!achievement.Completed && achievement.GetProgress() >= 100f)
		{
			if (AchievementCompleted != null)
				AchievementCompleted (id);
			
			if(!Instance.IsPlayerAuthenticated())
			{
				achievement.ShouldSync = true;
			}
		}
		
		Debug.Log("ReportCompletedAchievementImpl : " + id);
	}
	
	public Dictionary<string, AchievementsFamily> GetAchievementFamilies()
	{
		return _achievementFamily;
	}
	#endregion
	
	#region Initialization methods
	/// <summary>
	/// The Set methods keep the caller's dictionaries by reference; they must be called before any
	/// report, lookup or count, because those index the dictionaries directly.
	/// </summary>
	public void SetAchievements(Dictionary<string, Achievement> achievements)
	{
		_achievements = achievements;
	}

	public void SetAchievementFamilies(Dictionary<string, AchievementsFamily> achievementFamilies)
	{
		_achievementFamily = achievementFamilies;
	}

	public void SetLeaderboards(Dictionary<string, Leaderboard> leaderboards)
	{
		_leaderboards = leaderboards;
	}

	/// <summary>
	/// A later call overwrites the family of an achievement that is already mapped.
	/// </summary>
	public void SetAchievementReferences(string family, string firstAchievement, string secondAchievement, string thirdAchievement)
	{
		_achievementReferences[firstAchievement] = family;
		_achievementReferences[secondAchievement] = family;
		_achievementReferences[thirdAchievement] = family;
	}
	#endregion
	
	public void ReportProgress(string id, float progress)
	{
		impl.ReportProgress(this, id, progress);
	}
	
	/// <summary>
	/// Updates the local leaderboard first, then forwards its Score property rather than the raw
	/// argument; an unknown id throws KeyNotFoundException.
	/// </summary>
	public void ReportScore(string id, long score)
	{
		_leaderboards[id].ReportScore(score);
		impl.ReportScore(this, id, _leaderboards[id].Score);
	}
	
	/// <summary>
	/// Init the wrapped instance of the AchievementManager
	/// </summary>
	void Init()
	{
		// A second manager destroys its own GameObject and leaves impl null, so Awake skips the
		// backend for it. The first becomes the instance, subscribes its own handlers, creates the
		// backend and survives scene loads.
		if(_instance != null && _instance != this)
		{
			Destroy(gameObject);
		}
		else
		{
			_instance = this;
			AchievementCompleted += OnAchievementCompleted;
			ResetAchievementsFinished += OnResetAchievementsFinished;
			impl = CreateImpl();			
			DontDestroyOnLoad(gameObject);
		}
	}

	void Awake()
	{
		// Init runs first so that impl exists before the backend's Awake is called.
		Init ();
		if (impl != null)
		{
			impl.Awake(this);
		}
	}
	
	void Start()
	{
		impl.Start(this);
	}

	private static bool mHasAchievementBeenCompleted = false;

	/// <summary>
	/// Applies a fallback claim stored on the current user: it marks that step claimed on its
	/// family if one is found. It then clears the stored name and saves the context whether or not
	/// a family matched, so the same name is not applied again.
	/// </summary>
	public void CheckForFallbackReward()
	{
		var achievementName = TaldavexSingleton.Context.CurrentUser.Get().FallbackAchievementToSetClaimed.Get();

		if (string.IsNullOrEmpty(achievementName))
		{
			return;	
		}

		var family = Instance.GetFamilyOfAchievement(achievementName);
		var achievementFamily = Instance.GetAchievementFamily<AchievementsFamily>(family);

		if (achievementFamily != null)
		{
			Instance.SetFallbackStepToCompleted(achievementFamily, achievementName);
		}

		var context = TaldavexSingleton.Context;

		context.CurrentUser.Get().FallbackAchievementToSetClaimed.Set(string.Empty);
		context.Save(false);
	}
	
	void Update()
	{
		impl.Update(this);
	}
	
	void OnDestroy()
	{
		if (impl != null)
		{
			impl.OnDestroy(this);
		}
		
		// Removes the handlers added in Init; on a destroyed duplicate they were never added, and
		// removing an absent handler does nothing.
		AchievementCompleted -= OnAchievementCompleted;
		ResetAchievementsFinished -= OnResetAchievementsFinished;
	}

	
	/// <summary>
	/// Asks every achievement to report its progress; _achievements must already be set.
	/// </summary>
	public void Report()
	{
		TaldavexSingleton.Context.Logger.Verbose("Report progress...");
		foreach(Achievement achievement in _achievements.Values)
		{
			achievement.ReportProgress();
		}
	}
	
	public void ShowAchievements()
	{
		// An unsupported platform is only logged, and the call continues. When the player is not
		// authenticated, the wish to see achievements is saved and authentication is requested
		// instead; the leaderboard and reset methods below follow the same pattern.
		if(!impl.IsSupportedOnPlatform(this))
		{
			Debug.LogError("Tried to use ShowAchievements when not supported.");
		}
		
		if(impl.IsPlayerAuthenticated(this))
		{
			impl.ShowAchievements(this);
		}
		else
		{
			UserWantsAchievements = true;
			impl.AuthenticatePlayer(this);
		}
	}
	
	public void ShowDefaultLeaderboard()
	{
		if(!impl.IsSupportedOnPlatform(this))
		{
			Debug.LogError("Tried to use ShowDefaultLeaderboard when not supported.");
		}
		
		if(impl.IsPlayerAuthenticated(this))
		{
			impl.ShowDefaultLeaderboard(this);
		}
		else
		{
			UserWantsAchievements = true;
			impl.AuthenticatePlayer(this);
		}
	}
	
	public void ShowLeaderboard(string id)
	{
		if(!impl.IsSupportedOnPlatform(this))
		{
			Debug.LogError("Tried to use ShowLeaderboard when not supported.");
		}
		
		if(impl.IsPlayerAuthenticated(this))
		{
			// An unknown leaderboard id throws KeyNotFoundException, and only on this
			// authenticated path.
			impl.ShowLeaderboard(this, _leaderboards[id]);
		}
		else
		{
			UserWantsAchievements = true;
			impl.AuthenticatePlayer(this);
		}
	}
	
	public void ResetAchievements()
	{
		if(!impl.IsSupportedOnPlatform(this))
		{
			Debug.LogError("Tried to use ResetAchievements when not supported.");
		}
		
		if(impl.IsPlayerAuthenticated(this))
		{
			impl.ResetAchievements(this);
		}
		else
		{
			UserWantsAchievements = true;
			impl.AuthenticatePlayer(this);
		}
	}
	
	
	public bool IsPlayerAuthenticated()
	{
		return impl.IsPlayerAuthenticated(this);
	}
	
	
	public bool IsSupportedOnPlatform()
	{
		return impl.IsSupportedOnPlatform(this);
	}
	
	/// <summary>
	/// Authenticates only when the platform is supported, the stored preference is true and the
	/// player is not signed in yet.
	/// </summary>
	public void AuthenticatePlayerIfPossible()
	{
		if(impl.IsSupportedOnPlatform(this) && UserWantsAchievements && !impl.IsPlayerAuthenticated(this))
		{
			impl.AuthenticatePlayer(this);
		}
	}
	
	/// <summary>
	/// Handler for AchievementCompleted: marks and saves the achievement. For family steps only, it
	/// then records the family as the user's last completed one and raises
	/// OnAchievementQuestItemCompleted.
	/// </summary>
	public void OnAchievementCompleted(string id)
	{
		Debug.Log("Achievement Completed : " + id);
		_achievements[id].Completed = true;
		_achievements[id].Serialize();
		if (_achievementReferences.ContainsKey(id))
		{
			SaveLastAchievementFamily(id);
			
			if(OnAchievementQuestItemCompleted != null)
			{
				OnAchievementQuestItemCompleted();
			}
		}
	}

	/// <summary>
	/// Sets the static banner flag that HasAchievementBeenCompleted reads and stores the step's
	/// family ID on the current user.
	/// </summary>
	void SaveLastAchievementFamily(string id)
	{
		mHasAchievementBeenCompleted = true;
		TaldavexSingleton.Context.CurrentUser.Get().LastAchievementCompleted.Set(_achievementReferences[id]);
		Debug.Log(_achievementReferences[id]);
	}

	/// <summary>
	/// Clears every local achievement and, if leaderboards were set, every leaderboard; it runs
	/// after a backend reset and from ResetLocalAchievements.
	/// </summary>
	public void OnResetAchievementsFinished()
	{
		foreach(var achievementData in _achievements)
		{
			Achievement achievement = achievementData.Value;
			achievement.Reset();
			achievement.Completed = false;
			achievement.Shown = false;
			achievement.SaveToProfile();
		}
		
		if(_leaderboards != null)
		{
			foreach(var leaderboardData in _leaderboards)
			{
				Leaderboard leaderboard = leaderboardData.Value;
				leaderboard.Reset();
			}
		}
	}

	/// <summary>
	/// Resets local data without calling the backend's reset, then turns the preference back on and
	/// tries to sign in.
	/// </summary>
	public void ResetLocalAchievements ()
	{
		OnResetAchievementsFinished();
		UserWantsAchievements = true;
		AuthenticatePlayerIfPossible();
	}

	public int CompletedAchievementsCount
	{
		get
		{
			int count = 0;
			foreach(var achievementData in _achievements)
			{
				if(achievementData.Value.Completed)
				{
					++count;
				}
			}
			
			return count;		
		}
	}

	/// <summary>
	/// Counts claimed steps per family from the highest claimed step only: a family with first and
	/// second claimed adds 2, one with only the third claimed adds 3, and one with nothing claimed
	/// adds 0.
	/// </summary>
	public int CompletedLocalAchievementsCount
	{
		get
		{
			var count = 0;
			foreach (var achievementFamilyData in _achievementFamily)
			{
				if (achievementFamilyData.Value.ThirdStepHasClaimed)
				{
					count += 3;
					continue;
				}

				if (achievementFamilyData.Value.SecondStepHasClaimed)
				{
					count += 2;
					continue;
				}

				if (achievementFamilyData.Value.FirstStepHasClaimed)
				{
					count += 1;
					continue;
				}
			}

			return count;
		}
	}

	/// <summary>
	/// Backend for unlisted platforms; it reports not supported and never authenticated, so the
	/// Show calls take the authenticate path, which also does nothing.
	/// </summary>
	private class NullImpl : AchievementManagerImpl
	{
		public void Awake(AchievementManager sender){}
		public void Start(AchievementManager sender){}
		public void Update(AchievementManager sender){}
		public void OnDestroy(AchievementManager sender){}
		public void ReportProgress(AchievementManager sender, string id, float progress){}
		public void ReportScore(AchievementManager sender, string id, long score){}
		public void ShowAchievements(AchievementManager sender){}
		public void ShowDefaultLeaderboard(AchievementManager sender){}
		public void ShowLeaderboard(AchievementManager sender, Leaderboard leaderboard){}
		public bool IsSupportedOnPlatform(AchievementManager sender){return false;}
		public bool IsPlayerAuthenticated(AchievementManager sender){return false;}
		public void AuthenticatePlayer(AchievementManager sender){}		
		public void ResetAchievements(AchievementManager sender){}
	}
	
	/// <summary>
	/// Stores nothing, and its load methods ignore defaultValue and return zero or false.
	/// </summary>
	private class NullAchievementSerializer : IAchievementSerializer
	{
		public void SaveInt(string ID, int value){}
		
		public int LoadInt(string ID, int defaultValue)
		{
			return 0;
		}
		
		public void SaveFloat(string ID, float value){}
		
		public float LoadFloat(string ID, float defaultValue)
		{
			return 0;
		}
		
		public void SaveBool(string ID, bool value){}
		
		public bool LoadBool(string ID, bool defaultValue)
		{
			return false;
		}

		public void SaveLong(string ID, long value){}
		
		public long LoadLong(string ID, long defaultValue)
		{
			return 0;
		}
		
		public void DeleteKey(string ID){}
	}

	/// <summary>
	/// Google Play Games backend: maps local IDs through AchievementGPGHelper and turns local
	/// progress into Google increments or unlocks.
	/// </summary>
	private class GooglePlayGamesImpl : AchievementManagerImpl
	{
		#region Classes
		/// <summary>
		/// Snapshot of one report: the local ID, the progress to push, the Google achievement type
		/// and whether the local achievement was reset.
		/// </summary>
		private class TempAchievement
		{
			public TempAchievement(string identifier, float progress, GPAchievementType type)
				: this(identifier, progress, type, false)
			{ }

			public TempAchievement(string identifier, float progress, GPAchievementType type, bool reset)
			{
				Identifier = identifier;
				Progress = progress;
				Type = type;
				HasBeenReset = reset;
			}
			public string Identifier { get; private set; }
			public float Progress { get; private set; }
			public GPAchievementType Type { get; private set; }
			public bool HasBeenReset { get; private set; }
		}
		#endregion

		#region Members
		private AchievementGPGHelper mConfigHelper;
		private bool mFirstLogin = true;
		#endregion
		
		#region Public
		/// <summary>
		/// Listens for the loaded achievement list so a first sync can run, and builds the ID
		/// mapping that every later lookup needs.
		/// </summary>
		public void Awake(AchievementManager sender)
		{
			SA_Singleton<GooglePlayManager>.instance.addEventListener("achievements_loaded", OnAchievementsLoaded);
			mConfigHelper = new AchievementGPGHelper ();
			mConfigHelper.Initialize();
		}
		
		public void Start(AchievementManager sender)
		{
		}
		
		public void Update(AchievementManager sender)
		{
		}
		
		public void OnDestroy(AchievementManager sender)
		{
		}
		#endregion

		/// <summary>
		/// Pushes progress only when the player is authenticated, the achievement is not completed
		/// and ShouldReportProgress allows it. Every path ends in ReportCompletedAchievement, so
		/// completion is still raised locally when the mapping or Google entry is missing or Google
		/// is already ahead. Google's steps are scaled back to local units first: with DivideBy
		/// 1000 and currentSteps 3, completedSteps is 3000, so a local progress of 2500 is not
		/// pushed.
		/// </summary>
		public void ReportProgress(AchievementManager sender, string id, float progress)
		{
			Achievement achievement = AchievementManager.PrivateInstance._achievements[id];
			if(AchievementManager.Instance.IsPlayerAuthenticated() && !achievement.Completed && achievement.ShouldReportProgress)
			{
				if(!mConfigHelper.ContainsLocalId(achievement.ID))
				{
					Debug.LogError("AchievementManger : Achievement not found in google mapping : " + achievement.ID);
					AchievementManager.ReportCompletedAchievement(id);
					return;
				}
				var config = mConfigHelper.GetConfigFromLocalId(achievement.ID);
				int completedSteps = 0;
				GPAchievement googleAchievement = GetGoogleAchievementFromLocalId(id);
				if(googleAchievement != null)
				{
					completedSteps = googleAchievement.currentSteps * config.DivideBy;
				}
				else
				{
					Debug.LogError("Local achievement not found on google : " + id);
					AchievementManager.ReportCompletedAchievement(id);
					return;
				}
				
				if(completedSteps > progress)
				{
					//Achievement already further on google, nothing to report
					AchievementManager.ReportCompletedAchievement(id);
					return;
				}
				
				// HasBeenReset is passed along and then cleared, so only the first report after a
				// reset treats Google as starting from zero.
				ProcessAchievement(new TempAchievement(id, progress, googleAchievement.type, achievement.HasBeenReset));
				achievement.HasBeenReset = false;
			}
			AchievementManager.ReportCompletedAchievement(id);
		}
		
		/// <summary>
		/// Returns early if the ID has no mapping or an empty Google ID. Incremental achievements
		/// send the difference in Google steps, and other types are unlocked once progress is above
		/// 0.
		/// </summary>
		void ProcessAchievement(TempAchievement achievementBeingProcessed)
		{
			var id = achievementBeingProcessed.Identifier;
			if(!mConfigHelper.ContainsLocalId(id)){
				
				
				Debug.LogError("AchievementManger : Achievement not found in google mapping : " + id + ", processing next achievement...");
				return;
			}

			var config = mConfigHelper.GetConfigFromLocalId(id);
			if(string.IsNullOrEmpty(config.GoogleId))
			{
				Debug.LogError("AchievementManager : Null value when trying to report an achievement");
				return;	
			}
			
			if(achievementBeingProcessed.Type == GPAchievementType.TYPE_INCREMENTAL)
			{
				int completedSteps = 0;
				//We need to do that because google wants the number of step to add, instead of the total number of steps reached.
				if (!achievementBeingProcessed.HasBeenReset)
				{
					GPAchievement googleAchievement = GetGoogleAchievementFromLocalId(id);
					completedSteps = googleAchievement.currentSteps * config.DivideBy;
				}
				
				// Example with DivideBy 1000: progress 2500 and currentSteps 1 give completedSteps
				// 1000 and stepsToAdd 1500, so one step is reported and integer division drops the
				// remaining 500.
				var stepsToAdd = (int)achievementBeingProcessed.Progress - completedSteps;
				
				var numStepsToReport = stepsToAdd/ config.DivideBy;
				// After a reset, at least one step is sent even when the computed difference is
				// zero or negative.
				if(numStepsToReport <= 0 && achievementBeingProcessed.HasBeenReset)
				{
					numStepsToReport = 1;
				}
				if( numStepsToReport > 0 )
				{
					SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById(config.GoogleId, numStepsToReport);
				}
			}
			else if(achievementBeingProcessed.Progress > 0)
			{
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(config.GoogleId);
			}
		}

		public void ReportScore(AchievementManager sender, string id, long score)
		{
		}
		
		public void ShowAchievements(AchievementManager sender)
		{
			SA_Singleton<GooglePlayManager>.instance.ShowAchievementsUI();
		}
		
		public void ShowDefaultLeaderboard(AchievementManager sender)
		{
		}
		
		public void ShowLeaderboard(AchievementManager sender, Leaderboard leaderboard)
		{
		}
		
		public bool IsSupportedOnPlatform(AchievementManager sender)
		{
			return true;
		}
		
		public bool IsPlayerAuthenticated(AchievementManager sender)
		{
			return CoreEngine.Social.SocialController.IsLoggedIn(CoreEngine.Social.SocialNetwork.GooglePlayGames);
		}
		
		public void AuthenticatePlayer(AchievementManager sender)
		{
		}
		
		public void ResetAchievements(AchievementManager sender)
		{
			SA_Singleton<GooglePlayManager>.instance.ResetAllAchievements();
		}
		
		/// <summary>
		/// Removes itself, so it handles the first load only; mFirstLogin also guards the sync.
		/// </summary>
		private void OnAchievementsLoaded(CEvent e)
		{
			SA_Singleton<GooglePlayManager>.instance.removeEventListener("achievements_loaded", OnAchievementsLoaded);
			//When a player logins on a new device, he might want to claim achievements he already reached on another device
			if(mFirstLogin)
			{
				ReportSyncIfNeeded();
				mFirstLogin = false;
			}
		}
		
		/// <summary>
		/// Pushes each local achievement flagged ShouldSync, using its progress from
		/// GetProgress(false); achievements without a Google entry or mapping are skipped.
		/// </summary>
		private void ReportSyncIfNeeded()
		{
			foreach(var achievementData in AchievementManager.PrivateInstance._achievements)
			{
					var localAchievement = achievementData.Value;
					var progress = localAchievement.GetProgress(false);
					
					var googleAchievement = GetGoogleAchievementFromLocalId(localAchievement.ID);
					if(googleAchievement == null)
					{
						Debug.LogError("GoogleAchievement not found : " + localAchievement.ID);
						continue;
					}
					
					if(!mConfigHelper.ContainsLocalId(localAchievement.ID))
					{
						Debug.LogError("AchievementManger : Achievement not found in google mapping : " + localAchievement.ID);
						continue;
					}
					
					if (localAchievement.ShouldSync)
					{
						ProcessAchievement(new TempAchievement(localAchievement.ID, progress, googleAchievement.type));
					}
			}
		}
		
		/// <summary>
		/// Returns null when the local ID has no mapping or the plugin's loaded achievements lack
		/// the Google ID, since TryGetValue then leaves res null.
		/// </summary>
		public GPAchievement GetGoogleAchievementFromLocalId(string id)
		{
			if(mConfigHelper.ContainsLocalId(id)){
				var achievementId = mConfigHelper.GetConfigFromLocalId(id).GoogleId;
				GPAchievement res;
				SA_Singleton<GooglePlayManager>.instance.achievements.TryGetValue(achievementId, out res);
				return res;
			}
			return null;
		}
	}

	/// <summary>
	/// Editor and WebGL backend: always supported and authenticated, it only logs, and completion
	/// and reset go through the manager's own events.
	/// </summary>
	private class LocalImpl : AchievementManagerImpl
	{
		public void Awake(AchievementManager sender){}
		public void Start(AchievementManager sender){}
		public void Update(AchievementManager sender){}
		public void OnDestroy(AchievementManager sender){}
		
		/// <summary>
		/// Raises completion only when progress is exactly 100, while
		/// ReportCompletedAchievementImpl accepts 100 or more.
		/// </summary>
		public void ReportProgress(AchievementManager sender, string id, float progress)
		{
			Achievement achievement = sender._achievements[id];
			if(progress == 100f && !achievement.Completed && sender.AchievementCompleted!= null)
			{
				sender.AchievementCompleted(id);
			}
		}
		
		public void ReportScore(AchievementManager sender, string id, long score){}
		
		public void ShowAchievements(AchievementManager sender)
		{
			foreach(var achievementData in sender._achievements)
			{
				Achievement achievement = achievementData.Value;
				Debug.Log(achievement.ID + ": " + achievement.GetProgress(false) + " Visible: " + achievement.Visible);
			}
		}
		
		/// <summary>
		/// Shows only the first leaderboard in dictionary order and returns; with an empty
		/// dictionary it does nothing.
		/// </summary>
		public void ShowDefaultLeaderboard(AchievementManager sender)
		{
			foreach(var leaderboardData in sender._leaderboards)
			{
				leaderboardData.Value.Show();
				return;
			}
			
		}
		
		public void ShowLeaderboard(AchievementManager sender, Leaderboard leaderboard)
		{
			Debug.Log("Score:" + leaderboard.Score);
		}
		
		public bool IsSupportedOnPlatform(AchievementManager sender)
		{
			return true;
		}
		
		public bool IsPlayerAuthenticated(AchievementManager sender)
		{
			return true;
		}
		
		public void AuthenticatePlayer(AchievementManager sender)
		{
		}
		
		/// <summary>
		/// Raises ResetAchievementsFinished after the delay given to DelayedAction;
		/// OnResetAchievementsFinished, subscribed in Init, then clears the local data.
		/// </summary>
		public void ResetAchievements(AchievementManager sender)
		{
			sender.DelayedAction( () =>
			                     {
				sender.ResetAchievementsFinished();
			}, 1);
		}
	}

	/// <summary>
	/// Backend contract; every method receives the manager, so backends can reach its private
	/// dictionaries and events.
	/// </summary>
	private interface AchievementManagerImpl
	{
		void Awake(AchievementManager sender);
		void Start(AchievementManager sender);
		void Update(AchievementManager sender);
		void OnDestroy(AchievementManager sender);
		void ReportProgress(AchievementManager sender, string id, float progress);
		void ReportScore(AchievementManager sender, string id, long score);
		void ShowAchievements(AchievementManager sender);
		void ShowDefaultLeaderboard(AchievementManager sender);
		void ShowLeaderboard(AchievementManager sender, Leaderboard leaderboard);
		bool IsSupportedOnPlatform(AchievementManager sender);
		bool IsPlayerAuthenticated(AchievementManager sender);
		void AuthenticatePlayer(AchievementManager sender);
		void ResetAchievements(AchievementManager sender);
	}
}
