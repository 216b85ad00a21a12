/*
 * Drives scene changes for the game as a persistent singleton. A load request, whether a scene
 * with case names, a queued task or an auto-played fragment, takes a loading lock, records the
 * next scene and the bundles it needs, cleans the GUI and sends "OnCheckForDownload" to the
 * PlayMaker FSM. The nested NavigationState classes are FSM states linked to this controller in
 * Start. They compare bundle states, fetch missing bundles and report through DownloadWatcher
 * events; on success LoadNewScene preloads and loads the recorded scene, and on failure the
 * pending state is reset. Static helpers measure case download progress and run download batches
 * resolved by a promise.
 */
using BelsaZa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Debug = UnityEngine.Debug;
using UnityEngine;
using CoreEngine;
using CoreEngine.BundleManager;
using static ArticyEngine.ArticyWrapper;
using MiniJSON;
using DexterUtils;
using Taldavex;
using Taldavex.SaveReconciliation;
using Taldavex.Promise;
using UnityEngine.Advertisements;

/// <summary>
/// The states send their FSM events through this DownloadWatcher, which Start fetches with
/// GetComponent.
/// </summary>
[RequireComponent(typeof(DownloadWatcher))]
public class NavigationController : PersistentSceneSingleton<NavigationController>
{
    /// <summary>
    /// Passed as title and message to GenericMessagePopup by StateErrorPopup.
    /// </summary>
    private const string ErrorTitle = "POPUP_ERROR_TITLE";
    private const string ErrorLoadingMess = "POPUP_ERROR_LOADING";

    /// <summary>
    /// Used both as the cheat toggle ID and as the PlayerPrefs int key, where 1 means enabled and 0
    /// disabled.
    /// </summary>
    public const string DisableSavePref = "DisableSave";

	/// <summary>
	/// Receives "OnCheckForDownload" once a load has recorded its next scene and bundle list.
	/// </summary>
	[SerializeField]
	private PlayMakerFSM mPlayMakerFSM;

    private DownloadWatcher mDownloadWatcher;
	
    /// <summary>
    /// Bundle names the download states check before the next scene loads. LoadSceneImpl and
    /// LoadSceneFromTask replace it, while ResetImpl and StartPreparedBundlesDownload empty it. It
    /// is kept non-null so foreach and the List copy never see null.
    /// </summary>
    private ICollection<string> mBundlesToDownload;
	/// <summary>
	/// Target of the pending load; LoadNewScene consumes it after the download states succeed.
	/// </summary>
	private Scenes mNextScene;
    private string mNextCaseName;

	private string mCurrentCase;
	private int mCurrentCaseNumber;
    private TaskData mCurrentTaskData;

    private bool mIsFlowTool = false;

    private Scenes mPreviousScene = Scenes.None;
    private Scenes mPreviousMainScene = Scenes.None;
    private Scenes mCurrentScene = Scenes.None;

    //location the task is played in
    private string mCurrentLocation = "None";

    private TaskFlow mTasksData = new TaskFlow();
    private string mFinishedCase = String.Empty;
    public static int mTodoLastResourcesUsedAmount = 0;
    public static ResourceType mTodoLastResourcesUsed = ResourceType.None;
    /// <summary>
    /// Subscribing goes through Instance, so handlers attach to the current singleton and a
    /// singleton must exist. LoadNewScene raises the event before LoadLevel, and only when the next
    /// scene has a non-empty UnityScene.
    /// </summary>
    public static event Action<Scenes> WillLoadSceneEvent
    {
        add { Instance.mWillLoadSceneEvent += value; }
        remove { Instance.mWillLoadSceneEvent -= value; }
    }

    /// <summary>
    /// Starts as a no-op lambda, so Invoke has a target even when nobody has subscribed.
    /// </summary>
    private Action<Scenes> mWillLoadSceneEvent = ( _ => {} );

    public static bool HasInstance
    {
        get { return PersistentSceneSingleton<NavigationController>.HasInstance; }
    }

    public static string NextCaseName
    {
        get { return Instance.mNextCaseName; }
        set { Instance.mNextCaseName = value; }
    }

    public static string CurrentCase
    {
        // Returns an empty string when no instance exists. The setter has no such guard and needs
        // an instance.
        get { return HasInstance ? Instance.mCurrentCase : string.Empty; }
        set { Instance.mCurrentCase = value; }
    }

    public static int CurrentCaseNumber
    {
        get { return Instance.mCurrentCaseNumber; }
        set { Instance.mCurrentCaseNumber = value; }
    }

    public static string CurrentCaseLogName {
        get { return CaseUtils.GetCaseLogName(CurrentCase, CurrentCaseNumber); }
    }

    public static Scenes PreviousScene
    {
        get { return Instance.mPreviousScene; }
    }

    public static Scenes PreviousMainScene
    {
        get { return Instance.mPreviousMainScene; }
        set { Instance.mPreviousMainScene = value; }
    }

    public static Scenes NextScene
    {
        get { return Instance.mNextScene; }
    }

    public static string CurrentLocation
    {
        get { return Instance.mCurrentLocation; }
        set { Instance.mCurrentLocation = value; }
    }

    public static string FinishedCase
    {
        get { return Instance.mFinishedCase; }
        set { Instance.mFinishedCase = value; }
    }

    public static bool IsFlowTool
    {
        get { return Instance.mIsFlowTool; }
        set { Instance.mIsFlowTool = value; }
    }

    /// <summary>
    /// Without an instance CurrentCase yields an empty string rather than null, so this reports
    /// false then too.
    /// </summary>
    public static bool IsTournament
    {
        get {
            if(Application.loadedLevelName == "HOSEditorScene")
                return false;
            return CurrentCase == null;
        }
    }

    public static TaskFlow QueuedTasks
    {
        // Without an instance a fresh TaskFlow is returned, and nothing stores it, so changes made
        // to it are lost.
        get { return HasInstance ? Instance.mTasksData : new TaskFlow(); }
    }

    public static TaskData CurrentTaskData
    {
        get { return HasInstance ? Instance.mCurrentTaskData : null; }
        // Without an instance the assignment is silently dropped.
        set { if(HasInstance) Instance.mCurrentTaskData = value; }
    }

    public static void SetupQueuedTasks(IList<TaskData> taskData)
    {
        Instance.SetupQueuedTasksImpl(taskData);
    }

    public static IList<TaskData> NextTasks
    {
        get {
            // Each read builds a new list in reverse fragment order: fragments [A, B, C] give [C,
            // B, A].
            List<TaskData> nextTask = new List<TaskData>();

            List<TaskData> news = GameData.Instance.GetNextFragments();

            if(news.Count > 0)
            {
                for(int i = news.Count-1; i >= 0; --i)
                    nextTask.Add(news[i]);
            }

            return nextTask;
        }
    }

    public static IList<TaskData> CheckForSyringeMinigameToAdd(IList<TaskData> tasks)
    {
        return Instance.CheckForSyringeMinigameToAddImpl(tasks);
    }

    /// <summary>
    /// Changes the given list in place and returns it, so the list must support Insert. Only the
    /// first KillDialog gets a KillSyringeLaunchTask right after it. For example, [Dialog,
    /// KillDialog, KillDialog] becomes [Dialog, KillDialog, Syringe, KillDialog]. The break also
    /// keeps the inserted task from being revisited.
    /// </summary>
    public IList<TaskData> CheckForSyringeMinigameToAddImpl(IList<TaskData> tasks)
    {
        for(int i = 0; i < tasks.Count; i++)
        {
            TaskData task = tasks[i];
            if(task.Type == TaskData.TaskType.KillDialog)
            {
                KillSyringeLaunchTask killSyringeTask = new KillSyringeLaunchTask(task as KillDialogData);
                tasks.Insert(i+1, killSyringeTask);
                break;
            }
        }

        return tasks;
    }

    /// <summary>
    /// Each batch marks every non-null entry here as used before it fetches anything. Awake
    /// replaces the collection with an empty list.
    /// </summary>
    public static ICollection<IDownload> ImportantBundles
    { get; set; }

    //download a bundle for loading
    public static IPromise<IDictionary<string, IAssetBundle>> StartBundlesDownload(int priority, bool stopPriority, params string[] bundlesToLoad)
    {
        TaldavexSingleton.Context.Logger.Silly(Json.Serialize(bundlesToLoad));
        // An empty request resolves right away with null, not an empty dictionary, so callers must
        // handle null.
        if(bundlesToLoad.Length == 0)
        {
            return Deferred<IDictionary<string, IAssetBundle>>.Success(null);
        }

        DownloadBatch batch = new DownloadBatch(priority, stopPriority, bundlesToLoad);
        return batch.Execute(ImportantBundles);
    }

    public static IPromise<IDictionary<string, IAssetBundle>> StartPreparedBundlesDownload(int priority, bool stopPriority)
    {
        // Copies the pending names and then empties the field. The FSM states will then see no
        // bundles until another load sets them.
        List<string> bundlesToLoad = new List<string>(Instance.mBundlesToDownload);
        Instance.mBundlesToDownload = new string[0];
        DownloadBatch batch = new DownloadBatch(priority, stopPriority, bundlesToLoad);
        return batch.Execute(ImportantBundles);
    }

    /// <summary>
    /// Gathers one result per bundle name and resolves when the number of results equals the number
    /// of requested names. Names are expected to be distinct, since results are keyed by name.
    /// </summary>
    private class DownloadBatch
    {
        private readonly ICollection<string> mBundlesToLoad;
        private readonly int mPriority;
        private readonly bool mStopPriority;
        /// <summary>
        /// Failed downloads are stored as null, so they still count towards completion.
        /// </summary>
        private readonly IDictionary<string, IAssetBundle> mDownloadedBundles = new Dictionary<string, IAssetBundle>();
        /// <summary>
        /// Stays a no-op unless Execute finds bundles still outstanding after starting them all.
        /// </summary>
        private Action<IDictionary<string, IAssetBundle>> mDownloadCallback = (_ => {});

        public DownloadBatch(int priority, bool stopPriority, ICollection<string> bundlesToLoad)
        {
            mBundlesToLoad = bundlesToLoad;
            mPriority = priority;
            mStopPriority = stopPriority;
        }

        public IPromise<IDictionary<string, IAssetBundle>> Execute(ICollection<IDownload> importantBundles)
        {
            // WaitForDownloadManager is a coroutine that yields each frame until
            // DownloadManager.Initialized; Promisify turns it into a promise, so nothing is
            // fetched before then.
            return WaitForDownloadManager().Promisify()
                .ThenAsync<IDictionary<string, IAssetBundle>>(() => {

                    foreach(IDownload download in importantBundles)
                    {
                        if(download != null)
                            download.MarkAsUsed();
                    }

                    foreach( string bundleToLoad in mBundlesToLoad)
                    {
                        DownloadSingleBundle(bundleToLoad);
                    }

                    Deferred<IDictionary<string, IAssetBundle>> deferred = new Deferred<IDictionary<string, IAssetBundle>>();
                    // Covers the case where every completion callback already ran during the loop
                    // above, which would otherwise leave nothing to resolve the deferred.
                    if(mDownloadedBundles.Count == mBundlesToLoad.Count)
                    {
                        deferred.Resolve(mDownloadedBundles);
                    }
                    else
                    {
                        // Otherwise OnDownloadComplete resolves the deferred when the last
                        // callback arrives.
                        mDownloadCallback = (bundles => deferred.Resolve(bundles));
                    }
                    return deferred;
                });
        }

        private void DownloadSingleBundle(string bundleToLoad)
        {
            // An empty or unknown name throws here, so names later in the batch are not fetched.
            if(String.IsNullOrEmpty(bundleToLoad))
                throw new Exception("Asset bundle name not specified. " + bundleToLoad);

            if(!DownloadManager.KnownBundles.ContainsKey(bundleToLoad))
                throw new Exception("Asset bundle name not specified. " + bundleToLoad);

            DownloadManager.FetchAssetBundle(bundleToLoad, dl => OnDownloadComplete(dl, bundleToLoad), mPriority, mStopPriority);
        }

        private void OnDownloadComplete(IDownload download, string bundleName)
        {
            // The resolved dictionary can therefore hold null values for failed bundles.
            mDownloadedBundles[bundleName] = download.IsFailed ? null : download.Bundle;
            if(mDownloadedBundles.Count == mBundlesToLoad.Count)
            {
                mDownloadCallback(mDownloadedBundles);
           }
        }
    }

	public static IPromise<bool> CheckForAutoPlayedFragment()
	{
		return Instance.CheckForAutoPlayedFragmentImpl();
	}

	public static void Reset()
	{
		Instance.ResetImpl();
	}

    /// <summary>
	/// Loads the scene.
	/// </summary>
	/// <param name="scene">Scene.</param>
	/// <param name="assetsToLoad">Assets to load.</param>
	public static void LoadScene(Scenes scene, params string[] assetsToLoad)
	{
		 // Starts the load without waiting for it. The asset names are case names, which
		 // LoadSceneImpl expands into bundle names.
		 LoadScenePromise(scene, assetsToLoad).Done();
    }

	public static IPromise LoadScenePromise(Scenes scene, params string[] assetsToLoad)
	{
		return Instance.LoadSceneImpl(scene, assetsToLoad);
	}

	public static bool LoadNextQueuedScene()
	{
		// Returns false on an empty queue. Otherwise it pops a task and starts loading without
		// waiting and without the syringe insertion done by the promise variant.
		return Instance.LoadNextQueuedSceneImpl();
    }
	
	public static IPromise LoadNextQueuedScenePromise()
	{
		return Instance.LoadNextQueuedScenePromiseImpl();
	}

	public abstract class NavigationState : BaseUILogic
	{
		/// <summary>
		/// Start assigns this for each state found among the controller's children.
		/// </summary>
		internal NavigationController mController;
    }

	public class StateCheckForDownload : NavigationState
	{
		public override void EnterState()
		{
            // With no pending bundles the flag stays true and "onDownloadCompleted" is sent. Only
            // Completed counts here, so a bundle in another state, such as InCache, leads to
            // "onWaitForDownload".
            base.EnterState();

            bool isAssetBundleOk = true;
            foreach(string bundle in mController.mBundlesToDownload)
            {
                isAssetBundleOk &= DownloadManager.GetDownloadState(bundle) == DownloadState.Completed;
            }

            mController.mDownloadWatcher.SendEvent(isAssetBundleOk ? "onDownloadCompleted" : "onWaitForDownload");
        }
	}
	
		
	public class StateWaitForDownload : NavigationState
	{
		/// <summary>
		/// Downloads still outstanding; the state reports success once this set empties.
		/// </summary>
		private readonly HashSet<IDownload> mDownloads = new HashSet<IDownload>();

		public override void EnterState()
		{
			base.EnterState();

			foreach(string bundle in mController.mBundlesToDownload)
			{
				// Completed bundles add nothing to wait for. Not-downloaded bundles are fetched
				// with priority 1 and stopPriority true, and any other state reuses the existing
				// download.
				DownloadState bundleState = DownloadManager.GetDownloadState(bundle);
				switch(bundleState)
				{
				case DownloadState.Completed:
                    HandleCompletedDownload(bundle);
					break;
				case DownloadState.NotDownloaded:
                    HandleNotDownloaded(bundle);
					break;
				default:
                    HandleDefaultDownloadState(bundle);
					break;
				}
			}
		}

        public override void ExitState()
        {
            base.ExitState();
        }

        void HandleCompletedDownload(string asset)
        {
            // All good, nothing further needed 
        }

        void HandleNotDownloaded(string asset)
        {
            mDownloads.Add(DownloadManager.FetchAssetBundle(asset, OnAssetDownloaded, 1, true));
        }
        void HandleDefaultDownloadState(string asset)
        {
            IDownload download = DownloadManager.GetDownloadByName(asset);
            mDownloads.Add(download);
            // Subscribing before StartDownload means a completion raised during that call still
            // reaches OnAssetDownloaded.
            download.CompleteCallbackEvent += OnAssetDownloaded;
            download.StartDownload();
        }


		private void OnAssetDownloaded(IDownload download)
		{
			// Callbacks for downloads not in the set are ignored. After a failure clears the set,
			// the remaining downloads' completions therefore do nothing.
			if(!mDownloads.Remove(download))
				return;
			
			// The first failure sends "onDownloadFailed" and clears the set, so
			// "onDownloadCompleted" cannot follow it.
			if(download.IsFailed)
			{
				// Failure state
				mController.mDownloadWatcher.SendEvent("onDownloadFailed");
				
				mDownloads.Clear();
				return;
			}
			else if(mDownloads.Count == 0)
			{
				mController.mDownloadWatcher.SendEvent("onDownloadCompleted");
				
				mDownloads.Clear();
			}
		}
	}

    public class StateLoadSuccessful : NavigationState
    {
        public override void EnterState()
        {
            // Finish runs only after the new scene's load promise resolves. Unlike the download
            // states, base.EnterState is not called.
            mController.OnLoadSucceeded().Then(() => Finish()).Done();
        }
    }

    public class StateLoadFailed : NavigationState
    {
        public override void EnterState()
        {
            // Clears the next scene, pending bundles, task queue and current task before ending
            // the state.
            mController.ResetImpl();
            Finish();
        }
    }

    public class StateErrorPopup : NavigationState
    {
        public override void EnterState()
        {
			// Finish is passed as the popup's callback rather than being called here.
			GenericMessagePopup.Show(ErrorTitle, ErrorLoadingMess, Finish);
        }
    }

	private IPromise LoadSceneImpl(Scenes scene, ICollection<string> assetsToLoad)
	{
        // The loading screen is set up before the lock is taken, so it is configured even while
        // another load holds the lock.
        LoadingController.SetupNextLoadingScreen(mCurrentScene, scene, CurrentTaskData);

		TaldavexSingleton.Context.Logger.Silly("LoadSceneImpl " + scene);
		// The lock taken here is released, and input unblocked, whether the merge and unload succeed
		// or throw; a failure still reaches the caller.
		InputBlockerMask.AddBlockValue(1);
			return
				PromiseUtils.Lock(ref mLoadingLock)
					.ThenAsync(() => TaldavexSingleton.Context.MergeSaveGame(Deferred<object>.Success(null).Then(() =>
					{
						TaldavexSingleton.Context.Logger.Silly("MergeSaveGame");
						mCurrentScene.Unload(CurrentTaskData);
						
						List<String> bundles = new List<String>();
						// For example, ["caseA"] collects every known bundle whose name starts
						// with the root CaseUtils gives for "caseA".
						foreach (String forCase in assetsToLoad)
						{
							bundles.AddRange(ListCaseBundles(forCase).Keys);
						}
						// In flow tool mode the previous list is left in place instead of being
						// replaced.
						if (!FlowToolUtils.IsFlowTool)
						{
							mBundlesToDownload = bundles;
						}
						mNextScene = scene;
						GUIManager.CleanScene();
						// Sent after the bundle list and next scene are set, because the FSM
						// states read both.
						mPlayMakerFSM.SendEvent("OnCheckForDownload");

						TaldavexSingleton.Context.Logger.Silly("LoadScenePromise");
					})).Finally(() => PromiseUtils.Unlock(ref mLoadingLock)))
					.Finally(() => InputBlockerMask.AddBlockValue(-1));
    }

    void ResetImpl()
    {
        mNextScene = Scenes.None;
        // An empty array rather than null keeps the state loops and StartPreparedBundlesDownload
        // working.
        mBundlesToDownload = new string[0];
        mTasksData.Clear();
        mCurrentTaskData = null;
    }

    private static IEnumerator WaitForDownloadManager()
    {
        while(!DownloadManager.Initialized)
            yield return null;
    }

    private void SetupQueuedTasksImpl(IList<TaskData> tasksData)
    {
        // The warning is only informational; the queue is replaced either way.
        if(!mTasksData.IsEmpty && !IsFlowTool)
        {
            Debug.LogWarning("Trying to add queued task to a non empty queue.");
        }

        mTasksData.Replace(tasksData);
    }

    private bool LoadNextQueuedSceneImpl()
    {
        if(mTasksData.IsEmpty)
            return false;
        LoadSceneFromTask(mTasksData.Pop()).Done();
        return true;
    }

	private IPromise LoadNextQueuedScenePromiseImpl()
	{
		// An empty queue yields a failed promise carrying InvalidOperationException.
		if(mTasksData.IsEmpty)
			return Deferred<object>.Failure(new InvalidOperationException());
		// Runs over the whole queue before each pop, inserting a syringe task after the first
		// KillDialog still queued.
		mTasksData.Replace(CheckForSyringeMinigameToAdd(mTasksData.TasksData));
		return LoadSceneFromTask(mTasksData.Pop());
	}

	private IPromise<bool> CheckForAutoPlayedFragmentImpl()
	{
		// Unused fragments are completed first. A found fragment resolves true only after its
		// scene load finishes; no fragment resolves false without loading anything.
		return ArticyData.CompleteUnusedFragments()
			.ThenAsync<TaskData>(() => GameData.Instance.CheckForAutoPlayedFragment()).
            ThenAsync(data  => {
                if(data != null)
                    return LoadSceneFromTask(data).ThenAsync(() => Deferred<bool>.Success(true));
                else
                    return Deferred<bool>.Success(false);
            });
	}

    public static IPromise ReloadCurrentScene()
    {
        // Reloads using mCurrentTaskData, so a current task must exist. Because that task is also
        // the current one inside LoadSceneFromTask, it is passed to CompleteTask before it is
        // replayed.
        return SceneSingleton<NavigationController>.Instance.LoadSceneFromTask(SceneSingleton<NavigationController>.Instance.mCurrentTaskData);
    }

    private IPromise LoadSceneFromTask(TaskData data)
    {
        // Recorded before the lock is taken, so it changes even while an earlier load holds the
        // lock.
        mLastTaskSide = data.TaskSide;

        LoadingController.SetupNextLoadingScreen(mCurrentScene, data.Scene, data);

        return PromiseUtils.Lock(ref mLoadingLock)
            .Then(() =>
                  {
                      if(CurrentTaskData != null)
                      {
                          // The outgoing task is completed before mCurrentTaskData is replaced
                          // below.
                          GameData.Instance.CompleteTask(CurrentTaskData);
                      }
                      mNextScene = data.Scene;
                      // A HiddenClue or HiddenObject task downloads nothing here, even when it
                      // names a bundle.
                      if (String.IsNullOrEmpty(data.BundleToLoad) ||
                          data.Type == TaskData.TaskType.HiddenClue ||
                          data.Type == TaskData.TaskType.HiddenObject)
                      {
                          mBundlesToDownload = new string[0];
                      }
                      else
                      {
                          mBundlesToDownload = new []{data.BundleToLoad};
                      }
                      mCurrentTaskData = data;

                      GUIManager.CleanScene();
                  })
            .ThenAsync(() => PromiseUtils.Unlock(ref mLoadingLock))
            .Then(() => {
                mPlayMakerFSM.SendEvent("OnCheckForDownload");
            });
    }

    private IPromise OnLoadSucceeded()
    {
		return LoadNewScene();
    }

	private IPromise LoadNewScene()
	{
        CheatMenu.Close();
		// PreLoad receives the scene being left. mCurrentScene changes before LoadLevel resolves,
		// so PreviousScene and the current scene already reflect the new scene during the load.
		return mNextScene.PreLoad(mCurrentScene)
				  .ThenAsync(() =>
					{
						mPreviousScene = mCurrentScene;
						mCurrentScene = mNextScene;
	                    
                        if(!string.IsNullOrEmpty(mNextScene.UnityScene))
                        {
							mWillLoadSceneEvent.Invoke(mNextScene);
                        }
						return mNextScene.LoadLevel();
					});
	}

    public static bool IsCaseDownloaded(string caseName)
    {
        // NaN compares false, so a failed download or a case with no bundles counts as not
        // downloaded.
        return CaseDownloadProgress(caseName) >= 1.0f;
    }

    public static float CaseDownloadProgress(string caseName)
    {
        return BatchDownloadProgress(ListCaseBundles(caseName));
    }

    public static IDictionary<string, IDownload> ListCaseBundles(string caseName)
    {
        Dictionary<string, IDownload> bundlesOfCase = new Dictionary<string, IDownload>();
        string rootOfCase = CaseUtils.GetBundleNameForCase(caseName);
        foreach(var kvp in DownloadManager.KnownBundles)
        {
            // Matching is an ordinal, case-sensitive prefix test on the bundle name.
            if(kvp.Key.StartsWith(rootOfCase, StringComparison.Ordinal))
            {
                bundlesOfCase.Add(kvp.Key, kvp.Value);
            }
        }
        return bundlesOfCase;
    }

    public static float BatchDownloadProgress(ICollection<string> bundleNames)
    {
        Dictionary<string, IDownload> bundles = new Dictionary<string, IDownload>(bundleNames.Count);
        foreach(string bundleName in bundleNames)
        {
            // A repeated name makes Dictionary.Add throw ArgumentException.
            bundles.Add(bundleName, DownloadManager.GetDownloadByName(bundleName));
        }
        return BatchDownloadProgress(bundles);
    }

    public static float BatchDownloadProgress(IDictionary<string, IDownload> bundles)
    {
        // An empty set starts as not done, so 0/0 produces NaN.
        bool allBundlesDownloaded = bundles.Count > 0;
        long totalBytes = 0;
        long receivedBytes = 0;

        foreach(var kvp in bundles)
        {
            IDownload bundle = kvp.Value;
            // Every bundle adds its size to the total, including queued ones that add nothing
            // received.
            totalBytes += bundle.TotalBytes;
            
            DownloadState state = bundle.CurrentState;
            switch(state)
            {
                case DownloadState.NotDownloaded:
                {
                    // The first NotDownloaded bundle met returns 0, and the first Failed one
                    // returns NaN, whichever comes first in enumeration.
                    return 0.0f;
                }
                case DownloadState.Queued:
                {
                    allBundlesDownloaded = false;
                    break;
                }
                case DownloadState.Requesting:
                case DownloadState.Downloading:
                {
                    receivedBytes += bundle.ReceivedBytes;
                    allBundlesDownloaded = false;
                    break;
                }
                case DownloadState.Completed:
                case DownloadState.InCache:
                {
                    receivedBytes += bundle.TotalBytes;
                    break;
                }
                case DownloadState.Failed:
                {
                    return float.NaN;
                }
                default:
                {
                    // An unrecognised state is logged and adds only its size to the total.
                    Debug.LogError("Don't know what to do with download state " + state);
                    break;
                }
            }
        }

        // Example: bundles of 100 and 300 bytes, the first Completed and the second Downloading
        // with 150 received, give (100 + 150) / 400 = 0.625.
        return allBundlesDownloaded ? 1.0f : (float)receivedBytes / totalBytes;
    }

    public static List<string> RequestBundlesFromCaseName(string caseName)
    {
        string rootOfCase = CaseUtils.GetBundleNameForCase(caseName);
        List<string> bundlesToDownload = new List<string>();
        // Uses the same prefix test as ListCaseBundles but returns only the names.
        foreach(string bundleName in DownloadManager.KnownBundles.Keys)
        {
            if(bundleName.StartsWith(rootOfCase, StringComparison.Ordinal))
            {
                bundlesToDownload.Add(bundleName);
            }
        }

        return bundlesToDownload;
    }

    public static IPromise<IDictionary<string, IAssetBundle>> RequestCaseDownload(string caseName)
    {
        if(!DiskSpaceUtils.SpaceRequirementIsMet)
        {
            return Deferred<IDictionary<string, IAssetBundle>>.Failure(new Exception("Not enough disk space available. Aborting download."));
        }

        List<string> bundlesToDownload = RequestBundlesFromCaseName(caseName);
        // A case with no matching bundles takes StartBundlesDownload's empty path and resolves
        // with null.
        return StartBundlesDownload(1, false, bundlesToDownload.ToArray());
    }
   
    // for showing dialog language length

    private static bool mLengthTextCheatIsEnable = false;

    public static bool LengthTextCheatIsEnable{
        get { return mLengthTextCheatIsEnable; }
    }

    private static bool mCaseProgressionDisplay = false;

    /// <summary>
    /// Passed by ref to PromiseUtils.Lock and Unlock so that LoadSceneImpl and LoadSceneFromTask
    /// take turns.
    /// </summary>
    private bool mLoadingLock;

    TaskData.Side mLastTaskSide;
    public static TaskData.Side LastTaskSide{ get { return Instance.mLastTaskSide; } }

    #region Cheats

    /// <summary>
    /// Registers seven cheat items whose IDs OnDisable removes. Both lists must use the same IDs.
    /// </summary>
    public void OnEnable()
	{
		CheatMenu.AddAction("ncClearBundles", "Clear bundle cache", KeyCode.Delete, () => Debug.Log(Caching.CleanCache()));
		CheatMenu.AddLabel("ncCacheStats", () => String.Format("Bundle cache: {0}/{1}", Caching.spaceOccupied.ToStorageString(), Caching.maximumAvailableDiskSpace.ToStorageString()));
        
		CheatMenu.AddToggle("DisplayTextLength", "Display Text Length", KeyCode.X, () => mLengthTextCheatIsEnable, value => mLengthTextCheatIsEnable = value);
		CheatMenu.AddToggle("DisplayCaseProgression", "Case %", KeyCode.Minus, () => mCaseProgressionDisplay, value => mCaseProgressionDisplay = value);
		// The setting is stored in PlayerPrefs and read back as enabled whenever the value is
		// above 0.
		CheatMenu.AddToggle(DisableSavePref, "Disable Save", KeyCode.Slash,
			() => PlayerPrefs.GetInt(DisableSavePref, 0) > 0,
			val => { PlayerPrefs.SetInt(DisableSavePref, val ? 1 : 0); });

        CheatMenu.AddToggle("LFPStoggle", "Low FPS (5)", KeyCode.None,
                            () => Application.targetFrameRate == 5,
                            value =>
                            {
                                if(value)
                                {
                                    // Unity ignores targetFrameRate while vSync is on, so vSync is
                                    // turned off first. Switching the cheat off restores vSync and
                                    // sets -1, the platform default.
                                    QualitySettings.vSyncCount = 0;
                                    Application.targetFrameRate = 5;
                                }
                                else
                                {
                                    QualitySettings.vSyncCount = 1;
                                    Application.targetFrameRate = -1;
                                }
                            }
        );

        // Shows as on whenever the platform is not mobile. Turning it on simulates the Windows
        // editor config and turning it off simulates the macOS editor config.
        CheatMenu.AddToggle("DesktopGUI", "Desktop GUI", KeyCode.None, () => !PlatformConfig.IsMobile, value => {
                if(value)
                {
                    PlatformConfig.SimulatePlatformSpecificConfig(Platform.Windows_Editor);
                }
                else
                {
                    PlatformConfig.SimulatePlatformSpecificConfig(Platform.MacOS_Editor);
                }
        });
    }

    public void OnDisable()
    {
        CheatMenu.RemoveItem("LFPStoggle");
        CheatMenu.RemoveItem("ncClearBundles");
        CheatMenu.RemoveItem("ncCacheStats");
        CheatMenu.RemoveItem("DisplayTextLength");
        CheatMenu.RemoveItem("DisplayCaseProgression");
        CheatMenu.RemoveItem(DisableSavePref);
        CheatMenu.RemoveItem("DesktopGUI");
    }

    #endregion

    #region Wrapper around MTPT internal class

    public void Start()
    {
        mDownloadWatcher = GetComponent<DownloadWatcher>();
        // GetComponentsInChildren skips inactive objects by default, so states on inactive
        // children get no controller.
        foreach(var state in GetComponentsInChildren<NavigationState>())
        {
            state.mController = this;
        }
    }

    public void ShowLoading()
    {
    }

    public void HideLoading()
    {
    }

    public void ShowError(string message)
    {
        // Only logs the message; nothing is shown to the player.
        Debug.LogError(message);
    }

    public void HideError()
    {
    }

    #endregion

    #region Correctly Setup StateMachine
    public override void Awake()
    {
        // base.Awake runs first, because the tag assignment and Reset both go through the static
        // Instance accessor. ImportantBundles is static, so assigning it here drops any earlier
        // entries.
        base.Awake();
        Instance.tag = gameObject.name;
        ImportantBundles = new List<IDownload>();
        Reset();
    }
    #endregion

}
