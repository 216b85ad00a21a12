/*
 * Sets up a hidden object scene when this state is entered, and hands control back once the launch
 * screen closes. EnterState either reuses a scene list already assigned on this object and
 * finishes at once, or it ensures a flow context exists, downloads bundles, loads and instantiates
 * the scene prefab through InitializeScene, and then shows a launch view. The scene content and
 * scene view stay hidden, and the controller stays disabled, until OnCloseHoLaunch turns them on
 * and calls Finish. OnCloseHoLaunch reads mHoSceneContent and mSceneView, which are set inside
 * InitializeScene's promise chain before the launch view is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelsaZa;
using CoreEngine;
using CoreEngine.BundleManager;
using CoreEngine.TimeTracker;
using Taldavex.Promise;
using HiddenObjectCommon;
using JetBrains.Annotations;
using SaveData;
using SwrveAnalytics;
using UnityEngine;

public class State_InitializeHiddenObjectScene : BaseUILogic
{
    private const string HoLaunchLocation = "HoLaunch";
    private const string HoSceneLocation = "HoScene";
    
    [SerializeField]
    private HiddenObjectSceneController mHiddenObjectSceneController;

    [SerializeField] private HiddenObjectList scene;

    private GameObject mHoSceneContent;
    private Ho_SceneView mSceneView;

    public State_InitializeHiddenObjectScene()
    {
    }

    public override void EnterState()
    {
        NavigationController.CurrentLocation = HoLaunchLocation;
        
        // When a scene list is serialized here, nothing is downloaded and no launch view appears.
        // The controller initializes from that list's pools and the state finishes immediately.
        if (scene != null)
        {
            mHiddenObjectSceneController.HiddenObjectsPools = scene.mHiddenObjectsPools;
            mHiddenObjectSceneController.Initilalize(false);
            Finish();
            return;
        }
        // A context is only created when none exists. The current task is used if it is one of the
        // three hidden object task types; otherwise the first queued task of those types is used.
        if (CaseFlowContext.Current.Type == CaseFlowContext.FlowType.None)
        {
            TaskData task;
            if (NavigationController.CurrentTaskData is HiddenCluesData ||
                NavigationController.CurrentTaskData is HiddenObjectSceneData ||
                NavigationController.CurrentTaskData is HiddenObjectExoticSceneData)
                task = NavigationController.CurrentTaskData;
            else
            {
                task = NavigationController.QueuedTasks.FirstOf(typeof(HiddenCluesData),
                    typeof(HiddenObjectSceneData), typeof(HiddenObjectExoticSceneData));
            }
            
            new CaseFlowContext(task).SetCurrent();
        }

        LockInputManager.DisableGameplayInput();
        
        // Keeps the controller idle while the scene loads. OnCloseHoLaunch re-enables it.
        mHiddenObjectSceneController.enabled = false;

        // This is read before InitializeScene runs, because InitializeScene may replace
        // CurrentTaskData with the next queued task.
        var isNormalLaunch = NavigationController.CurrentTaskData is HoLaunchTask;
        var hoName = CaseFlowContext.Current.Name;

        NavigationController.StartPreparedBundlesDownload(1, true)
            .ThenAsync<Ho_SceneView>(InitializeScene)
            .ThenAsync<GUIBaseView>(() =>
            {
                GUIManager.ShowDescription showDesc = new GUIManager.ShowDescription();
                // A HoLaunchTask gets the visible launch view; any other task gets the invisible
                // one. Both close through OnCloseHoLaunch.
                showDesc.viewType = isNormalLaunch ? typeof(HoLaunchGUIView) : typeof(HoLaunchInvisibleView);
                showDesc.model = new HoLaunchGUIModel(hoName);
                showDesc.onClose = OnCloseHoLaunch;
                showDesc.showModal = false;
                return GUIManager.ShowUI<GUIBaseView>(showDesc);
            }).Then(() =>
            {
                LoadingController.End();
            }).Done();

        base.EnterState();
    }

    private void OnCloseHoLaunch()
    {
        // Tournament flows skip ending the loading screen at this point.
        if (!NavigationController.IsTournament)
            LoadingController.End();
        
        if(CaseFlowContext.Current.LaunchTask != null)
            GameData.Instance.CompleteTask(CaseFlowContext.Current.LaunchTask);

        // Before the FTUE is completed, a generic helper with 5 hints is created. In tournaments,
        // the hint count comes from the tournament config. In every case the current helper is
        // then used.
        if (!FTUEUtils.IsFtueCompleted)
            HelperHolder.NewInstance(new Helper{IndiceCount = 5, IsGeneric = true});
        else if (NavigationController.IsTournament)
        {
            HelperHolder.NewInstance(new Helper{IndiceCount = SwrveConfig.Get<TournamentGlobalConfig>().GenericHelperHint, IsGeneric = true});
        }

        HelperHolder.HelperData.Use();

        // In flow tool mode the scene content stays hidden, but the scene view is still shown.
        if (!FlowToolUtils.IsFlowTool)
            mHoSceneContent.SetActive(true);

        mSceneView.gameObject.SetActive(true);
        NavigationController.CurrentLocation = HoSceneLocation;
        mHiddenObjectSceneController.enabled = true;
        Finish();   
    }

    private IPromise<Ho_SceneView> InitializeScene(IDictionary<string, IAssetBundle> assetBundles)
    {
        var userData = TaldavexSingleton.Context.CurrentUser.Value;

        var launchTask = NavigationController.CurrentTaskData;

        // The cast leaves LaunchTask null for any non-launch task. For a launch task, the next
        // queued task becomes current, so later checks such as HasTutorial read the scene task.
        CaseFlowContext.Current.LaunchTask = launchTask as HoLaunchTask;
        
        if (CaseFlowContext.Current.LaunchTask != null)
        {
            NavigationController.CurrentTaskData = NavigationController.QueuedTasks.Pop();
        }
        
        var hoName = NavigationController.IsTournament ? TournamentUtils.CurrentTournament.HoName : CaseFlowContext.Current.Name;
        Debug.Log("name? " + hoName);
        // Save data is looked up with the full name, while the asset name has "_exotic" removed.
        // For example, "Garden_exotic" loads the asset "Garden".
        var hoData = userData.GetHiddenObjectData( hoName);

        hoName = hoName.Replace("_exotic", string.Empty);
        // A null request resolves to a null prefab instead of failing the chain.
        IPromise<GameObject> loadBundlePromise = FenteRaUtils.LoadAssetAsync<GameObject>(hoName)
            .Promisify<AsyncResourceRequest>()
            .ThenAsync((AsyncResourceRequest request) =>  Deferred<GameObject>.Success(request != null ? request.Asset as GameObject : null));


        LockInputManager.DisableGameplayInput();
        
        return loadBundlePromise.ThenAsync<Ho_SceneView>((prefab) =>
        {
            // Without a prefab the controller is left unconfigured, but the UI is still shown so
            // the chain can continue.
            if (prefab == null)
            {
                Debug.Log("NOPE!");
                return HiddenObjectSceneController.ShowUI();
            }

            var go = GameObject.Instantiate(prefab);
            var ho_scene = go.GetComponent<HiddenObjectList>();
            mHiddenObjectSceneController.HiddenObjectsPools = ho_scene.mHiddenObjectsPools;
            mHiddenObjectSceneController.Clues = ho_scene.mClues;
            mHiddenObjectSceneController.mStarCount = hoData.FlooredStars.Get();
            mHiddenObjectSceneController.mDifficulty = 0;
            mHiddenObjectSceneController.mCurrentHOsName = hoName;
            mHiddenObjectSceneController.Initilalize(false);

            // Animated objects are only collected for tournaments, for tutorial tasks, or for time
            // attack before time attack has been learned.
            if (NavigationController.IsTournament ||
                NavigationController.CurrentTaskData.HasTutorial ||
                (!FTUEUtils.FTUEData.TimeAttackLearned.Get()
                    && HiddenObjectSceneController.GetGameType() == HiddenObjectSceneController.GameType.TimeAttack))
                mHiddenObjectSceneController.AnimatedObjects = ho_scene.FindEveryAnimatedObjects();

            if (!FTUEUtils.IsFtueCompleted)
            {
                // Tutorials are deferred until object finding starts.
                HiddenObjectSceneController.RegisterOnStartFindingObject(() =>
                    TutorialPlayer.PlayTutorials(NavigationController.CurrentTaskData, mHiddenObjectSceneController, null));
            }

            mHoSceneContent = go;
            // The scene content stays hidden until the launch view closes.
            mHoSceneContent.SetActive(false);

            return HiddenObjectSceneController.ShowUI();
        }).Then((Ho_SceneView hoSceneView) =>
        {
            mSceneView = hoSceneView;
            mSceneView.gameObject.SetActive(false);
        });
    }
}
