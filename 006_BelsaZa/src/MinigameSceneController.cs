/*
 * Hosts a minigame scene. Awake instantiates the minigame prefab named by the current navigation
 * task. Start, or Ready for kill-style tasks, builds the top panel, runs the countdown and starts
 * gameplay. When the minigame finishes, Completed or CompletedKillDialog builds a score screen
 * model from the task, grants energy equal to the panel model's CurrentStep, records the task and
 * shows the score screen. Quitting that screen loads the next queued scene or returns to the case
 * scene. The KillMinigame flag, set while loading kill-dialog and launch tasks, moves GUI setup
 * from Start to Ready.
 */
using UnityEngine;
using System.Collections.Generic;
using BelsaZa;
using ArticyEngine;
using ArticyEngine.Structures;
using Taldavex.Promise;
using Minigames;
using System.Diagnostics;
using System;
public class MinigameSceneController : Minigames.Internal.MinigameController
{
    /// <summary>
    /// Its CurrentStep is the energy granted on completion, copied into queued kill dialogs and
    /// logged to analytics.
    /// </summary>
    private BelsaZa.MinigameTopPanelModel mMinigameTopPanelModel;
    private BelsaZa.MinigameTopPanelView mMinigameTopPanelView;

    private BelsaZa.WhiteCountdownModel mWhiteCountdownModel;

    private BelsaZa.ScoreScreen_MinigameModel mScoreScreenModel;
    private BelsaZa.ScoreScreen_MinigameView mScoreScreenView;

    [SerializeField]
    private GameObject mMinigameTopPanelContainer;
    [SerializeField]
    private GameObject mCountdownContainer;
    [SerializeField]
    private GameObject mScorescreenContainer;
    [SerializeField]
    private GameObject mBackgroundBlackFilter;
    [SerializeField]
    private GameObject mBackgroundWhiteFilter;

    [SerializeField]
    private GameObject mDefaultMinigame;

    /// <summary>
    /// Created in Awake from the task's prefab name; stays null when no prefab is chosen, which
    /// Start uses to spot a dialog-driven launch.
    /// </summary>
    private GameObject mMiniGame;  
    /// <summary>
    /// True for KillDialogData and MinigameLaunchTask tasks; it moves InitGUI from Start to Ready,
    /// skips the last LoadingController.End in InitGUI, and is passed negated to the top panel
    /// model.
    /// </summary>
    private bool KillMinigame = false;
    /// <summary>
    /// Invoked once by KillQuit for kill-dialog tasks and then set to null.
    /// </summary>
    public static Action KillAnim;
    public int CurrentReward { get; private set; }
    public float CurrentStepTime { get; set; }

    /// <summary>
    /// When true, StartGameplay leaves energy depletion off, and StartEnergyDepletion must be
    /// called later.
    /// </summary>
    public bool DelayEnergyDepletion { get; set; }

    public override void Awake()
    {
        base.Awake();

        // Add chosen minigame into screen
        if (NavigationController.CurrentTaskData as MinigameData != null)
        {
            // MinigameData supplies the prefab name through TaskName.
            mMiniGame = CoreEngine.BundleManager.AssetLoader.Instantiate<GameObject>((NavigationController.CurrentTaskData as MinigameData).TaskName);
        }
        else
        {
            // Other task types go through LoadCustomAddedMinigame, which also sets KillMinigame.
            LoadCustomAddedMinigame();
        }
    }

    private void LoadCustomAddedMinigame()
    {
        // get more Task Data types if it is not MinigameTask
        TaskData data = NavigationController.CurrentTaskData;
        // With no task data nothing is instantiated, and mMiniGame stays null.
        if (data == null)
            return;

        if (data is KillDialogData)
        {
            KillDialogData KillData = NavigationController.CurrentTaskData as KillDialogData;
            // Kill dialogs load the prefab named by TaskName; launch tasks use PrefabName instead.
            mMiniGame = CoreEngine.BundleManager.AssetLoader.Instantiate<GameObject>(KillData.TaskName);
            KillMinigame = true;
        }
        else if (data is MinigameLaunchTask)
        {
            mMiniGame = CoreEngine.BundleManager.AssetLoader.Instantiate<GameObject>((data as MinigameLaunchTask).PrefabName);
            KillMinigame = true;
        }
        else
        {
            // Unknown task types only log, leaving mMiniGame null.
            UnityEngine.Debug.LogError(string.Format("Starting a minigame with wrong task: {0}", NavigationController.CurrentTaskData.GetType().Name));
        }
    }

    public void Start()
    {
        // this Minigame is Directly from CaseController, do not call it otherwise.
        if (mMiniGame == null && NavigationController.CurrentTaskData is DialogData)
        {
            // Returns before the GUI, the music and the cheat action are set up.
            return;
        }
        // Kill Minigames Custom Willl call this InitGUI directly
        if (!KillMinigame)
        {
            // Kill-style minigames build the GUI from Ready instead.
            InitGUI();
        }

        PlayMiniGameMusic();

        // The S cheat closes the menu and runs Completed as if the minigame were won; OnDisable
        // removes the entry by the same "mgSkip" id.
        CheatMenu.AddAction("mgSkip", "Skip", KeyCode.S, () =>
        {
            CheatMenu.Close();
            Completed();
        });
    }

    public void OnDisable()
    {
        CheatMenu.RemoveItem("mgSkip");
    }

    public override void OnDestroy()
    {
        if (mScoreScreenModel != null)
        {
            // Removes the quit handler that Completed attached, so the model no longer calls back
            // into this destroyed controller.
            mScoreScreenModel.OnQuitScoreScreen -= OnQuitClicked;
        }
    }

    protected void Reset()
    {
        // Reruns the whole Start sequence, including the cheat registration.
        Start();
    }

    private void InitGUI()
    {
        // Init countdown GUI
        mWhiteCountdownModel = new BelsaZa.WhiteCountdownModel();
        // The third argument is true for standard minigames and false for kill-style ones.
        mMinigameTopPanelModel = new BelsaZa.MinigameTopPanelModel(mBackgroundWhiteFilter, mBackgroundBlackFilter, !KillMinigame);
                
        // Start loading the GUI
        GUIManager.ShowUI<MinigameTopPanelView>(mMinigameTopPanelModel, () => {}, false, mMinigameTopPanelContainer, true, false, true).Then((view) => 
        {
            mMinigameTopPanelView = view;
        }).Then(

        ()=>{
               if(ShouldStartMinigameOnLoad())
               {
                    StartMinigameIntro();
               }
               else
               {
                    LoadingController.End();
                    HideGUI();
               } 
        }).Then(

        ()=>{
             if(!KillMinigame)
             {
                    LoadingController.End();
             }
        }
        ).Done();

    }

    public bool ShouldStartMinigameOnLoad()
    {
        // Reads as !(CurrentTaskData is KillSyringeLaunchTask); null task data also gives true.
        return NavigationController.CurrentTaskData is KillSyringeLaunchTask == false;
    }

    public void StartMinigameIntro()
    {
        // The countdown starts right after the intro call, and gameplay begins only when the
        // countdown view invokes its callback.
        Minigames.Internal.BaseMinigame.Instance.StartIntro();
        StartCountdown();
    }

    public void ShowGUI()
    {
        mMinigameTopPanelContainer.SetActive(true);
        mScorescreenContainer.SetActive(true);

        // Needs the panel view that InitGUI stores; it is null before that view loads.
        mMinigameTopPanelView.TriggerOpenSequence();
    }

    public void HideGUI()
    {
        mMinigameTopPanelContainer.SetActive(false);
        mScorescreenContainer.SetActive(false);
    }

    private void StartCountdown()
    {
        // StartGameplay is the countdown view's completion callback.
        GUIManager.ShowUI<WhiteCountdownView>(mWhiteCountdownModel, new Action(StartGameplay), false, mCountdownContainer, true, false, true).Done();
    }

    private void PlayMiniGameMusic()
    {
        // Ducks the main playlist to 0.01 over 0.2 s under the stinger; DelayedSound restores it
        // 0.5 s later.
        AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 0.01f, 0.2f);
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Ready_Go_Stinger");
        // Invoke finds the method by its name string, so renaming DelayedSound stops the call.
        Invoke("DelayedSound", 0.5f);
    }

    private void DelayedSound()
    {
        // Fades the main playlist back to full volume over 3 s.
        AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 1f, 3f);
        // NO NEED to play minigame music if we are going into kill dialog.
        if (NavigationController.CurrentTaskData is KillDialogData)
            return;

        // Null task data falls through to the white playlist.
        if (NavigationController.CurrentTaskData != null && NavigationController.CurrentTaskData.TaskSide == TaskData.Side.Black)
        {
            DarkTonic.MasterAudio.MasterAudio.StartPlaylist("Game_Black_Music");

        }
        else
        {
            DarkTonic.MasterAudio.MasterAudio.StartPlaylist("Game_White_Music");
        }
    }

    private void OnScoreScreenLoaded(ScoreScreen_MinigameView view)
    {
        mScoreScreenView = view;

        // When the score text is shown in the score screen, animate the score text from the main GUI to the animating position in the score screen GUI.
        mMinigameTopPanelView.StartRewardTextAnimation(mScoreScreenView.EnergyTextDummy);
    }

    private void StartGameplay()
    {
		Minigames.Internal.BaseMinigame.Instance.StartGameplay();

        if (!DelayEnergyDepletion)
        {
            StartEnergyDepletion();
        }
    }

    public void StartEnergyDepletion()
    {
        // The top panel view drives energy depletion.
        mMinigameTopPanelView.StartGameplay();
    }

    [Conditional("CHEAT_ENABLED")]
    private void CreateStubMinigame()
    {
        // Tries the bundled "Default" prefab first and falls back to the serialized
        // mDefaultMinigame; calls to this method are dropped unless CHEAT_ENABLED is defined.
        mMiniGame = CoreEngine.BundleManager.AssetLoader.Instantiate<GameObject>("Default");

        //Load stub mini game.
        if (mMiniGame == null)
        {
            mMiniGame = GameObject.Instantiate(mDefaultMinigame) as GameObject;
        }
    }

    /// <summary>
    /// Registers event handler delegates for various elements
    /// </summary>
    private void RegisterCallbacks()
    {
        mScoreScreenModel.OnQuitScoreScreen += OnQuitClicked;
    }

    public void CompletedKillDialog()
    {
        // Refreshes the panel before its CurrentStep is read below.
        mMinigameTopPanelView.ForceUpdate();
        if (!NavigationController.HasInstance || NavigationController.CurrentTaskData == null)
        {
            UnityEngine.Debug.LogError("No Current Task Data! Using default minigame scorescreen model.");
            mScoreScreenModel = new BelsaZa.ScoreScreen_MinigameModel();
        }
        else
        {
            // Reached from Completed only for KillDialogData tasks.
            KillDialogData data = NavigationController.CurrentTaskData as KillDialogData;

            string minigameModel = data.TaskName;
            // Strips a leading "PD_" and a trailing "_Kill" in one pass, so "PD_Knife_Kill"
            // becomes "VG_Knife".
            string outputObject = "VG_" + System.Text.RegularExpressions.Regex.Replace(minigameModel, @"^PD_|_Kill$", string.Empty);
            string description = data.GetSmallDescription();
            string reward;
            // The title depends on whether the victim was freed.
            if (data.IsVictimFreed)
            {
                reward = LocalizationManager.GetLocal("KILL_KNIFE_MAIN_TITLE_FREED");
            }
            else
            {
                reward = LocalizationManager.GetLocal("KILL_KNIFE_MAIN_TITLE");
            }
            mScoreScreenModel = new BelsaZa.ScoreScreen_MinigameModel(description, outputObject, NavigationController.CurrentTaskData.TaskSide == TaskData.Side.Black, true, reward);
        }

        // The energy granted equals the panel's current step, so step 7 gives 7 energy.
        ResourcesHelper.GiveResource(ResourceType.Energy, mMinigameTopPanelModel.CurrentStep);

        // Only add to the completed task if FTUE is completed.
        // It is possible that epilogue step completes this task in EPILOGUE_CUSTOM_TASK_COMPLETED
        if (FTUEUtils.IsFtueCompleted)
        {
            GameData.Instance.CompleteTask(NavigationController.CurrentTaskData);
        }

        // The score screen loads asynchronously, but the quit handlers below go on the model at
        // once.
        GUIManager.ShowUI<ScoreScreen_MinigameView>(mScoreScreenModel, new System.Action(() => { }), false, mScorescreenContainer, true, false, true).Then((view) =>
        {
            OnScoreScreenLoaded(view);
        }).Done();

        // HUD disappear, happens after the score screen is clicked, but right after the AutoplayFragment so its gone, added it in again
        mScoreScreenModel.OnQuitScoreScreen += HideGUI;

        // Right after score screen is done, animate the Dialog again
        mScoreScreenModel.OnQuitScoreScreen += Dialog.KillDialogState.instance.AnimationAfterScoreScreen;
    }

    /// <summary>
    /// Called when the user reaches 100% satisfaction
    /// and successfully finish the minigame
    /// </summary>
    public override void Completed()
    {
        if (!NavigationController.HasInstance || NavigationController.CurrentTaskData == null)
        {
            UnityEngine.Debug.LogError("No Current Task Data! Using default minigame scorescreen model.");
            mScoreScreenModel = new BelsaZa.ScoreScreen_MinigameModel();
        } 
        else
        {
            if (NavigationController.CurrentTaskData is KillSyringeLaunchTask)
            {              
                // Writes the score into queued kill dialogs and quits straight away, with no score
                // screen, energy grant or task completion.
                SetSyringeMinigameScore();
                OnQuitClicked();
                return;
            }

            if (NavigationController.CurrentTaskData is KillDialogData)
            {
                // If the panel view never loaded, it is built first and CompletedKillDialog runs
                // after the load, because that method calls ForceUpdate on the view.
                if (mMinigameTopPanelView == null)
                {
                    mMinigameTopPanelModel = new BelsaZa.MinigameTopPanelModel(mBackgroundWhiteFilter, mBackgroundBlackFilter, !KillMinigame);
                    GUIManager.ShowUI<MinigameTopPanelView>(mMinigameTopPanelModel, () => { }, false, mMinigameTopPanelContainer, true, false, true).Then((view) =>
                    {
                        mMinigameTopPanelView = view;
                    }).Then(CompletedKillDialog).Done();
                }
                else
                {
                    CompletedKillDialog();
                }

                return;
            }

            // Gets in the minigame Object Outputs
            List<Entity> outputObjects = ((MinigameData)NavigationController.CurrentTaskData).Minigame.OutputObjects.Deserialize<Entity>();

            // With no outputs, the default score screen model is used.
            if (outputObjects.Count == 0)
            {
                if (mMiniGame != null) { UnityEngine.Debug.LogError("Minigame OutputObject is Empty for " + mMiniGame.name); }
                mScoreScreenModel = new BelsaZa.ScoreScreen_MinigameModel();
            }
            else
            {
                string outputObjectName = string.Empty;

                // Shows the raw name when locales are off, and otherwise the localized text keyed
                // by TechnicalName.
                if (FlowToolUtils.NoLocale)
                {
                    outputObjectName = outputObjects[0].Name;
                }
                else
                {
                    outputObjectName = LocalizationManager.GetLocal(outputObjects[0].TechnicalName);
                }

                // The asset name always comes from the first output's Name, so "Lamp" gives
                // "Asset_Output_Lamp".
                string outputObject = string.Format("Asset_Output_{0}", outputObjects[0].Name);
                mScoreScreenModel = new BelsaZa.ScoreScreen_MinigameModel(outputObjectName , outputObject, NavigationController.CurrentTaskData.TaskSide == TaskData.Side.Black);
            }
        }

        ResourcesHelper.GiveResource(ResourceType.Energy, mMinigameTopPanelModel.CurrentStep);
        // The cost is settled at completion. For stars, the task cost is added to the case's
        // SpentStars. For cash, the amount recorded at launch is spent.
        if (NavigationController.mTodoLastResourcesUsed == ResourceType.Star)
        {
            TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(NavigationController.CurrentCase).SpentStars.Value += NavigationController.CurrentTaskData.GetTaskCost();
        }
        if (NavigationController.mTodoLastResourcesUsed == ResourceType.Cash)
        {
            ResourcesHelper.SpendResource(ResourceType.Cash, "PlayMinigame", NavigationController.mTodoLastResourcesUsedAmount, 1);
        }

        // Only add to the completed task if FTUE is completed.
        // It is possible that epilogue step completes this task in EPILOGUE_CUSTOM_TASK_COMPLETED
        if (FTUEUtils.IsFtueCompleted)
        {
            GameData.Instance.CompleteTask(NavigationController.CurrentTaskData);
        }
		
        GUIManager.ShowUI<ScoreScreen_MinigameView>(mScoreScreenModel, new System.Action(() => { }), false, mScorescreenContainer, true, false, true).Then((view) =>
        {
            OnScoreScreenLoaded(view);
        }).Done();
        // Subscribed after ShowUI; OnDestroy removes it again.
        mScoreScreenModel.OnQuitScoreScreen += OnQuitClicked;
    }

    private void SetSyringeMinigameScore()
    {
        // Every queued KillDialog task gets the current step as its energy reward; other tasks are
        // left unchanged.
        var Tasks = NavigationController.QueuedTasks.TasksData;

        for(int i = 0; i < Tasks.Count;++i)
        {
            TaskData T = Tasks[i];
            if (T.Type == TaskData.TaskType.KillDialog)
            {
                KillDialogData data = T as KillDialogData;                
                data.EnergyRewardAmount = mMinigameTopPanelModel.CurrentStep;
            }

        }
    }

	// When its an ftue first time, qurey this
	public override void Ready() {
        // Kill-style minigames build their GUI here instead of in Start.
        if (KillMinigame)
        {
            InitGUI();
        }

        // only track this if FTUE first time.
        if (!FTUEUtils.IsFtue2Completed)
        {
            string eventName = "Minigames;Start";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters.Add("Minigame_Name", NavigationController.CurrentTaskData.TaskName);
            FenteRaAnalytics.LogEvent(eventName, parameters, FenteRa.Analytics.TargetedAnalytics.All);
        }
	}


    public override void PositiveFeedback(Vector3 position)
    {
    }

    public override void MissedFeedback(Vector3 position)
    {
    }

    public override void FoundLastElement(bool? doubled = null)
    {   
        // Stops the panel's gameplay before the stingers, quest events and analytics.
        mMinigameTopPanelView.StopGameplay();

        AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 0.01f, 0.5f);
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Success_Stinger");


        // Track minigame or dialog task completion for Quest
        QuestController.SendAddEvent(QuestController.QuestAction.PlayMinigame, 1);
        QuestController.SendAddEvent(QuestController.QuestAction.PlayTask, 1);

        if (Minigames.Internal.BaseMinigame.HasInstance)
        {
            IMinigame minigame = Minigames.Internal.BaseMinigame.Instance;
            // The event name is made of the first two dot-separated parts of the type's full name,
            // so "A.B.Game" gives "A;B"; a type with no namespace gives one part and is not
            // logged.
            string[] sides = minigame.GetType().ToString().Split('.');
            if (sides.Length >= 2)
            {

                var eventName = $"{sides[0]};{sides[1]}";

                // mUID for difficulty
                string preset = minigame.Preset.mUID;
                // Takes the text after the last dot, so "Presets.Hard" gives "Hard"; with no dot,
                // LastIndexOf gives -1 and the whole string is kept.
                string difficulty = preset.Substring(preset.LastIndexOf('.') + 1);

                Dictionary<string, object> parameters = new Dictionary<string, object>()
                {
                    { "case_name", NavigationController.CurrentCaseLogName },
                    { "difficulty", difficulty },
                    { "energy_given", mMinigameTopPanelModel.CurrentStep },
                };
                // "doubled" is added only when the caller supplies it.
                if (doubled != null)
                    parameters["doubled"] = doubled.Value;

                FenteRaAnalytics.LogEvent(eventName, parameters, FenteRa.Analytics.TargetedAnalytics.All);

            }
        }
    }

    private void KillQuit()
    {
        if (NavigationController.CurrentTaskData is KillDialogData)
        {
            // Other task types leave KillAnim untouched.
            KillAnim();
            KillAnim = null;
            return;
        }
    }

    private void OnQuitClicked()
    {
        // Navigation happens only while this component is enabled. If LoadNextQueuedScene returns
        // true, that queued scene takes over. Otherwise the case scene is loaded with its bundle,
        // unless an auto-played fragment is running.
        if (enabled && NavigationController.HasInstance && !NavigationController.LoadNextQueuedScene())
        {
            NavigationController.CheckForAutoPlayedFragment().Then(isAutoPlay => {
                if (isAutoPlay == false){
                    NavigationController.LoadScene(Scenes.CaseScene,
                        DexterUtils.CaseUtils.GetBundleNameForCase(NavigationController.CurrentCase));
                }
            }).Done();
        }
    }
}
