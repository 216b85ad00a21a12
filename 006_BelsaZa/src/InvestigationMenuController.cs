using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ArticyEngine;
using ArticyEngine.Structures;
using BelsaZa;
using CANDLELIGHT;
using CoreEngine.Loader;
using CoreEngine.Social;
using DarkTonic.MasterAudio;
using DexterUtils;
using TaldavexDexter;
using Taldavex.Json;
using Taldavex.Promise;
using Swrve;
using UnityEngine;

/// <summary>
/// Implements several controller interfaces so that views, tutorials and resource animations can
/// call back into this component; most of its state only exists after PopulateContent has resolved.
/// </summary>
public class InvestigationMenuController : MonoBehaviour, IDisposable, IResourceTranslationController, IInvestigationMenuController, ITodoController, ITutorialSceneController
{
    /// <summary>
    /// Assigned to NavigationController.CurrentLocation in Start.
    /// </summary>
    private const string CaseSceneLocation = "CaseScene";
    /// <summary>
    /// OpenInviteFriendsIfNeeded uses a strict comparison, so energy of 19 opens the invite popup
    /// and 20 does not; the same value is also the argument of the starter-pack cheat action.
    /// </summary>
    private const int EnergyLowThresold = 20;
    /// <summary>
    /// MasterCase checks for equality, so only a cached star total of exactly 45 marks the case as
    /// mastered.
    /// </summary>
    private const int StarTotalPerCase = 45;

    [SerializeField]
    private GameObject mTutorialBoxContainer;
    
    [SerializeField]
    private GameObject mCrimeSceneContainer;

    [SerializeField]
    private GameObject mToDoContainer;

    [SerializeField]
    private GameObject mBottomMenuContainer;

    [SerializeField]
    private GameObject mResourcesContainer;

    [SerializeField]
    private GameObject mOptionButtonContainer;

    [SerializeField]
    private GameObject mHaloMaskContainer;

    [SerializeField]
    private GameObject mAchievementsBannerContainer;

    [SerializeField]
    private Baker mBaker = null;

    private Action mOnStartPressed = () => { };
    /// <summary>
    /// Used by StarsToGet: with 8 scene names, the case can hold 8 × 5 = 40 stars.
    /// </summary>
    private int mStarPerHo = 5;
    private bool achievementCompleted = true;
    /// <summary>
    /// Set from GetHoNames, which adds an extra "_exotic" name for each exotic scene, so exotic
    /// variants count as separate scenes here.
    /// </summary>
    private int mTotalHo;
    /// <summary>
    /// Replaced by CreateTasksList with the full task list; set to null by Dispose.
    /// </summary>
    private List<TaskData> TaskDataList = new List<TaskData>();
    /// <summary>
    /// Null means no tutorial is pending. It is filled by CreateTasksPanel or LowEnergyTriggers,
    /// and while it is non-null, SendOneInApp and LowEnergyTriggers do nothing.
    /// </summary>
    private IList<TutorialData> mTutorialsToPlay;
    /// <summary>
    /// Set by MasterCase when loading ends, so that SendOneInApp sends the mastered event before
    /// any other in-app message.
    /// </summary>
    private bool mDidMaster;
    /// <summary>
    /// Computed in PopulateContent. When true, the screen waits for OnLevelUpEnded exactly as it
    /// would for a pending level-up popup, because the progress panel is expected to award enough
    /// XP for a level.
    /// </summary>
    private bool mWillGainLevelOnProgressPanel;

    public event Action OnLevelUpEnded = () => { };

    public bool HasUserTouchedScene
    {
        get { return mHasUserTouchedScene; }
        set { mHasUserTouchedScene = value; }
    }
    public GameObject TutorialBoxContainer { get { return mTutorialBoxContainer; } }
    public GameObject CrimeSceneContainer { get { return mCrimeSceneContainer; } }
    public GameObject ToDoContainer { get { return mToDoContainer; } }
    public GameObject BottomMenuContainer { get { return mBottomMenuContainer; } }
    public GameObject ResourcesContainer { get { return mResourcesContainer; } }
    public GameObject OptionButtonContainer { get { return mOptionButtonContainer; } }
    public GameObject HaloMaskContainer { get { return mHaloMaskContainer; } }
    public bool LevelUpNeeded { get { return User.LevelUpNeeded; } }

    private CaseProgressType mProgressType;
    private bool mIsPanelLocked;
    private bool mHasUserTouchedScene;
    private CrimeSceneView mCrimeSceneView;
    private TodoView mTodoView;
    private InvestigationBottomMenuView mBottomMenuView;
    private ResourcesView mResourcesView;
    private CaseProgressPanelView mProgressPanelView;
    private CrimeSceneModel mCrimeSceneModel;
    private TodoModel mTodoModel;
    private ResourcesModel mResourcesModel;
    private bool mPopUpLock;
	public CrimeSceneView CrimeSceneView { get { return mCrimeSceneView; } }
	public TodoView TodoView { get { return mTodoView; } }
	public ResourcesView ResourcesView { get { return mResourcesView; } }
	/// <summary>
	/// Static, so it is shared across instances; Start and the market close callback in
	/// OpenMarketOnResource both reset it to false.
	/// </summary>
	public static bool RessourceIsOpen { get; set;}

	/// <summary>
	/// Set by OnResourceClicked so a second tap cannot open another market while one is open;
	/// UnlockAllButtons clears it.
	/// </summary>
	public bool PopUpLock
	{
		get{ return mPopUpLock; }
		set{ mPopUpLock = value; }
	}

    private List<HiddenObjectSceneData> hiddenObjects;

    /// <summary>
    /// All four conditions must hold: the game-system screen has not been seen, the FTUE is
    /// completed, the current case has 0 stars left to collect, and at least 1 star has been earned
    /// in it.
    /// </summary>
    private bool CanDisplayGameSystem
    {
        get
        {
            return !FTUEUtils.FTUEData.GameSystemSeen.Get() &&
                FTUEUtils.IsFtueCompleted &&
                User.GetCaseData(User.CurrentCase.Get()).StarsLeft.Get() == 0 &&
                User.GetCaseData(User.CurrentCase.Get()).CachedStarsTotal.Get() >= 1;
        }
    }

    private SaveData.UserData mUser;

    /// <summary>
    /// Lazily fetches the current user on first read; Start also assigns it explicitly.
    /// </summary>
    private SaveData.UserData User
    {
        get
        {
            if (mUser == null)
            {
                mUser = TaldavexSingleton.Context.CurrentUser.Get();
            }
            return mUser;
        }
        set
        {
            mUser = value;
        }
    }

    /// <summary>
    /// Kept so that Dispose can stop the feedback coroutine.
    /// </summary>
    private IEnumerator mStartNextStepFeedbackSequenceCoroutine;
    
    public void Start()
    {
        // Reloads the happy-hour items before anything on this screen reads them.
        SwrveConfig.Get<HappyHoursConfig>().ReloadHappyHoursItems();
        NavigationController.CurrentLocation = CaseSceneLocation;

        // Routes market-open requests from outside this screen to OpenMarketOnResource; OnDestroy
        // clears this callback.
        MarketListenerHelper.SetOpenMarketCallback(OpenMarketOnResource);

        FenteRaAnalytics.LogEvent("Menus;Open;Investigation");

        // Debug toggle; OnDestroy removes it under the same key.
        CheatMenu.AddToggle("Use6ButtonsUI", "Use 6 Buttons UI", KeyCode.U, 
        	() => ScreenProfileHelper.Use6Buttons, value => ScreenProfileHelper.Use6Buttons = value);

        User = TaldavexSingleton.Context.CurrentUser.Get();
        RessourceIsOpen = false;
    }

    /// <summary>
    /// Undoes what Start registered, then releases everything through Dispose.
    /// </summary>
    public void OnDestroy()
    {
        MarketListenerHelper.ClearOpenMarketCallback();

        FenteRaAnalytics.LogEvent("Menus;Close;Investigation");

        CheatMenu.RemoveItem("Use6ButtonsUI");
        Dispose();
    }

    /// <summary>
    /// Releases every view and model and detaches events. Each step checks for null, because
    /// Populate may not have finished, or may have skipped content creation after an auto-played
    /// fragment.
    /// </summary>
    public void Dispose()
    {
        UnregisterOnDeselectCallbacks();
        mOnStartPressed = null;
        mTutorialsToPlay = null;
        TaskDataList = null;
        if (hiddenObjects != null)
        {
            hiddenObjects.Clear();
            hiddenObjects = null;
        }

        if (mCrimeSceneView != null)
        {
            mCrimeSceneView.Dispose();
            mCrimeSceneView = null;
        }

        if (mCrimeSceneModel != null)
        {
            mCrimeSceneModel.Dispose();
            mCrimeSceneModel = null;
        }

        if (mTodoView != null)
        {
            mTodoView.Dispose();
            mTodoView = null;
        }
        if (mTodoModel != null)
        {
            mTodoModel.Dispose();
            mTodoModel = null;
        }

        if (mResourcesView != null)
        {
            mResourcesView.Dispose();
            mResourcesView = null;
        }
        if (mResourcesModel != null)
        {
            mResourcesModel.Dispose();
            mResourcesModel = null;
        }

        if (mBottomMenuView != null)
        {
            mBottomMenuView.Dispose();
            mBottomMenuView = null;
        }

        if (mProgressPanelView != null)
        {
            mProgressPanelView.Dispose();
            mProgressPanelView = null;
        }

        if (mStartNextStepFeedbackSequenceCoroutine != null)
        {
            StopCoroutine(mStartNextStepFeedbackSequenceCoroutine);
        }
        
        mStartNextStepFeedbackSequenceCoroutine = null;
        // Drops every remaining subscriber, including the self-removing tutorial handler.
        OnLevelUpEnded = null;
        // Also removed in OnLoadingEnd; the extra removal covers a screen destroyed before the
        // fade ended.
        LoadingController.EndFadeEvent -= OnLoadingEnd;
    }

    /// <summary>
    /// Maximum stars minus stars already earned. Example: 8 scene names × 5 = 40, minus a stored
    /// total of 27, gives 13. The name list is passed lazily so the user data can compute the total
    /// from the scene names.
    /// </summary>
    public int StarsToGet()
    {
        return mTotalHo * mStarPerHo - User.GetCaseDataStarsTotal(NavigationController.CurrentCase, () => GetHoNames(hiddenObjects)).Get();
    }

    /// <summary>
    /// Always opens the energy tab. When it closes, it runs the caller's callback and then
    /// re-enables the thumbnail start buttons.
    /// </summary>
    private void OpenMarket(Action callbackOnclosePopup)
    {
        MarketController.OpenMarket(ResourceType.Energy, () =>
        {
            callbackOnclosePopup();
            UnlockAllButtons();
        }, this);
    }

    /// <summary>
    /// Chooses the popup by the missing resource. Stars get the lack-resource popup, social coins
    /// get the same popup with an invite-friends action, cash opens the cash market, and every
    /// other type opens the energy market.
    /// </summary>
    public void OpenLackingResourcePopup(ResourceType resourceType, Action callbackOnclosePopup)
    {
        if (resourceType == ResourceType.Star)
        {
            // Delegate combination runs the caller's callback first and then the invite check.
            callbackOnclosePopup += OpenInviteFriendsIfNeeded;
            GUILoaderUtils.LoadLackResource(resourceType, callbackOnclosePopup);
        }
        else if (resourceType == ResourceType.SocialCoins)
        {
            GUILoaderUtils.LoadLackResource(resourceType, callbackOnclosePopup, () => { GUILoaderUtils.LoadInviteFriend(null, null, false); });
        }
        else if (resourceType == ResourceType.Cash)
        {
            // OpenMarketOnResource already runs the invite check, so it is not appended here.
            OpenMarketOnResource(ResourceType.Cash, callbackOnclosePopup);
        }
        else
        {
            callbackOnclosePopup += OpenInviteFriendsIfNeeded;
            OpenMarket(callbackOnclosePopup);
        }
    }

    /// <summary>
    /// Entry point for building the screen. When a fragment auto-plays, content creation is skipped
    /// and only the post-load steps run.
    /// </summary>
    public void Populate()
    {
        NavigationController.CheckForAutoPlayedFragment().Then(isAutoPlay =>
            {
                if (!isAutoPlay)
                {
                    // The ad only shows when returning from a hidden-object scene after the FTUE,
                    // when the ad feature is on and a cached ad is ready; KeepPopulating then runs
                    // as the ad's callback.
                    if (NavigationController.PreviousMainScene == Scenes.HiddenObjectScene && FTUEUtils.IsFtueCompleted && InterstitialAdManager.DisplayAdAfterHO && InterstitialAdManager.IsCachedAdReady("HO_Completed"))
                    {
                        InterstitialAdManager.AttemptDisplayAd(KeepPopulating, "HO_Completed");
                    }
                    else
                    {
                        KeepPopulating();
                    }
                }
                else
                {
                    AfterPopulating().Done();
                }
            }).Done();
    }

    /// <summary>
    /// Builds the content, bakes after the views exist, waits for the loading promise to finish,
    /// and then runs AfterPopulating.
    /// </summary>
    private void KeepPopulating()
    {
        MarketController.StartPreloadMarket();
        // Caches the next ad while the player is on this screen.
        InterstitialAdManager.CacheAd("HO_Completed");
        // Marks this screen as the previous one, so a later Populate without a hidden-object visit
        // in between does not show the ad again.
        NavigationController.PreviousMainScene = Scenes.CaseScene;

        PopulateContent().Then(() =>
            {
                mBaker.Bake();
            }).ThenAsync(LoadingController.EndPromise).ThenAsync(AfterPopulating).Done();
    }

    /// <summary>
    /// Post-load work shared by both Populate paths. It saves the case progression, clears the flow
    /// context and defers the crime-scene intro until any level-up has finished.
    /// </summary>
    private IPromise AfterPopulating()
    {
        QuestController.ForceQuestUpdate();
        SaveProgression();
        CaseFlowContext.Clear();

        if (mTodoView != null)
        {
            mTodoView.OnLoadingComplete();
        }

        if (mCrimeSceneView != null)
        {
            // Subscribes instead of calling directly, so the thumbnails and deal popup wait until
            // ShowLevelUp raises OnLevelUpEnded.
            if (LevelUpNeeded || mWillGainLevelOnProgressPanel)
            {
                OnLevelUpEnded += CrimeSceneViewLevelUpEnded;
            }
            else
            {
                CrimeSceneViewLevelUpEnded();
            }
        }
        return Deferred<object>.Success(null);
    }

    /// <summary>
    /// Initialises the dynamic conversion system, shows the limited-time offer once per deal, and
    /// reaches OnConversionDealEnd whether or not the offer was shown.
    /// </summary>
    private void CrimeSceneViewLevelUpEnded()
    {
        SaveData.DynamicConversionData dynamicConversionData = TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData();

        StateMachine.DynamicConversionSystem.Init();

        // To show LimitedTimeOfferPopup
        if (StateMachine.DynamicConversionSystem.HasDealAvailable && !dynamicConversionData.CurrentDealSeen.Get())
        {
            StateMachine.DynamicConversionSystem.ShowLimitedTimeOfferPopup(OnConversionDealEnd,
                                                                           () => { });
        }
        else
        {
            OnConversionDealEnd();
        }
    }

    private void OnConversionDealEnd()
    {
        // Sends at most one in-app message, then plays the thumbnail animation that readies the
        // crime scene.
        SendOneInApp();
        mCrimeSceneView.PlayThumbnailAnimAndReady();
    }

	/// <summary>
	/// Sends only the first matching message, in this order: case mastered, finished case,
	/// rate-my-experience, game-system screen, starter pack, and the generic investigation-open
	/// event.
	/// </summary>
	private void SendOneInApp()
	{
		// A pending tutorial takes priority over any in-app message.
		if(mTutorialsToPlay != null)
			return;

		bool isReceptionReady = BaseListenerHelper.IsReadyForReception();
		// Reception readiness is read before this flag is set, so the flag affects only later
		// checks.
		BaseListenerHelper.IsInvestigationMenuActionReady = true;

		// Requires full network status and no other popup open.
		if(isReceptionReady && NetworkStatusWatcher.NetworkStatus == NetworkStatusWatcher.Status.Full && !GUIManager.HasOpenedPopup)
        {
            BaseListenerHelper.ResetCallback();
            
            if(mDidMaster)
            {
                SwrveWrapper.SendIAMEvent(string.Format("Cases;{0};Mastered", NavigationController.CurrentCaseLogName), false);
            }
            else if (!string.IsNullOrEmpty(NavigationController.FinishedCase))
            {
                SwrveWrapper.SendIAMEvent(NavigationController.FinishedCase, false);
                // Cleared so the finished-case event is sent only once.
                NavigationController.FinishedCase = string.Empty;
            }
            else if (RateMyExperienceModel.CanLaunchRateMyExperienceInApp())
            {
                RateMyExperienceModel.LaunchRateMyExperienceInApp();
            }
            else if (CanDisplayGameSystem)
            {
                GUIManager.ShowUI<GameSystemView>(new GUIManager.ShowDescription()
                {
                    model = new GameSystemModel(),
		            onClose = () =>
		            {
		                // Marks the screen as seen only when it is closed, so CanDisplayGameSystem
		                // turns false.
		                FTUEUtils.FTUEData.GameSystemSeen.Set(true);
		            },
		            showModal = true,
                }).Done();
            }
            else if (StarterPackBundlePackConfig.CanSendStarterPackFirstInapp())
            {
                StarterPackBundlePackConfig.LaunchStarterPackFirstInapp();
            }
            else
            {
                SwrveWrapper.SendIAMEvent("Open;Investigation", false);
            }
		}
	}

    private IPromise PopulateContent()
    {
        // Reset so that nothing reads a stale scene list before the new load finishes.
        hiddenObjects = null;

        mTodoModel = new TodoModel(this);

        // GUI input stays disabled until OnLoadingEnd re-enables it.
        LockInputManager.DisableGUIInput(false);

        // Must run before the check below, which reads mWillGainLevelOnProgressPanel.
        UpdateWillGainLevelOnProgressPanel();

        if (LevelUpNeeded || mWillGainLevelOnProgressPanel)
        {
            EventSystemLock.Lock();
            mTodoModel.IsControllerReady = false;
            OnLevelUpEnded += () => { mTodoModel.IsControllerReady = true; };
        }
        else
        {
            mTodoModel.IsControllerReady = true;
        }

        List<ResourceType> resourcesToLearn = FTUEUtils.FTUEData.ResourceToBeLearned;
        mResourcesModel = new ResourcesModel(OnResourceClicked, resourcesToLearn, null, FTUEUtils.IsFtueCompleted);

        // OnWillLoadScene removes itself after closing the views.
        NavigationController.WillLoadSceneEvent += OnWillLoadScene;

        // The two scene fetches run in sequence, so hiddenObjects holds every scene before
        // mTotalHo and the crime scene model are computed from it.
        var promise = GameData.Instance.GetAllHO().ThenAsync(allHO =>
                {
                    hiddenObjects = allHO;
                    return GameData.Instance.GetAvailableHO();
                }).ThenAsync((availablesHos) =>
                {
                    mTotalHo = GetHoNames(hiddenObjects).Count;
                    var allTask = CastToTask(hiddenObjects);

                    mCrimeSceneModel = new CrimeSceneModel(allTask, CastToTask(availablesHos), this);
                    // The highscores are loaded for the available scenes, including exotic
                    // variants, and in parallel with creating the crime scene view.
                    List<string> availableHosName = AllAvailableHosNameToList(availablesHos, allTask);

                    return Deferred<object>.When(new IPromise[]
                        {
                            Leaderboard_Highscore.LoadCaseHighscore(availableHosName, true),
                            GUIManager.ShowUI<CrimeSceneView>(mCrimeSceneModel, () => {}, false, mCrimeSceneContainer, true, false, true).Then(crimeSceneView =>
                            {
                                mCrimeSceneView = crimeSceneView;
                                mCrimeSceneView.OnThumbnailSelected += OnSceneTouched;
                            })
                        });
                });

        var promises = new List<IPromise>()
        {
            promise,

            GUIManager.ShowUI<TodoView>(mTodoModel, () =>
            {
            }, false, mToDoContainer, true, false, true).Then(todoView =>
            {
                mTodoView = todoView;
                mTodoView.RegisterOnTasksAvailable(StartNextStepFeedbackLoop);
				mTodoView.OnTodoSelected += OnSceneTouched;
            }),
            GUIManager.ShowUI<ResourcesView>(mResourcesModel, () =>
            {
            },false,mResourcesContainer,false,false,true).Then(resourcesView => mResourcesView = resourcesView).Then(() =>
            {
                mResourcesView.SetController(this);
            })
        };

        // The bottom menu and the progress panel are created only after the FTUE, so they stay
        // null during it.
        if (FTUEUtils.IsFtueCompleted)
        {
            promises.Add(GUIManager.ShowUI<InvestigationBottomMenuView>(new InvestigationBottomMenuModel(this),
                    () => { }, false, mBottomMenuContainer, true, false, true).Then(bottomMenuView => mBottomMenuView = bottomMenuView));
        }

        if (FTUEUtils.IsFtueCompleted)
        {
            var user = TaldavexSingleton.Context.CurrentUser.Get();
            // Stored for OnLoadingEnd, which decides from it whether the level-up waits for the
            // panel's hide animation.
            mProgressType = (CaseProgressType) user.CurrentProgressionType.Get();
            mIsPanelLocked = user.IsCaseProgressPanelLocked.Get();
            var progressModel = new CaseProgressPanelModel(mIsPanelLocked, this);
			
            promises.Add(GUIManager.ShowUI<CaseProgressPanelView>(progressModel, () => {},
                        false, BottomMenuContainer, true, false, true)
                         .Then(progressView => mProgressPanelView = progressView));
        }

        return Deferred<object>.When(promises.ToArray()).ThenAsync(CreateTasksList).Then(obj =>
        {
            LoadingController.EndFadeEvent += OnLoadingEnd;
            return obj;
        }).Then(() =>
        {
            RegisterOnDeselectCallbacks();
        });
    }

    /// <summary>
    /// Cross-links deselection, so that deselecting in one view clears the selection in the other.
    /// </summary>
    private void RegisterOnDeselectCallbacks()
    {
        mTodoView.OnDeselectAll += mCrimeSceneView.DeselectAllThumbnails;
        mCrimeSceneView.OnDeselectAll += mTodoView.DeselectAllTodo;
    }

    private void UnregisterOnDeselectCallbacks()
    {
        if (mTodoView != null && mCrimeSceneView != null)
        {
            mTodoView.OnDeselectAll -= mCrimeSceneView.DeselectAllThumbnails;
            mCrimeSceneView.OnDeselectAll -= mTodoView.DeselectAllTodo;
        }
    }

    /// <summary>
    /// Lowercases the available scene names and, after the FTUE, adds the lowercased exotic name of
    /// each exotic scene that the crime scene model reports as available. Example: available
    /// ["Hall"] plus an available exotic "Hall" variant gives ["hall", "&lt;exotic name&gt;"].
    /// </summary>
    private List<string> AllAvailableHosNameToList(List<HiddenObjectSceneData> availablesHos, List<TaskData> allHosTask)
    {
        var res = new List<string>();
        foreach (var ho in availablesHos)
        {
            string name = ho.TaskName.ToLower();
            res.Add(name);
        }

        foreach (var ho in allHosTask)
        {
            var detail = (HiddenObjectSceneData) ho;

            if (detail.IsExotic && FTUEUtils.IsFtueCompleted)
            {
                var exoticHo = new HiddenObjectExoticSceneData(detail.HiddenObjectScene);
                if (mCrimeSceneModel.IsExoticAvailable(exoticHo))
                {
                    res.Add(exoticHo.TaskName.ToLower());
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Runs only when no tutorial is queued. A low-energy player gets either the market-inventory
    /// tutorial, if its prerequisites are learned and the inventory is unused, or the one-time
    /// deal, if they are online, have played enough days and have not been offered it.
    /// </summary>
    private void LowEnergyTriggers()
    {
        if (mTutorialsToPlay == null)
        {
            EconomyConfig economyConfig = SwrveConfig.Get<EconomyConfig>();
            SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();
            SaveData.FTUEData ftueData = user.GetFTUEData();

            TutorialData plist = null;
            // Energy at or below the configured visibility level, with cash and tactical boosters
            // learned and the market inventory neither learned nor used.
            if (economyConfig.TutorialMarketInventoryLowestVisible >= user.Energy.Get() &&
                 !ftueData.MarketInventoryLearned.Get() &&
                 ftueData.ResourceCashLearned.Get() &&
                 ftueData.TacticalBoosterLearned.Get() &&
                !ftueData.DidUseMarketInventory.Get())
            {
                mTutorialsToPlay = new List<TutorialData>();
                plist = new TutorialData("market_inventory_tutorial",
                                         Tutorial.Type.MarketInventory);
                mTutorialsToPlay.Add(plist);
            }
            else if (User.Energy.Value <= SwrveConfig.Get<OneTimeDealConfig>().energyLowLevelLimit &&
                NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.None &&
                User.TotalPlayedDays.Get() >= SwrveConfig.Get<OneTimeDealConfig>().daysPlayerWasConnected &&
                !TaldavexSingleton.Context.CurrentUser.Value.OneTimeDealBeenOffered.Get())
            {
                // The one-time deal popup is shown only to players who already know or have used
                // the market inventory.
                if (ftueData.MarketInventoryLearned.Get() || ftueData.DidUseMarketInventory.Get())
                {
                    OneTimeDealOriginalModel model = new OneTimeDealOriginalModel();

                    GUIManager.ShowUI<OneTimeDealOriginalView>(model, () => { }, true).Done();
                }
            }
        }
    }

    /// <summary>
    /// One-shot handler for the end of the loading fade. It re-enables input, may queue low-energy
    /// triggers, plays tutorials, shows any level-up and starts the progress panel.
    /// </summary>
    private void OnLoadingEnd()
    {
        LockInputManager.EnableGUIInput(true);
        LoadingController.EndFadeEvent -= OnLoadingEnd;

        // The low-energy checks are skipped while a level-up is coming, so they cannot compete
        // with it.
        if (!LevelUpNeeded && !mWillGainLevelOnProgressPanel)
        {
            LowEnergyTriggers();
        }

        if(TutorialPlayer.MustWaitLevelUp(mTutorialsToPlay))
        {
            // Declared null first so the lambda can refer to itself and unsubscribe after running
            // once.
            Action playTuto = null;
            playTuto = () =>
            {
                OnLevelUpEnded -= playTuto;
                TutorialPlayer.PlayTutorials(mTutorialsToPlay, this, () =>
                    {
                        ShowAchievementBannerIfNeeded(string.Empty);
                        // In this branch, achievement banners are listened for only after the
                        // tutorials finish; in the other branch, they are listened for
                        // immediately.
                        AchievementManager.Instance.AchievementCompleted += ShowAchievementBannerIfNeeded;
                    });
            };
            OnLevelUpEnded += playTuto;
        }
        else
        {
            TutorialPlayer.PlayTutorials(mTutorialsToPlay, this, () =>
                    {
                        ShowAchievementBannerIfNeeded(string.Empty);
                    });

            AchievementManager.Instance.AchievementCompleted += ShowAchievementBannerIfNeeded;
        }

        if (!FTUEUtils.IsFtueCompleted)
        {
            ShowLevelUp();
            mTodoView.EnterBeginningState();
        }
        else
        {
            if (mProgressType != CaseProgressType.None)
            {
                // With a pending progress type, the level-up is shown only after the progress
                // panel hides.
                mProgressPanelView.OnHideAnimEndEvent += ShowLevelUp;
            }
            else
            {
                ShowLevelUp();
            }

            mTodoView.EnterBeginningState();
            // Waits 0.3 s before starting the panel sequence.
            StartCoroutine(DelayedProgressPanelStart(0.3f));
        }
    }

    private IEnumerator DelayedProgressPanelStart(float delay)
    {
        yield return new WaitForSeconds(delay);
        mProgressPanelView.StartSequence();
    }

    /// <summary>
    /// Uses hiddenObjects, which is null until PopulateContent has loaded the scenes.
    /// </summary>
    public List<string> GetLKHoNames()
    {
        return GetLKHoNames(hiddenObjects);
    }
    
    /// <summary>
    /// Returns the names of the scenes whose Position is 6 or 7.
    /// </summary>
    public List<string> GetLKHoNames(List<HiddenObjectSceneData> tasks)
    {
        var hosList = new List<string>();
        foreach (HiddenObjectSceneData task in tasks)
        {
            if (task.Position == 6 || task.Position == 7)
            {
                hosList.Add(task.TaskName);
            }
        }
        return hosList;
    }

    public List<string> GetHoNames()
    {
        return GetHoNames(hiddenObjects);
    }

    /// <summary>
    /// Each scene adds its name, and an exotic scene also adds its name with "_exotic" appended.
    /// Example: an exotic "Hall" gives "Hall" and "Hall_exotic".
    /// </summary>
    public List<string> GetHoNames(List<HiddenObjectSceneData> tasks)
    {
        var hos = new List<string>();
        foreach (HiddenObjectSceneData task in tasks)
        {
            hos.Add(task.TaskName);
            if (task.IsExotic)
            {
                hos.Add(task.TaskName + "_exotic");
            }
        }
        return hos;
    }

    /// <summary>
    /// Static; stores "Completed" for a finished case, and otherwise the current progression label
    /// from the script data.
    /// </summary>
    public static void SaveProgression()
    {
        var user = TaldavexSingleton.Context.CurrentUser.Get();
        if (user.GetCaseData(NavigationController.CurrentCase).IsCompleted.Get())
        {
            user.GetCaseData(NavigationController.CurrentCase).Progression.Set("Completed");
        }
        else
        {
            user.GetCaseData(NavigationController.CurrentCase).Progression.Set(ArticyWrapper.GetProgression());
        }
    }

    private IPromise<object> CreateTasksList()
    {
        return GameData.Instance.GetAllTaskDataList().ThenAsync(taskDataList =>
                {
                    TaskDataList = taskDataList;
                    CreateTasksPanel();
                    return Deferred<object>.Success(null);
                });
                        
    }

    /// <summary>
    /// Builds one group per task entry. A dialogue-entry dialog is replaced by
    /// NavigationController.NextTasks, and any other task becomes its own one-item group. Along the
    /// way it picks the tutorials to play and flags star walls for the rate-my-app prompt.
    /// </summary>
    private void CreateTasksPanel()
    {
        var tasksToStart = new List<IList<TaskData>>();
        var metricsData = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData();

        for (int i = 0; i < TaskDataList.Count; i++)
        {
            IList<TaskData> taskList = new List<TaskData>();

            if (TaskDataList[i].Type == TaskData.TaskType.Dialog && ((DialogData)TaskDataList[i]).Dialog.DialogType == DialogElements.DialogType.DialogueEntry)
            {
                taskList = NavigationController.NextTasks;
            }
            else
            {
                taskList.Add(TaskDataList[i]);
            }

            // When a current task exists, its tutorials overwrite mTutorialsToPlay on every entry.
            // Tutorials from a task in the group are used only while mTutorialsToPlay is still
            // null.
            if (NavigationController.CurrentTaskData != null)
            {
                mTutorialsToPlay = NavigationController.CurrentTaskData.GetTutorials();
            }

            foreach (TaskData task in taskList)
            {
                if (task.Type == TaskData.TaskType.HiddenClue)
                {
                    // Hidden-clue tasks change the type of their crime-scene entry, given the rest
                    // of the group.
                    mCrimeSceneModel.ChangeHiddenObjectSceneType(task, taskList);
                }

                if (task.GetTutorials() != null && mTutorialsToPlay == null)
                {
                    mTutorialsToPlay = task.GetTutorials();
                }
                if(task.Type == TaskData.TaskType.StarWall)
                {
                    metricsData.RateMyAppInAppReadyToShow.Set(true);
                }
            }

            tasksToStart.Add(taskList);
        }
        mTodoModel.SetTasks(tasksToStart);
    }

    /// <summary>
    /// Copies the scenes into a new list, because List&lt;HiddenObjectSceneData&gt; cannot be used
    /// as List&lt;TaskData&gt;.
    /// </summary>
    private List<TaskData> CastToTask(List<HiddenObjectSceneData> from)
    {
        var task = new List<TaskData>();
        foreach (var ho in from)
        {
            task.Add(ho);
        }
        return task;
    }

    /// <summary>
    /// The fragment chain is started first but finishes later; it then completes the auto-played
    /// task and reloads the case scene. Meanwhile, the element's main task is completed at once and
    /// removed from the element.
    /// </summary>
    public void AutoCompleteTask(ToDoElement element)
    {
        ArticyData.CompleteUnusedFragments()
                .ThenAsync<TaskData>(() => GameData.Instance.CheckForAutoPlayedFragment())
                .Then(task =>
                {
                    GameData.Instance.CompleteTask(task);
                    NavigationController.LoadScene(Scenes.CaseScene);
                }).Done();

        GameData.Instance.CompleteTask(element.TodoData.MainTask);
        // Completing a star-wall task marks the case progression as needing a recompute.
        if (element.TodoData.MainTask != null && element.TodoData.MainTask.Type == TaskData.TaskType.StarWall)
        {
            CaseProgressionUtils.IsDirty = true;
        }
        element.TodoData.RemoveMainTask();
    }

    /// <summary>
    /// Buys the pack; the supplied action disables GUI input and opens the energy market.
    /// callbackOnComplete is not passed on here.
    /// </summary>
    public void BuyConsumable(EconomyConfig.EnergyPack pack, Action callbackOnComplete)
    {
        LaunchTaskUtil launchTaskUtil = new LaunchTaskUtil(GetIconPosition, mResourcesModel.FakeRemoveUserResource);

        launchTaskUtil.BuyConsumable(pack, () =>
        {	
        	LockInputManager.EnableGUIInput(false);
            MarketController.OpenMarket(ResourceType.Energy, () =>
            {
                
            }, this);
        });
    }

    /// <summary>
    /// Plays the spend animation for exactly 1 star, then runs the callback.
    /// </summary>
    public void PayTimeWallWithStar(Action callback)
    {
        LaunchTaskUtil launchTaskUtil = new LaunchTaskUtil(GetIconPosition, mResourcesModel.FakeRemoveUserResource);
        launchTaskUtil.InventoryItemBeenUsedReverse(ResourceType.Star, 1, callback);
    }

    /// <summary>
    /// ResourceType.None maps to the market button, which exists only after the FTUE; every other
    /// type maps to the HUD icon.
    /// </summary>
    public Vector3 GetIconPosition(ResourceType type)
    {
        if (type.Equals(ResourceType.None))
        {
            return mBottomMenuView.MarketButton.transform.position;
        }

        return mResourcesView.GetResourceIconPosition(type);
    }

    /// <summary>
    /// Scans the tasks in order and stops at the first one that needs confirmation, whose index
    /// goes to StartHo. Otherwise, the type and cost of the last task pick a star-wall or
    /// social-coin start. Example: one star task costing 3 goes to StartStarWall with cost 3.
    /// </summary>
    public void StartTasks(IList<TaskData> tasks, Action onSuccess,bool forceFree=false)
    {
        var needToConfirmBeforeLoading = false;
        int index = 0;
        int cost = 0;
        ResourceType resourceType = ResourceType.Energy;
        foreach(TaskData currentTask in tasks)
        {
            resourceType = currentTask.GetRessourceType();
            cost = currentTask.GetTaskCost();
            if(currentTask.NeedToConfirmBeforeLoading)
            {
                // Sets the flow context before loading; AfterPopulating clears it on return.
                new CaseFlowContext(currentTask).SetCurrent();
                needToConfirmBeforeLoading = true;
                break;
            }
            index++;
        }

        if (needToConfirmBeforeLoading)
        {
            StartHo(onSuccess, tasks, index);
        }
        else if (resourceType == ResourceType.Star)
        {
            StartStarWall(onSuccess, tasks, resourceType, cost, forceFree);
        }
        else if (resourceType == ResourceType.SocialCoins)
        {
            StartTaskWithSocialCoin(onSuccess, tasks, cost);
        }
    }

    /// <summary>
    /// Notifies the start-pressed listeners. The mastered flag is read from the first task's scene,
    /// and a lack of energy opens the energy market.
    /// </summary>
    private void StartHo(Action onSuccess, IList<TaskData> tasks, int index)
    {
        mOnStartPressed();

        LaunchTaskUtil launchTaskUtil = new LaunchTaskUtil(mResourcesView.GetResourceIconPosition, mResourcesModel.FakeRemoveUserResource);
        launchTaskUtil.StartHo(
            onSuccess,
            tasks,
            index,
            TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(tasks[0].TaskName).IsMasterized.Value,
            () =>
            {
                OpenMarketOnResource(ResourceType.Energy, null);
            }
        );
    }

    /// <summary>
    /// Notifies the start-pressed listeners; a lack of the resource opens the lack-resource popup
    /// for that type.
    /// </summary>
    private void StartStarWall(Action onSuccess, IList<TaskData> tasks, ResourceType resourceType, int cost, bool forceFree)
    {
        mOnStartPressed();

        LaunchTaskUtil launchTaskUtil = new LaunchTaskUtil(mResourcesView.GetResourceIconPosition,
                                                           mResourcesModel.FakeRemoveUserResource);
        launchTaskUtil.StartStarWall(onSuccess, tasks, resourceType, cost,forceFree, () =>
                                            {
                                                GUILoaderUtils.LoadLackResource(resourceType,
                                                                              () => { });
                                            }, mCrimeSceneModel);
    }

    /// <summary>
    /// Clears the popup lock and re-enables every thumbnail start button.
    /// </summary>
    public void UnlockAllButtons()
    {
        mPopUpLock = false;
        mCrimeSceneView.UnlockAllThumbnailStartButtons();
    }

    public void LoadWorldmapAfterNextCase()
    {
        NavigationController.LoadNextQueuedScene();
    }
    
    private void StartTaskWithSocialCoin(Action onSuccess, IList<TaskData> tasks, int cost)
    {
        LaunchTaskUtil launchTaskUtil = new LaunchTaskUtil(mResourcesView.GetResourceIconPosition, mResourcesModel.FakeRemoveUserResource);
        launchTaskUtil.StartTaskWithSocialCoin(onSuccess, tasks, cost);
    }

    /// <summary>
    /// After the market closes, it runs the invite check, then the optional callback, then unlocks
    /// the buttons and clears RessourceIsOpen.
    /// </summary>
    private void OpenMarketOnResource(ResourceType type, Action callback)
    {
		MarketController.OpenMarket(type, () =>
		{
			OpenInviteFriendsIfNeeded();
			if (callback != null)
			{
				callback();
			}
            UnlockAllButtons();
			RessourceIsOpen = false;
        }, this);
    }

    private int GetHoPlayCost()
    {
        return SwrveConfig.Get<EconomyConfig>().HoEnergyCost;
    }

    /// <summary>
    /// Closes the views before a scene change; the bottom menu can be null before the FTUE ends. It
    /// unsubscribes itself, so it runs once.
    /// </summary>
    private void OnWillLoadScene(Scenes nextScene)
    {
        mTodoView.CloseGui();
        mCrimeSceneView.CloseGui();
        if (mBottomMenuView != null)
        {
            mBottomMenuView.CloseGui();
        }
        mResourcesView.CloseGui();

        NavigationController.WillLoadSceneEvent -= OnWillLoadScene;
    }
    
	/// <summary>
	/// Ignored while the popup lock is set. Only energy and cash open the market; they set the lock
	/// and play a click sound.
	/// </summary>
	private void OnResourceClicked(ResourceType type)
    {
        if (!mPopUpLock)
        {
            if (type == ResourceType.Energy || 
                type == ResourceType.Cash)
            {
                PopUpLock = true;
                OpenMarketOnResource(type, null);
                MasterAudio.PlaySoundAndForget("ButtonClickSound");
            }
        }
    }
    

    /// <summary>
    /// MasterCase runs at the end of each load. The debug entries added here are removed under the
    /// same keys in OnDisable.
    /// </summary>
    public void OnEnable()
    {
        LoadingController.EndLoadEvent += MasterCase;

        CheatMenu.AddAction("RC2", "Chapter 2", KeyCode.At, () =>
            {
                CheatGoToChapter(2);
                CheatMenu.Close();
            });
        CheatMenu.AddAction("RC3", "Chapter 3", KeyCode.Hash, () =>
            {
                CheatGoToChapter(3);
                CheatMenu.Close();
            });
        CheatMenu.AddAction("RC4", "Chapter LK", KeyCode.None, () =>
            {
                CheatGoToLK();
                CheatMenu.Close();
            });
        CheatMenu.AddAction("RC5", "End Case", KeyCode.None, () =>
            {
                CheatClearCase();
                CheatMenu.Close();
            });

        CheatMenu.AddAction("StarterPackReset", "Reset StarterPack", KeyCode.None, () =>
        {
            StarterPackBundlePackConfig.CheatResetStarterPack();
        });

        CheatMenu.AddAction("StarterPackSet20Seconds", "Set StarterPack to 20sleft", KeyCode.None, () =>
        {
            StarterPackBundlePackConfig.CheatSetStarterPackToTimeLimit(EnergyLowThresold);
        });

		CheatMenu.AddToggle("basicFlowtoolMode", string.Format("Basic Flowtool Mode"), KeyCode.Insert,
			() => FlowToolUtils.NoLocale,
			(value) =>
		{
			FlowToolUtils.NoLocale = value;
			Debug.Log("Basic Flowtool Mode (IMC): " + FlowToolUtils.NoLocale);
		});


    }

    /// <summary>
    /// Mirrors OnEnable and also detaches the achievement banner listener added in OnLoadingEnd.
    /// </summary>
    public void OnDisable()
    {
        LoadingController.EndLoadEvent -= MasterCase;
        AchievementManager.Instance.AchievementCompleted -= ShowAchievementBannerIfNeeded;

        if (TodoView != null)
        {
            TodoView.UnregisterOnTasksAvailable(StartNextStepFeedbackLoop);
        }

        CheatMenu.RemoveItem("IAM3");
        CheatMenu.RemoveItem("RC2");
        CheatMenu.RemoveItem("RC3");
        CheatMenu.RemoveItem("RC4");
        CheatMenu.RemoveItem("RC5");

        CheatMenu.RemoveItem("StarterPackReset");
        CheatMenu.RemoveItem("StarterPackSet20Seconds");

        CheatMenu.RemoveItem("basicFlowtoolMode");
    }

    /// <summary>
    /// When the cached star total reaches exactly StarTotalPerCase and the case is not yet
    /// mastered, it marks the case as mastered, logs the event, sets mDidMaster for SendOneInApp
    /// and counts the achievements.
    /// </summary>
    private void MasterCase()
    {
        SaveData.CaseData userCase = User.GetCaseData(NavigationController.CurrentCase);

        if (userCase.CachedStarsTotal.Get() == StarTotalPerCase && !userCase.IsMastered.Get())
        {
            mDidMaster = true;
            FenteRaAnalytics.LogEvent("Cases;All;Mastered", new Dictionary<string, object>
            {
                {"case_name", NavigationController.CurrentCaseLogName}
            });

            userCase.IsMastered.Value = true;
            // Adds 1 to each of the three mastery achievement counters.
            UpdateMasterCaseAchievement();
        }
    }

    private void UpdateMasterCaseAchievement()
    {
        AchievementManager.ReportCountAchievementById("masterxcaseseasy", 1);
        AchievementManager.ReportCountAchievementById("masterxcases_step2", 1);
        AchievementManager.ReportCountAchievementById("masterxcaseshard", 1);
    }

    /// <summary>
    /// Shows the invite popup only when energy is below 20 and the user is logged in to Facebook.
    /// </summary>
    public void OpenInviteFriendsIfNeeded()
    {
        if(User.Energy.Value < EnergyLowThresold && SocialController.IsLoggedIn(SocialNetwork.Facebook))
        {
            FriendAppInviteModel.OpenAppInvitePopup();
        }
    }

    private void OnSceneTouched()
    {
        mHasUserTouchedScene = true;
    }

    /// <summary>
    /// Keeps the coroutine so that Dispose can stop it.
    /// </summary>
    private void StartNextStepFeedbackLoop()
    {
        mStartNextStepFeedbackSequenceCoroutine = StartNextStepFeedbackSequence();
        StartCoroutine(mStartNextStepFeedbackSequenceCoroutine);
    }

    /// <summary>
    /// Runs until stopped. The interval is read from the config on every pass, so a config change
    /// applies from the next wait.
    /// </summary>
    private IEnumerator StartNextStepFeedbackSequence()
    {
        while(true)
        {
            StartNextStepFeedbackSequenceImpl();
            yield return new WaitForSeconds(SwrveConfig.Get<InvestigationConfig>().TimeBegoreNextStepFeedback);
        }
    }

    private void StartNextStepFeedbackSequenceImpl()
    {
        if(!FTUEUtils.IsFtueCompleted || TodoView.IsAutoCompleteActive() || TutorialPlayer.HasInstance)
        {
            return;
        }

        if (mHasUserTouchedScene)
        {
            mHasUserTouchedScene = false;
            return;
        }
        // The scene scores are computed before asking whether thumbnail feedback can play.
        CrimeSceneView.ComputeHoScores();

        ToDoElement todo = TodoView.GetNextTodoToBeCompleted();
        if(todo != null)
        {
            todo.TriggerNextStepFeedback();
        }
        else if(CrimeSceneView.CanNextStepFeedbackBePlayed() && UserHasEnoughEnergyToGrindHo())
        {
            mCrimeSceneView.TriggerNextStepFeedback();
        }
        else if(CrimeSceneView.CanNextStepFeedbackBePlayed())
        {
            mCrimeSceneView.TriggerNextStepFeedback();
        }
    }

    /// <summary>
    /// True when the current energy covers one hidden-object play; energy exactly equal to the cost
    /// counts.
    /// </summary>
    private bool UserHasEnoughEnergyToGrindHo()
    {
        var user = TaldavexSingleton.Context.CurrentUser.Get();

        var energy = user.Energy.Get();
        var hoCost = SwrveConfig.Get<EconomyConfig>().HoEnergyCost;
        return energy >= hoCost;
    }

    /// <summary>
    /// Needs the current UI event, because the animation starts at the sender's position; with no
    /// event, nothing plays and onAnimEnd is never called.
    /// </summary>
    public void InventoryItemBeenUsed(ResourceType resourceType, int energyGain, Action onAnimEnd = null, Action onAnimTick = null, RectTransform startTransform = null)
    {
        var uiEvent = UIEventManager.CurrentEvent;
        if (uiEvent == null)
        {
            return;
        }

        var endResourcePosition = mResourcesView.GetResourceIconPosition(resourceType);

        ResourceTranslationFXGenerator.LaunchAnimationSequence(resourceType,
                                     energyGain,
                                     uiEvent.Sender.transform.position,
                                     endResourcePosition,
                                     onAnimEnd,
                                     true,
                                     onResourceTick: onAnimTick,
                                     startTransform: startTransform);
    }

    /// <summary>
    /// Always animates cash. The flag passed is true for zero or negative quantities and false
    /// otherwise, and a null callback is replaced by an empty one. With no current UI event, it
    /// returns without running onAnimComplete.
    /// </summary>
    public void TutorialSocialCoinsTransaction(int quantity, Action onAnimComplete)
    {
        ResourceType type = ResourceType.Cash;
        var uiEvent = UIEventManager.CurrentEvent;

        if (uiEvent == null)
        {
            return;
        }

        var endResourcePosition = mResourcesView.GetResourceIconPosition(type);

        if (quantity <= 0)
        {
            ResourceTranslationFXGenerator.LaunchAnimationSequence(type,
                                                                quantity,
                                                                uiEvent.Sender.transform.position,
                                                                endResourcePosition,
                                                                onAnimComplete ?? delegate { },
                                                                true,
                                                                OnResourceTranslationTick);
        }
        else
        {
            ResourceTranslationFXGenerator.LaunchAnimationSequence(type,
                                                                quantity,
                                                                uiEvent.Sender.transform.position,
                                                                endResourcePosition,
                                                                onAnimComplete ?? delegate { },
                                                                false,
                                                                OnResourceTranslationTick);
        }
    }

    /// <summary>
    /// Sets the cash counter's target to the stored amount of this type plus the tick quantity.
    /// </summary>
    private void OnResourceTranslationTick(ResourceType type, int quantity)
    {
        ResourcesView.mHUD.Cash.SetTargetValue(ResourcesHelper.GetUserResourceOfType(type).Get() + quantity);
    }

    /// <summary>
    /// Increases fly into the HUD icon; decreases use the reverse animation, which also
    /// fake-removes the amount from the model.
    /// </summary>
    public void PlaySpendResourcesAnim(ResourceType resourceType, int resourceQuantity, Action onAnimEnded, bool resourceIsIncreasing)
    {
        if (resourceIsIncreasing)
        {
            InventoryItemBeenUsed(resourceType, resourceQuantity, onAnimEnded);
        }
        else
        {
            LaunchTaskUtil launchTaskUtil = new LaunchTaskUtil(mResourcesView.GetResourceIconPosition,
                                                               mResourcesModel.FakeRemoveUserResource);
            launchTaskUtil.InventoryItemBeenUsedReverse(resourceType, resourceQuantity, onAnimEnded);
        }
    }

    public void RegisterOnStartPressed(Action onStartPressed)
    {
        mOnStartPressed += onStartPressed;
    }

    public void UnregisterOnStartPressed(Action onStartPressed)
    {
        mOnStartPressed -= onStartPressed;
    }

    public void PlayAnimForLKAvailability()
    {
        mCrimeSceneModel.UnlockLKTaskAvailable();
    }

    public ToDoElement GetToDo(int order)
    {
        return TodoView.GetToDo(order);
    }

    /// <summary>
    /// Index 1 is the second thumbnail, because the indices start at 0.
    /// </summary>
    public Thumbnail GetSecondHoThumbnail()
    {
        return mCrimeSceneView.GetThumbnail(1);
    }

    /// <summary>
    /// Shows one level-up popup per missing level. OnLevelUpClose raises the last seen level and
    /// calls this again, until LevelUpNeeded is false and OnLevelUpEnded fires. Example: last seen
    /// 4 shows level 5.
    /// </summary>
    private void ShowLevelUp()
    {
        if (LevelUpNeeded)
        {
            Vector3 destination = mResourcesView.GetResourceIconPosition(ResourceType.Energy);

            var model = new LevelUpModel(User.LastLevelUpSeen.Value + 1, destination);

            GUIManager.ShowUI<LevelUpView>(model, OnLevelUpClose, true).Then(() =>
                {
                    MasterAudio.PlaySoundAndForget("Success_Stinger");
                    // DelayedFade is invoked by its name string, so renaming the method would
                    // break this call without any error.
                    Invoke("DelayedFade", 4);
                    MasterAudio.PlaySound("Success_Stinger");
                    Invoke("DelayedFade", 4);

                    // Unlocks input once the popup is shown.
                    EventSystemLock.Unlock();
                }).Done();
        }
        else
        {
            // With no level-up pending, the next quest progress is shown before OnLevelUpEnded is
            // raised.
            if (QuestController.GetQuestsWithProgressToShow().Count > 0)
            {
                mProgressPanelView.ShowNextQuest();
            }
            EventSystemLock.Unlock();
            OnLevelUpEnded();
        }
    }

    public void DelayedFade()
    {
        AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 1.0f, 4.0f);
    }

    /// <summary>
    /// Advances the last seen level before re-checking, which lets the chain in ShowLevelUp end.
    /// </summary>
    private void OnLevelUpClose()
    {
        User.LastLevelUpSeen.Value++;

        if (FTUEUtils.IsFtueCompleted)
        {
            // Saves only after the FTUE.
            TaldavexSingleton.Context.Save(false);
        }
        mResourcesView.OnLevelChanged();
        ShowLevelUp();
    }

    /// <summary>
    /// Debug jump: looks up the fragment with the given ID, completes every fragment before it and
    /// reloads the case scene; if nothing is found, it does nothing.
    /// </summary>
    private void CheatGoToLK()
    {
        Access.Query query = new Access.Query();
        query.Prototypes().With(Access.ItemType.Fragment, new uint[] { 65520u }).Execute();

        if (query.Result.Count == 0)
        {
            return;
        }

        var LkStart = new Jump(query.Result[0]);
        CompletePreviousTasks(LkStart);
        NavigationController.LoadScene(Scenes.CaseScene);
    }

    /// <summary>
    /// Debug action: completes every task except the next-case and kill-dialog tasks.
    /// </summary>
    private void CheatClearCase()
    {
        List<TaskData> taskDatas = GameData.Instance.GetAllTaskData();

        foreach (TaskData td in taskDatas)
        {
            if (td.Type != TaskData.TaskType.NextCase && td.Type != TaskData.TaskType.KillDialog)
            {
                GameData.Instance.CompleteTask(td);
            }
        }
    }

    /// <summary>
    /// The chapter number starts at 1: chapter 2 reads listIds[1]. If several tasks share the ID,
    /// the last one wins, and the case scene reloads even when none is found.
    /// </summary>
    private void CheatGoToChapter(int chapter)
    {
        var listIds = ArticyWrapper.GetFragmentObjectIdOfAllChapter();
        uint id = listIds[chapter - 1];

        List<TaskData> taskDatas = GameData.Instance.GetAllTaskData();
        TaskData start = null;
        
        foreach (TaskData td in taskDatas)
        {
            if (td.UniqueID == id.ToString())
            {
                start = td;
            }
        }

        if (start != null)
        {
            CompletePreviousTasks(start);
        }

        NavigationController.LoadScene(Scenes.CaseScene);
    }


    private void CompletePreviousTasks(TaskData task)
    {
        CompletePreviousTasks(task.ArticyObject);
    }

    /// <summary>
    /// Depth-first: it completes each predecessor and then recurses into that predecessor's own
    /// predecessors, skipping null entries.
    /// </summary>
    private void CompletePreviousTasks(IArticyObject task)
    {
        var tasks = ArticyWrapper.GetPreviousFragments(task);

        foreach (var t in tasks)
        {
            if (t == null)
                continue;
            ArticyWrapper.CompleteFragment(t);
            CompletePreviousTasks(t);
        }
    }

    /// <summary>
    /// The ID is ignored; the parameter exists so the method matches the AchievementCompleted
    /// event.
    /// </summary>
    public void ShowAchievementBannerIfNeeded(string id)
    {
        GameAchievements.ShowAchievementBannerIfNeeded(mAchievementsBannerContainer);
    }


    /// <summary>
    /// Predicts whether the pending progress panel will level the user up. Example: 950 XP plus an
    /// in-progress gain of 60 gives 1010, which reaches a level cap of 1000, so the result is true.
    /// Chapter completions use the end-of-chapter XP instead.
    /// </summary>
    private void UpdateWillGainLevelOnProgressPanel()
    {
        var user = TaldavexSingleton.Context.CurrentUser.Get();
        var progressType = (CaseProgressType) user.CurrentProgressionType.Value;
        
        if (progressType == CaseProgressType.None)
        {
            mWillGainLevelOnProgressPanel = false;
            return;
        }

        var config = SwrveConfig.Get<CaseProgressionConfig>();
        int xpNeededToLevelUp = XpLevelManager.GetMaxXpForLevel(user.Level.Get());
        int xpGain = 0;
        if (progressType == CaseProgressType.ChapterCompleted ||
           progressType == CaseProgressType.LKChapterCompleted)
        {
            xpGain = config.EndChapterXp;
        }
        else
        {
            xpGain = config.InProgressXp;
        }
        mWillGainLevelOnProgressPanel = (user.Experience.Get() + xpGain) >= xpNeededToLevelUp;
    }
}
