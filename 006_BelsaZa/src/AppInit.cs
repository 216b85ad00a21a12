/*
 * Runs the app's startup sequence. Start builds mBundlesToLoad from the base bundles, the second
 * tutorial case when it has no progress, any deep-link target, and the first tutorial case while
 * the tutorial is unfinished. DownloadBundleAndStart then downloads that list through one promise
 * chain, which sets up the tutorial or flow-tool case, loads prices and conversion data, opens the
 * first scene, and then loads locales and schedules notifications. A coroutine runs alongside the
 * download and shows byte progress on a progress bar that is created only when first used. Too
 * little disk space or a failed bundle opens a retry popup, and its button calls
 * DownloadBundleAndStart again.
 */
using System;
using FenteRa.Analytics;
using Taldavex.Data;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using CoreEngine;
using CoreEngine.BundleManager;
using Taldavex;
using DexterUtils;
using Taldavex.Promise;

public class AppInit : MonoBehaviour
{
    public const string SceneBundleName = "BaseScenes";
    public const string CommonGUIBundleName = "CommonGUI";
	public const string CoreBundleSuffix = "_Core";
    public const string Chapter2BundleSuffix = "_Chapter_2";
    public const string Chapter3BundleSuffix = "_Chapter_3";
    private const string ErrorPopupTitle = "INITIAL_DOWNLOAD_ERROR_TITLE";
    private const string ErrorPopupMessage = "INITIAL_DOWNLOAD_ERROR_MESSAGE";
    private const string ErrorPopupRetry = "INITIAL_DOWNLOAD_ERROR_RETRY_BUTTON";

    /// <summary>
    /// Set in Start from the "FTUE_1" case; with CoreBundleSuffix appended it is the key used to
    /// find the tutorial's core bundle in the download results.
    /// </summary>
    private string mFtueBundleName = string.Empty;
    /// <summary>
    /// These bundles are always requested, and after the download their IDownload entries become
    /// NavigationController.ImportantBundles.
    /// </summary>
    [SerializeField]
    private string[] BundleToLoad = new string[] { CommonGUIBundleName, SceneBundleName };
    [SerializeField]
    private GameObject mProgressBarReference;
    /// <summary>
    /// Kept so a retry can stop the previous progress coroutine; the coroutine sets it back to null
    /// itself once progress reaches 1.
    /// </summary>
    private IEnumerator mUpdateDownloadProgressBarCoroutine;
    private SimpleProgressBar mProgressBar;
    /// <summary>
    /// On first access this instantiates mProgressBarReference and caches the SimpleProgressBar on
    /// its "GUI_SimpleProgressBar" child, so the prefab is instantiated once.
    /// </summary>
    private SimpleProgressBar ProgressBar
    {
        get
        {
            if (mProgressBar == null)
            {
                GameObject go = Instantiate(mProgressBarReference) as GameObject;
                mProgressBar = go.transform.FindChild("GUI_SimpleProgressBar").GetComponent<SimpleProgressBar>();
            }

            return mProgressBar;
        }
    }

	/// <summary>
	/// The order matters: the list must exist before AddFTUE2ToBundleList and the deep-link
	/// coroutine add to it, and that coroutine must finish before DownloadBundleAndStart copies the
	/// list into the download request.
	/// </summary>
	public IEnumerator Start()
	{
        if (!FTUEUtils.FTUEData.WorldMapLearned.Get())
        {
            FenteRaAnalytics.LogEvent("Menus;Open;AppInit");
        }
		TaldavexSingleton.Context.Logger.Notice ("FtueCompleted=" + FTUEUtils.IsFtueCompleted);

        LoadingController.Begin();

        mBundlesToLoad = new List<string>(BundleToLoad);

        NavigationController.IsFlowTool = FlowToolUtils.IsFlowTool;

        // The four bundles of the second tutorial case are queued only when the tutorial is active
        // and the initial disk-space requirement is met.
        if (FTUEUtils.IsFtueActivated && DiskSpaceUtils.InitialSpaceRequirementIsMet)
        {
            AddFTUE2ToBundleList();
        }

        yield return StartCoroutine(AddDeepLinkBundlesToBundleList());

        mFtueBundleName = CaseUtils.GetBundleNameForCase("FTUE_1");
        if (!FTUEUtils.IsFtueCompleted)
        {
            mBundlesToLoad.Add(mFtueBundleName);
            mBundlesToLoad.Add(mFtueBundleName + CoreBundleSuffix);
        }

        // Applies the configured cache limit now and again on each DataReceived, so a limit from
        // later remote data also takes effect.
        Action updateCacheMaxSpace = () => { Caching.maximumAvailableDiskSpace = SwrveConfig.Get<BundleConfig>().MaxCache; };
        updateCacheMaxSpace();
        SwrveDataManager.DataReceived += updateCacheMaxSpace;
        DownloadBundleAndStart ();
	}

    /// <summary>
    /// Queues the base, core, chapter 2 and chapter 3 bundles of the per-user second tutorial case,
    /// but only if the user has no saved progression for it.
    /// </summary>
    private void AddFTUE2ToBundleList()
    {
        SaveData.UserData udata = TaldavexSingleton.Context.CurrentUser.Get();
        string FTUE2CaseName = SwrveConfig.Get<FtueFixerConfig>().GetFtue2CaseName(udata);
        if ( string.IsNullOrEmpty(udata.GetCaseData(FTUE2CaseName).Progression.Get()))
        {
            string FTUE2Bundle = CaseUtils.GetBundleNameForCase(FTUE2CaseName);
            mBundlesToLoad.Add(FTUE2Bundle);
            mBundlesToLoad.Add(FTUE2Bundle + CoreBundleSuffix);
            mBundlesToLoad.Add(FTUE2Bundle + Chapter2BundleSuffix);
            mBundlesToLoad.Add(FTUE2Bundle + Chapter3BundleSuffix);
        }
    }

    /// <summary>
    /// Runs after the download and unloads only the second tutorial's bundles whose download has
    /// completed; bundles that are still incomplete are left alone.
    /// </summary>
    private static void UnloadFTUE2FromLiveMemory()
    {
        SaveData.UserData udata = TaldavexSingleton.Context.CurrentUser.Get();
        string FTUE2CaseName = SwrveConfig.Get<FtueFixerConfig>().GetFtue2CaseName(udata);

        foreach (KeyValuePair<string, IDownload> bundleEntry in NavigationController.ListCaseBundles(FTUE2CaseName))
        {
            if (bundleEntry.Value.IsCompleted)
                DownloadManager.UnloadAssetBundle(bundleEntry.Key);
        }
    }

    /// <summary>
    /// For a hidden-object deep link, this waits frame by frame until the download manager knows at
    /// least one bundle, then waits two more seconds if no case name is set. If the target can be
    /// reached, it adds the case bundles for a hidden-object link or the current tournament bundle
    /// for a challenge link.
    /// </summary>
    private IEnumerator AddDeepLinkBundlesToBundleList()
    {
        // wait for HO download initialization 
        if (DeepLinkData.TargetType == DeepLinkData.TargetTypeEnum.HO)
        {
            while (DownloadManager.KnownBundles.Count == 0)
                yield return null;

            if (string.IsNullOrEmpty(DeepLinkData.CaseName))
            {
                yield return new WaitForSeconds(2);
            }
        }

        if (!DeepLinkData.MayReachTarget)
            yield break;

        if (DeepLinkData.TargetType == DeepLinkData.TargetTypeEnum.HO)
        {
            mBundlesToLoad.AddRange(NavigationController.RequestBundlesFromCaseName(DeepLinkData.CaseName));
        }

        if (DeepLinkData.TargetType == DeepLinkData.TargetTypeEnum.Challenge)
        {
            // The tournament bundle is added only if the download manager lists it, so an unknown
            // name never reaches the download request.
            string tournament = SwrveConfig.Get<TournamentConfig>().GetCurrentTournament().mTournamentName;

            if (DownloadManager.KnownBundles.ContainsKey(tournament))
                mBundlesToLoad.Add(tournament);
        }
    }

    /// <summary>
    /// If disk space is short, this shows the retry popup and returns; the popup button calls this
    /// method again.
    /// </summary>
    private void DownloadBundleAndStart()
    {
        if (!DiskSpaceUtils.SpaceRequirementIsMet)
        {
            ShowErrorMessage();
            return;
        }

        // Stops the progress coroutine left from an earlier attempt, so only one coroutine drives
        // the bar.
        if (mUpdateDownloadProgressBarCoroutine != null)
            StopCoroutine(mUpdateDownloadProgressBarCoroutine);

        mUpdateDownloadProgressBarCoroutine = UpdateDownloadProgressBar(mBundlesToLoad);
        StartCoroutine(mUpdateDownloadProgressBarCoroutine);

        // Assigned in the first step of the chain and read later by LoadDeepLinkTarget, which runs
        // only after that step has set it.
        IDictionary<string, IAssetBundle> assetBundles = null;

        // The first step records the results, sets the important bundles, unloads the second
        // tutorial, and sets inactive days, all before it checks for failures.
        NavigationController.StartBundlesDownload(1, false, mBundlesToLoad.ToArray()).ThenAsync(assets => 
        {
            assetBundles = assets;

            var bundles = new List<IDownload>(BundleToLoad.Length);
            for (var i = 0; i < BundleToLoad.Length; i++)
                bundles.Add(DownloadManager.GetDownloadByName(BundleToLoad[i]));

            NavigationController.ImportantBundles = bundles;

            UnloadFTUE2FromLiveMemory();
            DynamicRetentionSystem.SetInactiveDays();

            // A null value marks a bundle that failed to load; returning a failed promise sends
            // the chain to the Catch that shows the retry popup.
            if (assets.Values.Contains(null))
            {
                return Deferred<object>.Failure(new System.Exception("Bundle download failed"));
            }
            // An unfinished tutorial takes priority over flow-tool mode, and its core bundle is
            // looked up under the same name Start added.
            if (!FTUEUtils.IsFtueCompleted)
            {
                return InitFtueCase( assets[mFtueBundleName + CoreBundleSuffix]);
            }
            else if (FlowToolUtils.IsFlowTool)
            { // Replaces resources with new ones for flowtools
                IAssetBundle bundle;
                bundle = assets.ContainsKey(FlowToolUtils.BundleName + CoreBundleSuffix) ? assets[FlowToolUtils.BundleName + CoreBundleSuffix] : null;

                return InitFlowToolCase(bundle, FlowToolUtils.CaseName);
            }
            return Deferred<object>.Success(null);
        }).Catch(ex => {
            ShowErrorMessage ();
            TaldavexSingleton.Context.Logger.Exception (ex);
            throw ex;
        }).ThenAsync(() => PriceTableManager.LoadPrices()
        ).Then(() => StateMachine.DynamicConversionSystem.Init()
        ).ThenAsync(() =>
        {
            if (!FTUEUtils.FTUEData.MainMenuLearned.Get())
            {
                return Deferred<object>.Success(NavigationController.LoadNextQueuedScene());
            }
            else if (FlowToolUtils.IsFlowTool)
            {
                return LoadCase();
            }
            else if (DeepLinkData.MayReachTarget)
            {
                return LoadDeepLinkTarget(assetBundles);
            }

            return LoadMainMenu();
        }
        ).Then(() => { LoadingController.End (); }
        ).Then(() => LocalizationManager.LoadGeneralLocales()
        ).Then(() => LocalizationManager.LoadAchievementLocales()
        ).Then(() => ScheduleNotifications()
        ).Catch(TaldavexSingleton.Context.Logger.Exception).Done();
    }

    /// <summary>
    /// The tutorial data is reset only when the case has no saved progression yet.
    /// </summary>
    private IPromise InitFtueCase(IAssetBundle assetBundle)
    {
        Action onNoProgression = () => FTUEUtils.FTUEData.Initialize();
        return InitCase("FTUE_1", assetBundle, onNoProgression);
    }

    /// <summary>
    /// Shared case setup. It sets the current case, loads the TextAsset named after the case from
    /// the bundle, and initialises the game data. If no progression is saved, it runs the callback
    /// and saves, then restores the progression, loads the case locales, queues every task in
    /// reversed order, and applies the progress.
    /// </summary>
    private static IPromise InitCase(string caseName, IAssetBundle assetBundle, Action onNoProgression = null)
    {
        if (onNoProgression == null)
            onNoProgression = () => { };

        NavigationController.NextCaseName = caseName;
        NavigationController.CurrentCase = NavigationController.NextCaseName;

        var textAsset = assetBundle.Load(caseName, typeof(TextAsset)) as TextAsset;

        return GameData.Instance.InitCase(textAsset, true).ThenAsync(
            () =>
            {
                GameContext context = TaldavexSingleton.Context;
                string progression =
                    context.CurrentUser.Get().GetCaseData(caseName).Progression.Value;

                if (string.IsNullOrEmpty(progression))
                {
                    //  In case game's still doesn't have any serialized progression, call's callback, for external Init, to custom UserData
                    onNoProgression();
                    context.Save();
                }

                // A null progression is passed on as an empty string.
                ArticyEngine.ArticyWrapper.SetProgression(string.IsNullOrEmpty(progression) ? string.Empty : progression);

                LocalizationManager.LoadLocalesForCase(caseName);
                var tasksToSetUp = GameData.Instance.GetAllTaskData();
                // Reverses the returned task list in place before it goes to the task queue.
                tasksToSetUp.Reverse();
                NavigationController.SetupQueuedTasks(tasksToSetUp);

                return GameData.Instance.UpdateCaseWithProgress(caseName);
            });
    }

    /// <summary>
    /// Flow-tool setup reads the case from the command-line file path instead of a bundle, then
    /// loads that case's locales, fades out the splash screen and applies progress.
    /// </summary>
    private IPromise InitFlowToolCase(IAssetBundle assetBundle, string caseName)
    {
        NavigationController.NextCaseName = caseName;
        NavigationController.CurrentCase = caseName;
		
		Debug.Log ("Loading flowtool case locale: " + FlowToolUtils.CaseName + "." + LocalizationManager.CurrentLanguage);

        return GameData.Instance.InitCase(FlowToolUtils.CommandLineFilePath, true).ThenAsync(() =>
            {
				LocalizationManager.LoadLocalesForCase(FlowToolUtils.CaseName);
                SplashscreenController.FadeOut();
                return GameData.Instance.UpdateCaseWithProgress(FlowToolUtils.CaseName);
            }
        );
    }

    private IPromise LoadCase()
    {
        return NavigationController.LoadScenePromise(Scenes.CaseScene);
    }

    private void ShowErrorMessage()
    {
        // The handler unsubscribes itself, so each popup click causes exactly one retry.
        EtceteraWrapper.alertButtonClickedEvent += OnErrorPopupButtonClicked;
        EtceteraWrapper.showAlert(LocalizationManager.GetLocal(ErrorPopupTitle), LocalizationManager.GetLocal(ErrorPopupMessage), LocalizationManager.GetLocal(ErrorPopupRetry));
    }

    void OnErrorPopupButtonClicked(string buttonName)
    {
        EtceteraWrapper.alertButtonClickedEvent -= OnErrorPopupButtonClicked;
        DownloadBundleAndStart();
    }

    /// <summary>
    /// Deep-link data is cleared by default; the challenge path passes false so the data is kept
    /// for the main menu.
    /// </summary>
    private IPromise LoadMainMenu(bool clearDeeplinkData = true)
    {
        if (clearDeeplinkData)
            DeepLinkData.Clear(false);

        return NavigationController.LoadScenePromise(Scenes.MainMenu);
    }

    private IPromise LoadDeepLinkTarget(IDictionary<string, IAssetBundle> assetBundles)
    {
        switch (DeepLinkData.TargetType)
        {
            case DeepLinkData.TargetTypeEnum.Challenge:
                return LoadMainMenu(false);

            case DeepLinkData.TargetTypeEnum.HO:
                var shortBundleName = DeepLinkData.CaseName;
                var caseName = CaseUtils.GetCaseNameForShortBundle(shortBundleName);
                // The short bundle name from the link gives both the case name and, with
                // CoreBundleSuffix added, the key of the downloaded core bundle.
                var coreBundle = assetBundles[shortBundleName + CoreBundleSuffix];

                // Sets up the case, gets all hidden-object scenes, and then searches them for the
                // linked task.
                return InitCase(caseName, coreBundle).ThenAsync(GameData.Instance.GetAllHO
                ).ThenAsync(hoSceneData =>
                    {
                        if (!DeepLinkData.CheckFacebookConnection())
                        {
                            return LoadMainMenu();
                        }

                        string targetTaskName = DeepLinkData.TargetName;
                        // For example, a target "Library_exotic" becomes "Library" with isExotic
                        // set to true, and the matching scene is then wrapped as its exotic
                        // variant.
                        bool isExotic = targetTaskName.EndsWith("_exotic", StringComparison.OrdinalIgnoreCase);

                        if (isExotic)
                            targetTaskName = targetTaskName.Substring(0, targetTaskName.Length - "_exotic".Length);

                        foreach (HiddenObjectSceneData scene in hoSceneData)
                        {
                            // Names are compared case-insensitively, and the loop stops at the
                            // first match.
                            if (string.Compare(scene.TaskName, targetTaskName, StringComparison.CurrentCultureIgnoreCase) == 0)
                            {
                                TaskData taskToQueue = scene;
                                if (isExotic)
                                {
                                    taskToQueue = new HiddenObjectExoticSceneData(scene.HiddenObjectScene);
                                }
 
                                SaveData.UserData udata = TaldavexSingleton.Context.CurrentUser.Value;
                                // Five or more total stars selects the master energy cost.
                                bool isMasterStrategy = udata.GetHiddenObjectData(taskToQueue.TaskName).TotalStars.Get() >= 5;
                                int hoCost = isMasterStrategy ? SwrveConfig.Get<EconomyConfig>().HoMasterEnergyCost : SwrveConfig.Get<EconomyConfig>().HoEnergyCost;

                                // With too little energy, this records NoEnergy and falls back to
                                // the main menu without queuing anything.
                                if ( udata.Energy.Value < hoCost)
                                {
                                    DeepLinkData.LastError = DeepLinkData.FailureEnum.NoEnergy;
                                    return LoadMainMenu();
                                }

                                // Queues a launch task that carries the energy payload for hoCost,
                                // followed by the scene itself; the launch task becomes the
                                // current task.
                                List<TaskData> hoWrapperTask = new List<TaskData>(1);
                                hoWrapperTask.Add(new HoLaunchTask(taskToQueue, ResourcesHelper.SpendResourceWithPayload(ResourceType.Energy, "PlayHO", hoCost) as ResourcePayload));
                                hoWrapperTask.Add(taskToQueue);
                                                    
                                NavigationController.SetupQueuedTasks(hoWrapperTask);
                                NavigationController.CurrentTaskData = hoWrapperTask[0];
                                break;
                            }
                        }

                        // A null current task sends the player to the main menu; otherwise the
                        // loading screen starts and the hidden-object scene loads.
                        if (NavigationController.CurrentTaskData == null)
                        {
                            return LoadMainMenu();
                        }

                        return LoadingController.BeginPromise().ThenAsync(() => NavigationController.LoadScenePromise(Scenes.HiddenObjectScene));
                    });

            default:
                return LoadMainMenu();
        }
    }

    /// <summary>
    /// Happy-hour notifications are scheduled right away, while retention work waits for remote
    /// data, either now or through a subscription.
    /// </summary>
    private void ScheduleNotifications()
    {
        SwrveConfig.Get<HappyHoursConfig>().ScheduleHappyHourNotifications();

        if (SwrveDataManager.IsDataReceived())
        {
            OnSwrveDataReceived();
        }
        else
        {
            SwrveDataManager.DataReceived += OnSwrveDataReceived;
        }
    }

    /// <summary>
    /// Removes the subscription if this object is destroyed before the data arrives.
    /// </summary>
    public void OnDestroy() {
        SwrveDataManager.DataReceived -= OnSwrveDataReceived;
    }

    /// <summary>
    /// Unsubscribes itself so it runs once. Retention notifications are scheduled while the count
    /// stored in PlayerPrefs is below the number of configured days; for example, 2 received with 3
    /// days configured still schedules.
    /// </summary>
    private void OnSwrveDataReceived()
    {
        SwrveDataManager.DataReceived -= OnSwrveDataReceived;
        SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();
        DynamicRetentionConfig config = SwrveConfig.Get<DynamicRetentionConfig>();

        if (PlayerPrefs.GetInt("DynamicRetentionNotificationsReceived") < config.RetentionDays.Length)
        {
            DynamicRetentionSystem.ScheduleDynamicRetentionNotifs(user);
        }

        if (!FTUEUtils.IsFtueCompleted)
        {
            DynamicRetentionSystem.CheckForDynamicRetentionRewards(null);
        }
    }

    private List<string> mBundlesToLoad;
    /// <summary>
    /// Waits for the download manager, then adds up TotalBytes for bundles that are not yet
    /// downloaded; unknown bundles count toward progress but add no size. Each frame it shows
    /// completed bytes out of the total, hides the bar when the total is zero, and hides it and
    /// stops once progress reaches 1.
    /// </summary>
    IEnumerator UpdateDownloadProgressBar(IList<string> bundles)
    {
        while (!DownloadManager.Initialized) yield return null;
        var allAvailableBundles = DownloadManager.KnownBundles;

        long totalSize = 0;
        var incompleteBundles = new List<string>(bundles.Count);
        foreach (var bundleName in bundles)
        {
            if (!NavigationController.IsCaseDownloaded(bundleName))
            {
                incompleteBundles.Add(bundleName);
                if (allAvailableBundles.ContainsKey(bundleName))
                {
                    totalSize += allAvailableBundles[bundleName].TotalBytes;
                }
            }
        }

        while (true)
        {
            var progress = TotalProgress(incompleteBundles);
            if (progress >= 1)
            {
                ProgressBar.gameObject.SetActive(false);
                mUpdateDownloadProgressBarCoroutine = null;
                yield break;
            }
            ProgressBar.gameObject.SetActive(totalSize > 0);
            // For example, progress 0.25 with 400 total bytes shows 100 of 400, and Max keeps the
            // value from going negative.
            var completed = Convert.ToInt64(Mathf.Max(progress * totalSize, 0));
            ProgressBar.UpdateFillValue(completed, totalSize);
            yield return null;
        }
    }

    /// <summary>
    /// An unweighted mean, so every bundle counts equally regardless of size; for example, 1.0 and
    /// 0.5 give 0.75, and an empty list counts as complete.
    /// </summary>
    private static float TotalProgress(IList<string> bundles)
    {
        if (bundles.Count == 0)
            return 1;

        float progress = 0;
        for (int i = 0; i < bundles.Count; i++) {
            progress += NavigationController.CaseDownloadProgress(bundles[i]);
		}
        return progress / bundles.Count;
    }
}
