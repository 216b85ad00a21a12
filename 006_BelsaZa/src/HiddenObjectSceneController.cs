/*
 * Runs a hidden-object scene as a per-scene singleton. It chooses which scene objects and clues
 * the player must find, shows a limited number of them as word labels, turns taps into hits on
 * those objects, and drives the collect, hint, preview and end-of-game flow. Initilalize fills
 * mAccessibleHiddenObjects from pools and clues according to game type, difficulty and saved
 * score; label activation then moves objects into mChosenHiddenObjects, and a collected object
 * plays an outline animation before it leaves that list. Most static members forward to Instance
 * and return a default when none exists, and callback fields let other components react to
 * collects, countdowns, previews and hints. ShowUI must run before play, because scoring, the tap
 * radius and the label methods use the model and view it stores.
 */
using System;
using Taldavex.Promise;
using CoreEngine;
using System.Collections;
using System.Collections.Generic;
using BelsaZa;
using UnityEngine;
using ArticyEngine.Structures;

public sealed class HiddenObjectSceneController : SceneSingleton<HiddenObjectSceneController>, IDisposable, IFortuneWheelTutorialSceneController, ITutorialSceneController {
    /// <summary>
    /// Multiplying a screen DPI by this value and a length in centimetres gives pixels, as
    /// ComputeColliderRadius does, since one centimetre is about 0.3937 inches.
    /// </summary>
    public const float InchToCM = 0.39370078f;
    /// <summary>
    /// World-space amount that DoRaycast subtracts from the tap radius on each narrowing pass.
    /// </summary>
    private const float radiusReduction = 5f;
    /// <summary>
    /// Upper bound on objects to find in a tournament; SetDifficultyAndObjectToFind takes the
    /// smaller of this and the total number of pooled objects.
    /// </summary>
    private const int TournamentObjectCount = 60;
    public const float DelayBetweenOject = 4f;


    #region Serialized fields

    [SerializeField]
    private int mVisibilityThresholdInPercent = 5;

    [SerializeField]
    private GameObject mTutorialBoxContainer;

    [SerializeField]
    private Camera mHOCamera;

    [SerializeField]
    private Camera mUICamera;

    [SerializeField]
    private PlayMakerFSM mStateMachine;

    [SerializeField]
    private SpamClickMonitor mSpamMonitor;

    [SerializeField]
    private ActivityMonitor mActivityMonitor;

    [SerializeField]
    private AnimationClip mCollectedObjectAnimation;

    [SerializeField]
    private AnimationClip mFlashAnimation;

    [SerializeField]
    private Material mFlashMaterial;

    [SerializeField]
    private Material mSpriteOutlineMaterial;

    [SerializeField]
    private GameObject mHiddenObjectManipulation;

    #endregion

    /// <summary>
    /// While true, ColliderInPlayAreaImpl reports every collider as inside the play area once the
    /// timer is running. For FTUE cases, Initilalize sets it through HackChangeVisibility and wires
    /// it to the camera's zoom event.
    /// </summary>
    private bool mZoomOutHoVisibilityHack = false;

    /// <summary>
    /// Difficulty value that makes Initilalize queue every pooled object plus the enabled clues,
    /// with the count to find set to that total.
    /// </summary>
    public const int AllObjectDifficulty = 99;
    /// <summary>
    /// Number of word labels shown at once. GetWordBoxCount replaces it in Initilalize, and it
    /// clamps how many labels a shuffle or sorted page activates.
    /// </summary>
    private int mLabelCount = 3;
    /// <summary>
    /// Objects the player must find. It starts at 6 and is overwritten from config, the tournament
    /// cap or the accessible count, depending on the mode.
    /// </summary>
    private int mObjectToFind = 6;
    private int mHintUsed = 0;
    private IHo_SceneModel mModel;
    private AnimatedObjectsInHOScene mAnimatedObjects;
    public int mDifficulty = 0;
    public int mStarCount = 0;
    public int mTAStarsCount = 0;
    private List<HiddenObjectPool> mHiddenObjectsPools = new List<HiddenObjectPool>();
    private List<ClueObject> mClues = new List<ClueObject>();
    public int NumberOfLayers;
    /// <summary>
    /// Objects not yet shown as labels. ActivateAHiddenObject moves entries from here to
    /// mChosenHiddenObjects, and a shuffle moves them back.
    /// </summary>
    private List<HiddenObject> mAccessibleHiddenObjects = new List<HiddenObject>();
    /// <summary>
    /// Objects currently shown as labels; an entry leaves this list when its collect animation
    /// completes in OnCollectCompleted, or when a shuffle returns it to the accessible list.
    /// </summary>
    private List<HiddenObject> mChosenHiddenObjects = new List<HiddenObject>();
    /// <summary>
    /// Clues enabled for this task. InitClues returns this same list, and InitializeFirstsWords
    /// gives these clues the first label slots.
    /// </summary>
    private List<HiddenObject> mAccessibleClues = new List<HiddenObject>();
    /// <summary>
    /// Raised only when a collect animation finishes, not at the moment of the tap, so it lags
    /// NotifyObjectCollected while animations are in flight.
    /// </summary>
    private int mObjectsFound = 0;
    private DifficultyPools mPoolManager;
    private GUIBaseView mObjectPreview;
    private Ho_SceneView mSceneView;
    private FortuneWheelTutorial mWheelTutorial;

    private int mColliderHits;
    /// <summary>
    /// Fixed buffer for Physics2D.OverlapAreaNonAlloc. Together with mColliderHits and
    /// mLastColliderFrameUpdated, it caches one play-area query per frame, and colliders past the
    /// 128th are not recorded.
    /// </summary>
    private Collider2D[] mColliderBuffer = new Collider2D[128];
    private int mLastColliderFrameUpdated = -1;
    /// <summary>
    /// Kept in step by the camera's translating event; a tap made while the camera translates is
    /// never counted as a miss for the spam filter.
    /// </summary>
    private bool mCameraTranslating = false;

    /// <summary>
    /// The callback fields start as empty delegates so they can be invoked without a null check;
    /// Dispose later sets them to null.
    /// </summary>
    private System.Action<HiddenObject> onObjectCollected = delegate { };
    private System.Action<HiddenObject> onObjectCollectFinish = delegate { };
    private System.Action<HiddenObject> onNewObjectAvailable = delegate { };
    private System.Action<HiddenObject> onClueCollected = delegate { };
    private System.Action onMissClick = delegate { };
    private System.Action onSwapFinished = delegate { };

    public event Action SwapFinishedEvent {
        add { onSwapFinished += value; }
        remove { onSwapFinished -= value; }
    }

    private System.Action onEnterCountdown = delegate { };
    private System.Action onStartCountdown = delegate { };
    private System.Action onEndCountdown = delegate { };
    private System.Action onStartFindingObject = delegate { };
    private System.Action onFindingObjectCompleted = delegate { };
    private System.Action onShuffleObject = delegate { };
    private System.Action onPreviewCompletelyAppear = delegate { };
    private System.Action onPreviewStartAppear = delegate { };
    private System.Action<HiddenObject> onPlayerUseHelper = delegate { };
    private System.Action onWheelButtonClicked = delegate { };

    /// <summary>
    /// Falls back to 6 labels when no controller exists, which matches what GetWordBoxCount returns
    /// outside tournaments and small screens.
    /// </summary>
    public static int LabelCount {
        get {
            if (!HasInstance) return 6;
            return Instance.mLabelCount;
        }
    }

    public int ObjectsFound {
        get {
            return mObjectsFound;
        }
    }

    public static GameType CurrentGameType {
        get {
            if (!HasInstance) return GameType.HiddenObject;
            return Instance.mGameType;
        }
    }

    /// <summary>
    /// HiddenObject and Minigame share the value 0 and compare equal; TimeAttack, Swap and
    /// Difference take 1, 2 and 3.
    /// </summary>
    public enum GameType {
        HiddenObject = 0,
        TimeAttack,
        Swap,
        Difference,
        Minigame = HiddenObject
    };

    /// <summary>
    /// Returns a new empty record when no instance exists, or when the asynchronous leaderboard
    /// request started in Initilalize has not yet delivered one.
    /// </summary>
    public static Leaderboard_Highscore.LeaderboardData LeaderboardData {
        get {
            if (HasInstance && Instance.mLeaderboardData != null)
                return Instance.mLeaderboardData;
            else
                return new Leaderboard_Highscore.LeaderboardData();
        }
    }

    /// <summary>
    /// Set as soon as ShowObjectPreview proceeds and cleared only by CloseLater or
    /// ClosePreviewOfTarget, so a second preview request is ignored while the lock is held.
    /// </summary>
    public static bool IsPreviewLocked {
        get;
        private set;
    }

    public static string CurrentHOsName {
        get {
            if (HasInstance)
                return Instance.mCurrentHOsName;
            return null;
        }
    }

    public GameObject TutorialBoxContainer {
        get {
            return mTutorialBoxContainer;
        }
    }

    public static Camera HOCamera {
        get {
            return HasInstance ? Instance.mHOCamera : null;
        }
    }

    public static Camera UICamera {
        get {
            return HasInstance ? Instance.mUICamera : null;
        }
    }

    /// <summary>
    /// In the all-objects difficulty, the target is the size of mAllHiddenObjets, which Initilalize
    /// fills with every pooled object and clue; otherwise it is mObjectToFind.
    /// </summary>
    public int GetHiddenObjectToFind() {
        if (mDifficulty == AllObjectDifficulty) {
            return mAllHiddenObjets.Count;
        }
        return mObjectToFind;
    }
    public int Score {
        get { return mModel == null ? 0 : mModel.Score; }
    }

    /// <summary>
    /// Truncates the model's CurrentTime toward zero, so 12.9 reports as 12. It is 0 while no model
    /// has been created by ShowUI.
    /// </summary>
    public static int ElapsedTime {
        get { return Instance.mModel == null ? 0 : (int)Instance.mModel.CurrentTime; }
    }

    public int HintUsed {
        get { return mHintUsed; }
    }

    public IHo_SceneModel SceneModel {
        get {
            return mModel;
        }
    }

    public List<HiddenObjectPool> HiddenObjectsPools {
        get { return mHiddenObjectsPools; }
        set { mHiddenObjectsPools = value; }
    }

    public AnimatedObjectsInHOScene AnimatedObjects {
        get { return mAnimatedObjects; }
        set { mAnimatedObjects = value; }
    }

    public List<ClueObject> Clues {
        get { return mClues; }
        set { mClues = value; }
    }

    public Ho_SceneView SceneView {
        get { return mSceneView; }
    }

    public HiddenObject NextHint { get; set; }

    private List<HiddenObject> mAllHiddenObjets = new List<HiddenObject>();
    private List<HiddenObject> mCollectedObjectsList = new List<HiddenObject>();
    /// <summary>
    /// Objects currently flagged as hint targets. When a collect empties this set,
    /// NotifyObjectCollected lets the helper hint reactivate.
    /// </summary>
    private HashSet<HiddenObject> mHintsObjects = new HashSet<HiddenObject>();

    /// <summary>
    /// Incremented on each label activation and decremented on each collect, so it counts labels
    /// shown but not yet tapped.
    /// </summary>
    private int mActiveObjectsCount = 0;

    public static int ActiveObjectsCount {
        get {
            return HasInstance ? Instance.mActiveObjectsCount : 0;
        }
    }

    /// <summary>
    /// Number of collect animations in flight: NotifyObjectCollected raises it and
    /// OnCollectCompleted lowers it.
    /// </summary>
    private int mObjectsBeingPickedUp = 0;

    public static int ObjectsBeingPickedUp {
        get {
            return HasInstance ? Instance.mObjectsBeingPickedUp : 0;
        }
    }

    private bool mDisplaySortedHiddenObjectCheatActivated = false;

    public static bool DisplaySortedHiddenObjectCheat {
        get {
            return HasInstance ? Instance.mDisplaySortedHiddenObjectCheatActivated : false;
        }
        set {
            if (HasInstance) Instance.mDisplaySortedHiddenObjectCheatActivated = value;
        }
    }

    private bool mGameEnded = false;

    public static bool GameEnded {
        get {
            return HasInstance ? Instance.mGameEnded : false;
        }
        set {
            if (HasInstance) Instance.mGameEnded = value;
        }
    }

    /// <summary>
    /// Without a scene view, the whole screen counts as the play area.
    /// </summary>
    public static Rect HOScreenArea {
        get {
            return HasInstance && Instance.mSceneView ? Instance.mSceneView.HOScreenArea : new Rect(0, 0, Screen.width, Screen.height);
        }
    }

    public static Ho_SceneView HOSceneView {
        get {
            return HasInstance && Instance.mSceneView ? Instance.mSceneView : null;
        }
    }

    public static GameObject HiddenObjectManipulation {
        get {
            return HasInstance ? Instance.mHiddenObjectManipulation : null;
        }
    }

    public static GameObject TutorialContainer {
        get { return HasInstance ? Instance.mTutorialBoxContainer : null; }
    }

    public static float TimeAttackCap {
        get {
            return Instance.mModel.TimeAttackTimeCap;
        }
    }

    public bool TutorialGuiInModal {
        get { return false; }
    }

    public Leaderboard_Highscore.LeaderboardData mLeaderboardData;
    public String mCurrentHOsName;

    #region Cheat

    /// <summary>
    /// Registers cheat-menu toggles and actions each time the component is enabled. OnDisable
    /// removes the same seven keys, so the two lists have to stay in step. It also resets
    /// ClueFoundView.AlreadyShared for the new scene.
    /// </summary>
    public void OnEnable() {
        ClueFoundView.AlreadyShared = false;

        CheatMenu.AddToggle("SpinWheel", "Spin wheel once!");
        CheatMenu.AddToggle("Respin", "Infinite respins!");
        CheatMenu.AddToggle("VideoAd", "Force Video Ad Button");
        CheatMenu.AddToggle("hoCursorView", "Mouse collider", KeyCode.M);

        // Ends the level at once: gameplay input is locked, GameEnded blocks new previews, and
        // FINISHED advances the state machine.
        CheatMenu.AddAction("hoSkip", "Skip", KeyCode.S, () => {
            CheatMenu.Close();
            LockInputManager.DisableGameplayInput();
            GameEnded = true;
            mStateMachine.SendEvent("FINISHED");
        });

        // Adds exactly the score needed for the next star to the saved total, recomputes the star
        // value from the new total, and saves the user context.
        CheatMenu.AddAction("hoFillCurrentStar", KeyCode.N, () => {
            var user = TaldavexSingleton.Context.CurrentUser.Value;
            var data = user.GetHiddenObjectData(NavigationController.CurrentTaskData.TaskName);

            int score = GetHoScoreNeededForNextStar(data.TotalScore.Value);
            data.TotalScore.Value += score;
            float star = GetHoStar(data.TotalScore.Value);
            data.TotalStars.Value = star;
            TaldavexSingleton.Context.Save(false);
        });

        CheatMenu.AddAction("AddScore", KeyCode.Keypad9, () => {
            mModel.Score += 100000;
        });
    }

    /// <summary>
    /// Chooses one of four economy lookups. First it checks whether the current case name contains
    /// "FTUE", then whether the game type is TimeAttack.
    /// </summary>
    public static int GetHoScoreNeededForNextStar(int score) {
        if (NavigationController.CurrentCase.Contains("FTUE")) {
            if (Instance.mGameType == GameType.TimeAttack) {
                return SwrveConfig.Get<EconomyConfig>().GetHoScoreNeededForNextStarTimeAtackFTUE2(score);
            } else {
                return SwrveConfig.Get<EconomyConfig>().GetHoScoreNeededForNextStarFTUE2(score);
            }
        } else {
            if (Instance.mGameType == GameType.TimeAttack) {
                return SwrveConfig.Get<EconomyConfig>().GetHoScoreNeededForNextStarTimeAtack(score);
            }
            return SwrveConfig.Get<EconomyConfig>().GetHoScoreNeededForNextStar(score);
        }
    }

    /// <summary>
    /// Unlike GetHoScoreNeededForNextStar, the FTUE branch uses one lookup for every game type;
    /// outside FTUE, TimeAttack has its own table.
    /// </summary>
    float GetHoStar(int score) {
        if (NavigationController.CurrentCase.Contains("FTUE")) {
            return SwrveConfig.Get<EconomyConfig>().GetHoStarFTUE2(score);
        } else {
            if (mGameType == GameType.TimeAttack) {
                return SwrveConfig.Get<EconomyConfig>().GetHoStarTimeAttack(score);
            }
            return SwrveConfig.Get<EconomyConfig>().GetHoStar(score);
        }
    }

    public void OnDisable() {
        CheatMenu.RemoveItem("SpinWheel");
        CheatMenu.RemoveItem("Respin");
        CheatMenu.RemoveItem("VideoAd");
        CheatMenu.RemoveItem("hoCursorView");
        CheatMenu.RemoveItem("hoSkip");
        CheatMenu.RemoveItem("hoFillCurrentStar");
        CheatMenu.RemoveItem("AddScore");
    }

    #endregion

    /// <summary>
    /// Builds the set of findable objects for the current task. When isDifficultyCheatEnabled is
    /// true, the mDifficulty set by CheatChangeStars is kept and SetDifficultyAndObjectToFind is
    /// skipped. Swap scenes skip pool setup and instead deactivate every object and hand control to
    /// ExoticHOSwapController. Layer counting, camera translation tracking, spam feedback and the
    /// preview lock reset run in every mode.
    /// </summary>
    public void Initilalize(bool isDifficultyCheatEnabled = false) {
        // Removes the camera's ProgressiveBlur component when initialisation starts.
        Destroy(HOCamera.GetComponent<ProgressiveBlur>());

        mObjectsBeingPickedUp = 0;
        mActiveObjectsCount = 0;

        // FTUE is detected case-insensitively from the case name and is always false in
        // tournaments.
        bool isFTUE = !(NavigationController.IsTournament) ? NavigationController.CurrentCase.ToLower().Contains("ftue") : false;
        if (!NavigationController.IsTournament) {
            if (TaldavexSingleton.Context.IsFacebook || TaldavexSingleton.Context.IsGameCenter) {
                // The leaderboard data arrives asynchronously; until the promise resolves, the
                // LeaderboardData property returns an empty record.
                Leaderboard_Highscore.CreateLeaderboardData(NavigationController.CurrentTaskData.TaskName.ToLower()).Then(
                    (Leaderboard_Highscore.LeaderboardData res) => {
                        mLeaderboardData = res;
                    }
                ).Done();
            }
        }

        mLabelCount = GetWordBoxCount();

        // The pool manager works over the serialized pool list, so later hiding or random draws
        // act on those same pools.
        mPoolManager = new DifficultyPools(mHiddenObjectsPools);
        if (!isDifficultyCheatEnabled) {
            SetDifficultyAndObjectToFind();
        }
        SetGameType();

        if (GetGameType() != GameType.Swap) {
            // HACK: We preload UIFX.CreateMeshOutlineFromSprite so we don't get a holch on first outline creation.
            UIFX.CreateMeshOutlineFromSprite.Reserve();

            // All-objects mode: every pooled object, then the enabled clues, go into
            // mAllHiddenObjets, and the accessible list receives that same combined order.
            if (mDifficulty == AllObjectDifficulty) {
                foreach (var pool in mHiddenObjectsPools) {
                    foreach (var ho in pool.mHiddenObjects) {
                        mAllHiddenObjets.Add(ho);
                    }
                }
                mAllHiddenObjets.AddRange(InitClues());

                // adding all objects to mAccessibleHiddenObjects
                mAccessibleHiddenObjects.AddRange(mAllHiddenObjets);


                var difficulty = SwrveConfig.Get<EconomyConfig>().GetCheatHoDifficulty(mDifficulty, isFTUE);
                if (SwrveConfig.Get<ho_config>().HideHigherPoolObjects) {
                    // hide harder items to find
                    mPoolManager.HideHarderPoolFromDifficulty(difficulty);
                }

                // override object count
                mObjectToFind = mAccessibleHiddenObjects.Count;
            } else {
                if (mGameType != GameType.TimeAttack) {
                    // Clues are queued first, so the pool calls below receive the clue count as
                    // the number of entries already queued.
                    mAccessibleHiddenObjects.AddRange(InitClues());

                    // The saved total score for this scene, keyed by mCurrentHOsName, selects
                    // which pool is offered and which harder pools are hidden.
                    var score = TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(mCurrentHOsName).TotalScore.Value;

                    // Multiple pools are used only after FTUE is completed; before that, only the
                    // first pool is offered, so mHiddenObjectsPools needs at least one entry.
                    if (UseMultiplePools) {
                        if (isDifficultyCheatEnabled) {
                            var difficulty = SwrveConfig.Get<EconomyConfig>().GetCheatHoDifficulty(mDifficulty, isFTUE);
                            mObjectToFind = difficulty.ObjectsCount;
                            mAccessibleHiddenObjects.AddRange(mPoolManager.GetHiddenObjectPoolFromDifficulty(difficulty, mAccessibleHiddenObjects.Count));
                            if (SwrveConfig.Get<ho_config>().HideHigherPoolObjects) {
                                // hide harder items to find
                                mPoolManager.HideHarderPoolFromDifficulty(difficulty);
                            }
                        } else {
                            // adding all objects for first level
                            mAccessibleHiddenObjects.AddRange(mPoolManager.GetHiddenObjectPool(score, mAccessibleHiddenObjects.Count));
                            if (SwrveConfig.Get<ho_config>().HideHigherPoolObjects) {
                                // hide harder items to find
                                mPoolManager.HideHarderPool(score);
                            }
                        }
                    } else {
                        mAccessibleHiddenObjects.AddRange(mHiddenObjectsPools[0].mHiddenObjects);
                    }
                } else {
                    // Time attack hides every clue and asks the pool manager for mObjectToFind
                    // random objects. mAllHiddenObjets is still filled with all pooled objects.
                    HideClues();
                    foreach (var pool in mHiddenObjectsPools) {
                        foreach (var ho in pool.mHiddenObjects) {
                            mAllHiddenObjets.Add(ho);
                        }
                    }
                    mAccessibleHiddenObjects.AddRange(mPoolManager.GetRandomHiddenObject(mObjectToFind));
                }
            }
        }

        CalculateNumberOfLayers();
        mCollectedObjectsList.Clear();

        // The camera reports translation start and stop, and mCameraTranslating mirrors it for
        // DoRaycast's miss logic.
        HOCamera.GetComponent<CameraZoom>().TranslatingStatusChangedEvent += (bool xlate) => {
            mCameraTranslating = xlate;
        };

        // CheatChangeStars unregisters this handler before calling Initilalize again, so the spam
        // feedback is not registered twice.
        RegisterOnSpamDetected(ShowSpamFeedback);

        IsPreviewLocked = false;

        if (mGameType == GameType.Swap) {
            DeactivateHiddenObject();
            ExoticHOSwapController.Initialize();
        }

        // Apply FTUE Zoom out visibility hack.
        if (isFTUE) {
            // Each zoom event forwards its flag to mZoomOutHoVisibilityHack. The flag is set to
            // true right away, so objects count as visible before the first zoom.
            var zoomer = mHOCamera.GetComponent<CameraZoom>();
            zoomer.ZoomEvent += HackChangeVisibility;
            HackChangeVisibility(true);
        }
    }

    private static bool UseMultiplePools {
        get { return FTUEUtils.IsFtueCompleted; }
    }

    /// <summary>
    /// Tournaments always get 3 labels, the two small screen profiles also get 3, and every other
    /// profile gets 6.
    /// </summary>
    private int GetWordBoxCount() {
        if (NavigationController.IsTournament) {
            return 3;
        }

        ScreenProfileHelper.Profile screenProfile = ScreenProfileHelper.ScreenProfile();
        switch (screenProfile) {
            case ScreenProfileHelper.Profile.Small_16x9:
            case ScreenProfileHelper.Profile.Small_4x3:
                return 3;
            default:
                return 6;
        }
    }

    /// <summary>
    /// Hides every pooled object and every clue, so only the swap controller's elements take part
    /// in a swap game.
    /// </summary>
    private void DeactivateHiddenObject() {
        foreach (var pool in mHiddenObjectsPools) {
            foreach (var ho in pool.mHiddenObjects) {
                ho.gameObject.SetActive(false);
            }
        }

        foreach (var ho in mClues) {
            ho.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Notifies swap-finished subscribers first, then tells the scene view the swap game has ended.
    /// </summary>
    public static void OnFinishSwap() {
        Instance.onSwapFinished();
        Instance.mSceneView.OnSwapGameEnd();
    }
    public GameType mGameType;
    private void SetGameType() {
        mGameType = GetGameTypeFromTask(NavigationController.CurrentTaskData);
    }

    /// <summary>
    /// Tournaments always play as TimeAttack. For exotic scene tasks, Position 5 selects Swap and
    /// positions 2 or 8 select TimeAttack; everything else is a plain hidden-object game.
    /// </summary>
    public static GameType GetGameTypeFromTask(TaskData task) {
        // This is a tournament
        if (NavigationController.IsTournament) {
            return GameType.TimeAttack;
        }
        if (task is HiddenObjectExoticSceneData) {
            sbyte arg = ((HiddenObjectExoticSceneData)task).Position;
            switch (arg) {
                case 5:
                    return GameType.Swap;
                case 2:
                case 8:
                    return GameType.TimeAttack;
                default:
                    break;
            }
        }
        return GameType.HiddenObject;
    }

    /// <summary>
    /// For exotic tasks, only positions 2 and 8 change the count; any other position leaves
    /// mObjectToFind at its previous value, which is 6 on a fresh instance.
    /// </summary>
    private void SetDifficultyAndObjectToFind() {
        if (NavigationController.CurrentTaskData is HiddenObjectExoticSceneData) {
            sbyte arg = ((HiddenObjectExoticSceneData)NavigationController.CurrentTaskData).Position;
            switch (arg) {
                case 2:
                case 8:
                    SetDifficultyForTimeAttack();
                    break;
            }
        } else {
            if (!NavigationController.IsTournament) {
                var score = TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(mCurrentHOsName).TotalScore.Value;
                // Regular scenes take the count from the economy config, based on saved score and
                // a case-insensitive FTUE check.
                mObjectToFind = SwrveConfig.Get<EconomyConfig>().GetHoObjectCount(score, NavigationController.CurrentCase.ToLower().Contains("ftue"));
            } else {
                // For example, a tournament scene with 45 pooled objects gets min(60, 45) = 45 to
                // find.
                mObjectToFind = Mathf.Min(TournamentObjectCount, TotalObjectsInHo());
            }
        }
    }

    /// <summary>
    /// Reads the floored saved stars and caps the configured count by the scene's total. If the
    /// config gives 20 for those stars and the pools hold 15 objects, the player must find 15.
    /// </summary>
    private void SetDifficultyForTimeAttack() {
        mTAStarsCount = TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(mCurrentHOsName).FlooredStars.Value;
        mObjectToFind = Mathf.Min(SwrveConfig.Get<HO_TimeAttackConfig>().GetHoObjectCount(mTAStarsCount), TotalObjectsInHo());
    }

    private int TotalObjectsInHo() {
        int totalObjects = 0;
        foreach (HiddenObjectPool pool in mHiddenObjectsPools) {
            totalObjects += pool.mHiddenObjects.Count;
        }
        return totalObjects;
    }

    /// <summary>
    /// Enables the clues that the task names and disables the rest, adding the enabled ones to
    /// mAccessibleClues.
    /// </summary>
    private List<HiddenObject> InitClues() {
        if (NavigationController.Instance != null) {
            HashSet<string> clueNames;

            HiddenCluesData clueData = NavigationController.CurrentTaskData as HiddenCluesData;
            if (clueData != null) {
                clueNames = new HashSet<string>(clueData.ClueNames, StringComparer.OrdinalIgnoreCase);
            } else {
                clueNames = new HashSet<string>();
            }

            foreach (ClueObject clue in mClues) {
                // A task without clue names enables no clue. Matching ignores case, so a clue
                // object named "Key" matches "key".
                if (clueNames.Count > 0 && clueNames.Contains(clue.name)) {
                    clue.gameObject.SetActive(true);
                    mAccessibleClues.Add(clue);
                } else {
                    clue.gameObject.SetActive(false);
                }
            }
        }
        else {
            // Without a NavigationController instance, every clue is enabled.
            foreach (ClueObject clue in mClues) {
                clue.gameObject.SetActive(true);
                mAccessibleClues.Add(clue);
            }
        }

        // Returns the field itself, so callers that AddRange from it copy its entries. Calling
        // InitClues again without clearing mAccessibleClues would add each clue twice, which is
        // why CheatChangeStars clears it first.
        return mAccessibleClues;
    }

    /// <summary>
    /// Counts pooled objects plus the children of three scene roots found by name. GameObject.Find
    /// returns null when a root named Clues, Layers or CoverObjects is absent, and reading its
    /// transform then throws.
    /// </summary>
    private void CalculateNumberOfLayers() {
        NumberOfLayers = 0;

        foreach (HiddenObjectPool pool in mHiddenObjectsPools) {
            NumberOfLayers += pool.mHiddenObjects.Count;
        }

        var Clues = GameObject.Find("Clues").transform;
        NumberOfLayers += Clues.childCount;

        var Layers = GameObject.Find("Layers").transform;
        NumberOfLayers += Layers.childCount;

        var CoverObjects = GameObject.Find("CoverObjects").transform;
        NumberOfLayers += CoverObjects.childCount;
    }


    /// <summary>
    /// HiddenObjectsPools is the same list the pool manager was built over, so clearing it also
    /// empties what the manager sees.
    /// </summary>
    public void ClearCurrentScene() {
        mAccessibleHiddenObjects.Clear();
        mChosenHiddenObjects.Clear();
        HiddenObjectsPools.Clear();
        mAccessibleClues.Clear();
    }

    public void ToggleAllHiddenObjectsAvailibility(bool value) {
        for (int i = 0; i < mChosenHiddenObjects.Count; i++) {
            mChosenHiddenObjects[i].IsAvailable = value;
        }
    }

    /// <summary>
    /// Returns every shown label to the accessible list and redraws them at random, but keeps the
    /// current hint target in its old slot. labelToActivate is computed before the hint target is
    /// removed from the accessible list. For example, with 3 labels, 2 objects left in total and
    /// the hint at index 1: the 2 objects return, 2 slots are filled, slot 0 gets a random pick and
    /// slot 1 gets the hint target back.
    /// </summary>
    public void ShuffleCurrentHiddenObject() {
        ToggleAllHiddenObjectsAvailibility(false);

        HiddenObject pastHint = null;
        int pastIndex = 0;
        for (int i = 0; i < mChosenHiddenObjects.Count; ++i) {
            HiddenObject ho = mChosenHiddenObjects[i];
            if (ho.HintTarget) {
                pastHint = ho;
                pastIndex = i;
            }
            mAccessibleHiddenObjects.Add(ho);
        }

        // Empty chosen list.
        mChosenHiddenObjects.Clear();

        // GetFoundObject subtracts the accessible and chosen counts from the total, so this
        // reduces to the number of unfound objects, clamped to the label count.
        int labelToActivate = Mathf.Clamp(GetHiddenObjectToFind() - GetFoundObject(), 0, mLabelCount);

        if (pastHint != null) {
            mAccessibleHiddenObjects.Remove(pastHint);
        }

        // Activate Labels.
        for (int i = 0; i < labelToActivate; i++) {
            // The former hint target goes back into its old slot index, so its label keeps its
            // position; every other slot takes a random object.
            if (i == pastIndex && pastHint != null) {
                // Add back the pastHint to preserve hint indication.
                ActivateAHiddenObject(pastHint);
            } else {
                // Add new random selection.
                ActivateARandomHiddenObject();
            }
        }

        if (onShuffleObject != null)
            onShuffleObject();
    }
    private int mDisplayCheatMinIndex = 0;
    private int mDisplayCheatMaxIndex = 0;
    public static void InitializeSortedHiddenObjectsCheat() {
        if (!HasInstance) return;

        Instance.InitializeSortedHiddenObjectsCheatImpl();
    }

    /// <summary>
    /// Cheat view: adds the hidden clues, sorts all objects with HiddenObject's own ordering, and
    /// pages through them one label-count at a time.
    /// </summary>
    private void InitializeSortedHiddenObjectsCheatImpl() {
        // Collect all clues as well.
        AddAllClues();

        // Sorting mAllHiddenObjets relies on HiddenObject providing its own comparison.
        mAllHiddenObjets.Sort();
        mDisplayCheatMaxIndex = Instance.mLabelCount;
        ShowNextSortedPage();
    }

    private void AddAllClues() {
        foreach (ClueObject clue in Clues) {
            if (!clue.gameObject.activeInHierarchy) {
                clue.gameObject.SetActive(true);
                mAllHiddenObjets.Add(clue);
            }
        }
    }

    private void HideClues() {
        foreach (ClueObject clue in Clues) {
            clue.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the next page of the sorted list. With 14 objects and 6 labels, pages cover indices
    /// 0–5, 6–11 and 12–13, then wrap back to 0. Current labels are first returned to the
    /// accessible list.
    /// </summary>
    public void ShowNextSortedPage() {
        ToggleAllHiddenObjectsAvailibility(false);
        for (int i = 0; i < mChosenHiddenObjects.Count; ++i) {
            HiddenObject ho = mChosenHiddenObjects[i];
            mAccessibleHiddenObjects.Add(ho);
        }

        // Empty chosen list.
        mChosenHiddenObjects.Clear();
        mSceneView.ResetObjectList();
        mSceneView.SetFoundObject(mDisplayCheatMinIndex, mAllHiddenObjets.Count, true);

        int labelToActivate = Mathf.Clamp(GetHiddenObjectToFind() - GetFoundObject(), 0, mDisplayCheatMaxIndex);

        // Activate Labels.
        for (int i = 0; i < labelToActivate; ++i) {
            // Add new range selection.
            ActivateAHiddenObject(mAllHiddenObjets[mDisplayCheatMinIndex + i]);
        }

        // After the page at 12 is shown with 14 objects, the minimum index becomes 18, which is at
        // least 14, so the index resets to 0 and the page size to 6. At index 12 itself, 12 + 6 =
        // 18 is greater than 14, so the page size was cut to 2.
        mDisplayCheatMinIndex += mLabelCount;
        if (mDisplayCheatMinIndex >= mAllHiddenObjets.Count) {
            mDisplayCheatMinIndex = 0;
            mDisplayCheatMaxIndex = mLabelCount;
        } else if ((mDisplayCheatMinIndex + mLabelCount) > mAllHiddenObjets.Count) {
            mDisplayCheatMaxIndex = mAllHiddenObjets.Count - mDisplayCheatMinIndex;
        }
    }

    /// <summary>
    /// Fills the first label slots with enabled clues in list order, then fills the rest with
    /// objects. For example, 6 slots and 2 clues give clues in slots 0 and 1 and objects in slots 2
    /// to 5. After FTUE the objects are random; before it they are taken from the front of the
    /// accessible list, which then must not be empty.
    /// </summary>
    public void InitializeFirstsWords(int objectsToSelect) {
        for (int i = 0; i < objectsToSelect; i++) {
            if (mAccessibleClues.Count > 0 && i < mAccessibleClues.Count) {
                var clue = mAccessibleClues[i];
                mChosenHiddenObjects.Add(clue);
                mActiveObjectsCount++;
                mAccessibleHiddenObjects.Remove(clue);
                clue.mOwner = this;
                clue.IsAvailable = true;

                if (onNewObjectAvailable != null)
                    onNewObjectAvailable(clue);
            } else if (FTUEUtils.IsFtueCompleted) {
                ActivateARandomHiddenObject();
            } else {
                ActivateAHiddenObject(mAccessibleHiddenObjects[0]);
            }
        }
    }

    /// <summary>
    /// Returns null without changing anything when no accessible object is left.
    /// </summary>
    public HiddenObject ActivateARandomHiddenObject() {
        // No object left
        if (mAccessibleHiddenObjects.Count == 0) return null;

        HiddenObject hiddenObject = mAccessibleHiddenObjects[UnityEngine.Random.Range(0, mAccessibleHiddenObjects.Count)];
        ActivateAHiddenObject(hiddenObject);

        return hiddenObject;
    }

    /// <summary>
    /// Moves the object from the accessible list to the chosen list, makes this controller its
    /// owner, and makes it tappable before subscribers are told.
    /// </summary>
    private void ActivateAHiddenObject(HiddenObject ho) {
        mChosenHiddenObjects.Add(ho);
        mActiveObjectsCount++;
        mAccessibleHiddenObjects.Remove(ho);
        ho.mOwner = this;
        ho.IsAvailable = true;
        onNewObjectAvailable(ho);
    }

    /// <summary>
    /// Begins a collect: the counters and the FIFO list are updated at once, while mObjectsFound
    /// waits for OnCollectCompleted.
    /// </summary>
    public void NotifyObjectCollected(HiddenObject hiddenObject) {
        mObjectsBeingPickedUp++;
        mActiveObjectsCount--;
        mCollectedObjectsList.Add(hiddenObject);

        // The outline is built while the object is still active, and the object is hidden
        // afterwards.
        UIFX.CreateMeshOutlineFromSprite outline = CreateOutline(hiddenObject.gameObject);
        hiddenObject.gameObject.SetActive(false);

        CreateCollectedObject(outline, hiddenObject);
        onObjectCollected(hiddenObject);

        // Collecting a hint target removes it from the hint set; when none remain, the helper hint
        // can be used again.
        if (hiddenObject.HintTarget) {
            mHintsObjects.Remove(hiddenObject);
            hiddenObject.HintTarget = false;

            if (mHintsObjects.Count == 0) {
                HOSceneView.CanReactiveHelperHint = true;
                mSceneView.ActivateHelper();
            }
        }
    }

    private UIFX.CreateMeshOutlineFromSprite CreateOutline(GameObject obj) {
        UIFX.CreateMeshOutlineFromSprite outline = obj.AddComponent<UIFX.CreateMeshOutlineFromSprite>();
        outline.mParentCanvas = GameObject.FindGameObjectWithTag("GUICanvas");
        outline.Init(mSpriteOutlineMaterial);
        return outline;
    }

    private void CreateCollectedObject(UIFX.CreateMeshOutlineFromSprite outline, HiddenObject hiddenObj) {
        // Clues are told apart from other objects by their runtime type, ClueObject.
        bool isClue = hiddenObj as ClueObject != null ? true : false;
        var collectedOject = outline.mSpriteGameObject.GetOrAddComponent<CollectedObject>();

        collectedOject.transform.position = ClampZPosition(collectedOject.transform.position);

        // The collect animation flies toward the object's word label position and calls
        // OnCollectCompleted when done.
        collectedOject.Init(outline, mFlashMaterial, mFlashAnimation, mCollectedObjectAnimation,
            mSceneView.GetHoWordLabelPosition(hiddenObj), isClue, OnCollectCompleted);
    }

    /// <summary>
    /// Places the collected sprite at a fixed z of 30 units less than the scene view's z, whatever
    /// depth the sprite had.
    /// </summary>
    private Vector3 ClampZPosition(Vector3 currentPosition) {
        currentPosition.z = mSceneView.transform.position.z - 30;
        return currentPosition;
    }

    /// <summary>
    /// Completes the oldest pending collect. Every call handles entry 0 of mCollectedObjectsList,
    /// so completions are matched to collects in the order they started. Gameplay input is locked
    /// when the found count reaches the target.
    /// </summary>
    private void OnCollectCompleted() {
        mObjectsFound++;
        mObjectsBeingPickedUp--;
        if (mObjectsFound == mObjectToFind)
            LockInputManager.DisableGameplayInput();

        // The sprite name serves as the preview's target id, matching the name passed to
        // HO_PreviewObjectModel in ShowObjectPreview.
        ClosePreviewOfTarget(mCollectedObjectsList[0].Sprite.sprite.name);

        mChosenHiddenObjects.Remove(mCollectedObjectsList[0]);
        onObjectCollectFinish(mCollectedObjectsList[0]);
        mCollectedObjectsList.RemoveAt(0);
    }

    /// <summary>
    /// Pauses both hint inactivity monitors and locks gameplay input; the close callback in
    /// ShowClueView resumes the monitors and unlocks the input.
    /// </summary>
    public void NotifyClueCollected(ClueObject collectedObject) {
        PauseHintInactivityFeedback();

        onClueCollected(collectedObject);
        QuestController.SendAddEvent(QuestController.QuestAction.CollectClue, 1);
        LockInputManager.DisableGameplayInput();
        collectedObject.OnClueCollected();
    }

    /// <summary>
    /// Uses the clue's own name when locales are off, and otherwise the localisation key built as
    /// scene name, then ".", then clue name.
    /// </summary>
    public static void ShowClueView(ClueObject collectedObject) {
        String vignettePart;
        if (FlowToolUtils.NoLocale) {
            vignettePart = collectedObject.name;
        } else {
            vignettePart = LocalizationManager.GetLocal(Instance.mCurrentHOsName + "." + collectedObject.name);
        }

        var model = new ClueFoundModel(vignettePart, collectedObject.VignetteName);

        GUIManager.ShowUI<ClueFoundView>(model, () => {
            // Reaches the CollectedObject through the outline component that CreateOutline
            // attached and the sprite object that CreateCollectedObject set up, so the clue must
            // have gone through NotifyObjectCollected first.
            collectedObject.GetComponent<UIFX.CreateMeshOutlineFromSprite>().mSpriteGameObject.GetComponent<CollectedObject>().ResumeAnim();
            Instance.ResumeHintInactivityFeedback();
            LockInputManager.EnableGameplayInput();
        }, true, null, true, false, true).Then(
            (ignore) => {
                LockInputManager.EnableGUIInput(false);
            }
        ).Done();
    }

    /// <summary>
    /// Picks a shown label to hint. It shuffles a copy of the chosen list, so the real label order
    /// is untouched, and returns the first object that is active, not already a hint target and
    /// without feedback.
    /// </summary>
    public static HiddenObject GetRandomChosenObject() {
        if (!HasInstance) return null;
        if (Instance.mChosenHiddenObjects == null) return null;

        var list = new List<HiddenObject>(Instance.mChosenHiddenObjects);

        Shuffle(list);

        // Search for an ideal hint.
        foreach (HiddenObject ho in list) {
            if (ho.HintTarget || ho.HasFeedback || !ho.gameObject.activeSelf) continue;
            return ho;
        }

        // If there is only one object left in the game do the hint blink even if the target have a feedback.
        if (list.Count == 1) {
            HiddenObject ho = list[0];
            if (ho.HasFeedback) {
                Instance.mActivityMonitor.Reset("Object");
                return ho;
            }
        }

        // Otherwise failed to find valid hint.
        return null;
    }

    /// <summary>
    /// Fisher–Yates shuffle. Random.Range with integers excludes the upper bound, so each index i
    /// swaps with a position from i to Count − 1.
    /// </summary>
    private static void Shuffle<T>(IList<T> items) where T : class {
        for (int i = 0; i < items.Count; i++) {
            int rnd = UnityEngine.Random.Range(i, items.Count);
            Swap(items, i, rnd);
        }
    }

    private static void Swap<T>(IList<T> items, int a, int b) where T : class {
        T temp = items[a];
        items[a] = items[b];
        items[b] = temp;
    }

    public static void ShowSwapElementsInactive() {
        if (HasInstance)
            Instance.mSceneView.OnEndSwapInactiveTimer();
    }

    public static void ResetSwapElementsInactiveTimer() {
        if (HasInstance)
            Instance.mActivityMonitor.Reset("Object");
    }

    /// <summary>
    /// A preset NextHint is used once and then cleared; otherwise a random label is chosen. A null
    /// result leaves the hint count and monitors unchanged.
    /// </summary>
    public static void ShowHintOnRandomObject() {
        HiddenObject ho = null;
        if (Instance.NextHint != null) {
            ho = Instance.NextHint;
            Instance.NextHint = null;
        } else {
            // Grab an random item.
            ho = GetRandomChosenObject();
        }

        if (ho != null) {
            // HintTarget is cleared and then set, so the property is assigned true from false even
            // when the object was already a target.
            if (ho.HintTarget) {
                ho.HintTarget = false;
            }
            ho.HintTarget = true;
            Instance.mHintsObjects.Add(ho);

            ResetCameraZoom();
            Instance.mActivityMonitor.Reset("Hint");

            HOSceneView.CanReactiveHelperHint = false;

            Instance.mHintUsed++;
            Instance.onPlayerUseHelper(ho);
        }
    }

    /// <summary>
    /// Unlike ShowHintOnRandomObject, this always resets zoom and counts a hint use, with no check
    /// for whether anything was hinted.
    /// </summary>
    public static void ShowHintOnSwapObject(int count) {
        if (HasInstance) {
            Instance.mSceneView.PlaySwapElementHelper(count);
        }

        ResetCameraZoom();
        Instance.mActivityMonitor.Reset("Hint");
        Instance.mHintUsed++;
    }

    /// <summary>
    /// Each static register and unregister method here does nothing when no instance exists, so a
    /// subscriber added before the controller is alive is dropped.
    /// </summary>
    public static void RegisterToObjectCollectedCallback(Action<HiddenObject> callback) {
        if (HasInstance) {
            Instance.onObjectCollected += callback;
        }
    }

    public static void UnregisterToObjectCollectedCallback(Action<HiddenObject> callback) {
        if (HasInstance) {
            Instance.onObjectCollected -= callback;
        }
    }

    public static void RegisterToClueCollectedCallback(Action<HiddenObject> callback) {
        if (HasInstance) {
            Instance.onClueCollected += callback;
        }
    }

    public static void UnregisterToClueCollectedCallback(Action<HiddenObject> callback) {
        if (HasInstance) {
            Instance.onClueCollected -= callback;
        }
    }

    public static void RegisterToObjectCollectFinishCallback(Action<HiddenObject> callback) {
        if (HasInstance) {
            Instance.onObjectCollectFinish += callback;
        }
    }

    public static void UnregisterToObjectCollectFinishCallback(Action<HiddenObject> callback) {
        if (HasInstance) {
            Instance.onObjectCollectFinish -= callback;
        }
    }

    public static void RegisterToNewObjectCallback(Action<HiddenObject> callback) {
        if (HasInstance) {
            Instance.onNewObjectAvailable += callback;
        }
    }

    public static void RegisterMissClick(Action callback) {
        if (HasInstance) {
            Instance.onMissClick += callback;
        }
    }

    public static void UnegisterMissClick(Action callback) {
        if (HasInstance) {
            Instance.onMissClick -= callback;
        }
    }

    public static void RegisterSwapFinished(Action callback) {
        if (HasInstance) {
            Instance.onSwapFinished += callback;
        }
    }

    public static void UnegisterSwapFinished(Action callback) {
        if (HasInstance) {
            Instance.onSwapFinished -= callback;
        }
    }

    public static void UnregisterToNewObjectCallback(Action<HiddenObject> callback) {
        if (HasInstance) {
            Instance.onNewObjectAvailable -= callback;
        }
    }

    public static void RegisterOnEnterCountdown(Action callback) {
        if (HasInstance) {
            Instance.onEnterCountdown += callback;
        }
    }

    public static void UnregisterOnEnterCountdown(Action callback) {
        if (HasInstance) {
            Instance.onEnterCountdown -= callback;
        }
    }

    public static void RegisterOnStartCountdown(Action callback) {
        if (HasInstance) {
            Instance.onStartCountdown += callback;
        }
    }

    public static void UnregisterOnStartCountdown(Action callback) {
        if (HasInstance) {
            Instance.onStartCountdown -= callback;
        }
    }

    public static void RegisterOnEndCountdown(Action callback) {
        if (HasInstance) {
            Instance.onEndCountdown += callback;
        }
    }

    public static void UnregisterOnEndCountdown(Action callback) {
        if (HasInstance) {
            Instance.onEndCountdown -= callback;
        }
    }

    public static void RegisterOnStartFindingObject(Action callback) {
        if (HasInstance) {
            Instance.onStartFindingObject += callback;
        }
    }

    public static void UnregisterOnStartFindingObject(Action callback) {
        if (HasInstance) {
            Instance.onStartFindingObject -= callback;
        }
    }

    public static void RegisterOnFindingObjectCompleted(Action callback) {
        if (HasInstance) {
            Instance.onFindingObjectCompleted += callback;
        }
    }

    public static void UnregisterOnFindingObjectCompleted(Action callback) {
        if (HasInstance) {
            Instance.onFindingObjectCompleted -= callback;
        }
    }

    public static void RegisterOnSpamDetected(System.Action callback) {
        if (HasInstance && Instance.mSpamMonitor != null)
            Instance.mSpamMonitor.RegisterOnSpamDetected(callback);
    }

    public static void RegisterOnShuffleObject(Action callback) {
        if (HasInstance) {
            Instance.onShuffleObject += callback;
        }
    }

    /// <summary>
    /// Subscribes to the model's time-end event, so it requires ShowUI to have created the model.
    /// </summary>
    public static void RegisterOnTimeIsUp(Action callback) {
        if (HasInstance) {
            Instance.SceneModel.OnTimeEnd += callback;
        }
    }

    public static void UnregisterOnShuffleObject(Action callback) {
        if (HasInstance) {
            Instance.onShuffleObject -= callback;
        }
    }

    public static void UnregisterOnPreviewStartAppear(Action callback) {
        if (HasInstance) {
            Instance.onPreviewStartAppear -= callback;
        }
    }

    public static void RegisterOnPreviewStartAppear(Action callback) {
        if (HasInstance) {
            Instance.onPreviewStartAppear += callback;
        }
    }

    public static void RegisterOnPreviewCompletelyAppear(Action callback) {
        if (HasInstance) {
            Instance.onPreviewCompletelyAppear += callback;
        }
    }

    public static void UnregisterOnPreviewCompletelyAppear(Action callback) {
        if (HasInstance) {
            Instance.onPreviewCompletelyAppear -= callback;
        }
    }

    public static void RegisterOnPlayerUseHelper(Action<HiddenObject> callback) {
        if (HasInstance) {
            Instance.onPlayerUseHelper += callback;
        }
    }

    public static void UnregisterOnPlayerUseHelper(Action<HiddenObject> callback) {
        if (HasInstance) {
            Instance.onPlayerUseHelper -= callback;
        }
    }

    public static void UnregisterOnTimeIsUp(Action callback) {
        if (HasInstance) {
            Instance.SceneModel.OnTimeEnd -= callback;
        }
    }

    public void RegisterToWheelButtonClickedCallback(Action callback) {
        onWheelButtonClicked += callback;
    }

    public void UnregisterToWheelButtonClickedCallback(Action callback) {
        onWheelButtonClicked -= callback;
    }

    public void NotifyEnterCountdown() {
        onEnterCountdown();
    }

    public void NotifyStartCountdown() {
        onStartCountdown();
    }

    public void NotifyEndCountdown() {
        onEndCountdown();
    }

    /// <summary>
    /// Opens play. It completes the view's opening and unlocks GUI and gameplay input before
    /// subscribers run, then enables tactical boosters once they are learned or in tournaments. The
    /// unlock calls repeat after the callbacks, so a subscriber that locks input here is
    /// overridden.
    /// </summary>
    public void NotifyStartFindingObject() {
        HOSceneView.OnOpenCompleted();
        LockInputManager.EnableGUIInput(false);
        LockInputManager.EnableGameplayInput();
        LockInputManager.RemoveFilterOnHiddenObject();

        onStartFindingObject();

        if (HOSceneView.TacticalBoosterView != null) {
            if (FTUEUtils.FTUEData.TacticalBoosterLearned.Get() || NavigationController.IsTournament) {
                HOSceneView.TacticalBoosterView.ActivateAllBoosters(true);
            }
        }

        LockInputManager.EnableGUIInput(false);
        LockInputManager.EnableGameplayInput();
    }

    /// <summary>
    /// Locks input, fades the main playlist to 0.01 over 0.5, plays the success stinger, and
    /// disables every CameraZoom component before notifying subscribers.
    /// </summary>
    public void NotifyFindingObjectCompleted() {
        LockInputManager.DisableGameplayInput();
        AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 0.01f, 0.5f);
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Success_Stinger");

        // Disable zoom
        foreach (var cam in CameraZoom.allCameras) {
            cam.GetComponent<CameraZoom>().enabled = false;
        }

        HOSceneView.mIsGameFinished = true;
        onFindingObjectCompleted();
    }

    /// <summary>
    /// The intro and continue steps are driven by sending "OnInput" or "FINISHED" to the serialized
    /// state machine.
    /// </summary>
    public static void StartIntroSequence() {
        if (HasInstance) {
            Instance.mStateMachine.SendEvent("OnInput");
        }
    }

    public static void ContinueSequence() {
        if (HasInstance) {
            Instance.mStateMachine.SendEvent("FINISHED");
        }
    }

    /// <summary>
    /// Creates the model and stores it at once, but the scene view is stored only when the GUI
    /// promise resolves; until then, members that use mSceneView are unavailable.
    /// </summary>
    public static IPromise<Ho_SceneView> ShowUI() {
        if (!HasInstance) return Deferred<Ho_SceneView>.Success(null);

        var model = new Ho_SceneModel(Instance);
        Instance.mModel = model;
        model.Side = CaseFlowContext.Current.Side;

        model.OnEndCountdown += Instance.NotifyEndCountdown;

        return GUIManager.ShowUI<Ho_SceneView>(model, () => { }).Then(
            (Ho_SceneView view) => {
                Instance.mSceneView = view;
            }
        );
    }

    public static void CloseUI() {
        if (!HasInstance)
            return;
        Instance.mSceneView.CloseGui();
    }

    /// <summary>
    /// Sets the preview lock before opening, and opens only when no preview is held. The view is
    /// stored and OnLaunchPreview runs once the view's promise resolves.
    /// </summary>
    public static void ShowObjectPreview(Vector3 position, Sprite sprite, System.Action OnLaunchPreview, System.Action OnClosePreview) {
        if (IsPreviewLocked || Instance.mGameEnded)
            return;

        IsPreviewLocked = true;

        if (HasInstance && Instance.mObjectPreview == null) {
            Instance.onPreviewStartAppear();

            var model = new HO_PreviewObjectModel(position, sprite, sprite.name, Instance.onPreviewCompletelyAppear);

            GUIManager.ShowUI<HO_PreviewObjectView>(model, OnClosePreview, false, null, true, false, false).Then(
                    (HO_PreviewObjectView view) => {
                        Instance.mObjectPreview = view;
                        OnLaunchPreview();
                        return;
                    }
                   ).Done();
        }
    }

    public static void ShowSpamFeedback() {
        if (HasInstance && FTUEUtils.IsFtueCompleted) {
            var model = new SpamClickFeedbackModel { };

            GUIManager.ShowUI<SpamClickFeedbackView>(model, () => { }).Done();
        }
    }

    /// <summary>
    /// Defers the close to the end of the frame through a coroutine.
    /// </summary>
    public static void HideObjectPreview() {
        if (HasInstance && Instance.mObjectPreview != null) {
            CoroutineHelper.StartCoroutine(CloseLater());
        }
    }

    /// <summary>
    /// Clears the stored preview and the lock only when the preview view reports that it closed for
    /// this target.
    /// </summary>
    private void ClosePreviewOfTarget(string targetID) {
        if (mObjectPreview != null && ((HO_PreviewObjectView)mObjectPreview).ClosePreviewOfTarget(targetID)) {
            Instance.mObjectPreview = null;
            IsPreviewLocked = false;
        }
    }

    /// <summary>
    /// Rechecks after the wait, because ClosePreviewOfTarget may already have cleared the preview
    /// during the frame.
    /// </summary>
    private static IEnumerator CloseLater() {
        yield return new WaitForEndOfFrame();

        if (HasInstance && Instance.mObjectPreview != null) {
            Instance.mObjectPreview.CloseGui();
            Instance.mObjectPreview = null;
            IsPreviewLocked = false;
        }
    }


    public static Vector3 GetHelperPosition() {
        if (HasInstance && Instance.mSceneView != null) {
            return Instance.mSceneView.GetHelperPosition();
        }

        return Vector3.zero;
    }

    public static int GetHelperHintLeft() {
        if (HasInstance && Instance.mSceneView != null) {
            return Instance.mSceneView.GetHelperHintLeft();
        }

        return 0;
    }

    /// <summary>
    /// Total to find minus objects not yet found. For example, 6 to find with 1 accessible and 2
    /// shown gives 3 found.
    /// </summary>
    public int GetFoundObject() {
        return GetHiddenObjectToFind() - (mAccessibleHiddenObjects.Count + mChosenHiddenObjects.Count);
    }

    public void OnGuiClicked() {
        mSpamMonitor.OnGUIClicked();
    }

    public static void OnMissClick() {
        if (HasInstance) {
            Instance.mSpamMonitor.OnMissClick();
            Instance.onMissClick();
        }
    }

    /// <summary>
    /// Taps are handled only while input is unlocked. A mouse release counts only with no touches,
    /// and a touch counts only when a single finger ends, so multi-finger gestures never select an
    /// object.
    /// </summary>
    public void Update() {
        if (LockInputManager.IsLocked) {
            return;
        }

        if (UnityEngine.Input.touchCount == 0 && UnityEngine.Input.GetMouseButtonUp(0)) {
            DoRaycast(UnityEngine.Input.mousePosition);
        } else if (UnityEngine.Input.touchCount == 1) {
            if (UnityEngine.Input.GetTouch(0).phase == TouchPhase.Ended) {
                if (UnityEngine.Input.GetTouch(0).phase != TouchPhase.Canceled) {
                    DoRaycast(UnityEngine.Input.GetTouch(0).position);
                }
            }
        }
    }

	/// <summary>
	/// Compiled calls exist only when CHEAT_ENABLED is defined. When the "hoCursorView" toggle is
	/// on, this draws the tap radius in cyan around the mouse and the first touch.
	/// </summary>
	[System.Diagnostics.Conditional("CHEAT_ENABLED")]
	private void DebugShowMouseCollider() {
		if (!CheatMenu.ToggleVal("hoCursorView")) {
			return;
		}
		
        float colliderRadius = ComputeColliderRadius();
        
    	Vector3 mouseWorldPos = HOCamera.ScreenToWorldPoint(Input.mousePosition);
        LineRendererHelper.DrawCircle(mouseWorldPos, colliderRadius, transform.localToWorldMatrix, Color.cyan);
        
        if (Input.touchCount > 0) {
	        Vector3 touchWorldPos = HOCamera.ScreenToWorldPoint(Input.touches[0].position);
	        LineRendererHelper.DrawCircle(touchWorldPos, colliderRadius, transform.localToWorldMatrix, Color.cyan);
        }
	}

    /// <summary>
    /// Resolves a tap to at most one hidden object. Taps outside the play area or on the scene UI
    /// are ignored. The radius shrinks until a single hit remains or nothing is hit, and a non-swap
    /// tap that hits nothing outside camera translation is reported to the spam filter.
    /// </summary>
    private void DoRaycast(Vector2 screenPoint) {
        if (!HOScreenArea.Contains(screenPoint)) {
            return;
        }

        if (mSceneView.UIContains(screenPoint)) {
            // Not on the room.
            return;
        }

        Vector3 worldMouse = mHOCamera.ScreenToWorldPoint(screenPoint);

        float colliderRadius = ComputeColliderRadius();

        // A miss starts as true unless the camera is translating; a successful hit or a swap game
        // clears it.
        bool objectClickMiss = !mCameraTranslating;

        SpamClickFilter spamFilter = null;

        List<HiddenObject> hits = new List<HiddenObject>();

        // For example, a radius of 12 finding 3 objects is retried at 7. If 7 finds one object,
        // that object wins; if 7 finds none, the loop stops and the first of the earlier 3 is
        // clicked. A radius of 0 or less never queries at all.
        for (; colliderRadius > 0; colliderRadius -= radiusReduction) {
            var allHits = Physics2D.OverlapCircleAll(worldMouse, colliderRadius);

            List<HiddenObject> foundHits = new List<HiddenObject>();

            foreach (var hit in allHits) {

                HiddenObject ho = hit.GetComponent<HiddenObject>();

                // The first SpamClickFilter found on any overlapped collider, across all passes,
                // is the one notified of a miss.
                if (spamFilter == null)
                    spamFilter = hit.GetComponent<SpamClickFilter>();

                // Only available, unlocked objects count, and any significantly moving camera
                // rejects every hit.
                if (ho != null && ho.IsAvailable && !LockInputManager.IsHiddenObjectLocked(ho) && !IsCameraMoving()) {
                    foundHits.Add(ho);
                }
            }

            if (foundHits.Count == 0) {
                break;
            } else {
                hits = foundHits;
                if (hits.Count == 1)
                    break;
            }
        }

        if (hits.Count != 0) {
            hits[0].OnClick();
            objectClickMiss = false;
        }

        // **Do not** notify input spam detector if user is pressing the swap element.
        if (mGameType == GameType.Swap) {
            objectClickMiss = false;
        }

        if (objectClickMiss && spamFilter != null) {
            spamFilter.OnClick();
        }
    }

    /// <summary>
    /// Interpolates the tap radius in centimetres between the config minimum and maximum by the
    /// model's progress, converts it to pixels through the DPI, and measures that many pixels in
    /// world units. For example, min 1 cm, max 2 cm, progress 0.5 and 320 DPI give 1.5 cm, about
    /// 189 pixels, and half that width in world units.
    /// </summary>
    private float ComputeColliderRadius() {
        float radiusCentimeter = SwrveConfig.Get<ho_config>().ClickRadiusMinInCM + (SwrveConfig.Get<ho_config>().ClickRadiusMaxInCM - SwrveConfig.Get<ho_config>().ClickRadiusMinInCM) * mModel.Progress;
        Vector3 origoPoint = HOCamera.ScreenToWorldPoint(Vector3.zero);
        Vector3 offsetPoint = HOCamera.ScreenToWorldPoint(new Vector3(PlatformConfig.ScreenDpi * InchToCM * radiusCentimeter, 0));
        float radiusWorldSpace = (offsetPoint - origoPoint).x / 2f;
        return radiusWorldSpace;
    }

    /// <summary>
    /// Reports movement if any zoom camera is moving significantly.
    /// </summary>
    private bool IsCameraMoving() {
        foreach (var camera in CameraZoom.allCameras) {
            if (camera.GetComponent<CameraZoom>().IsSignificantlyMoving) return true;
        }
        return false;
    }

    /// <summary>
    /// Zooms every zoom camera back to level 0, smoothly by default or instantly when smooth is
    /// false.
    /// </summary>
    public static void ResetCameraZoom(bool smooth = true) {
        foreach (var camera in CameraZoom.allCameras) {
            if (smooth) {
                camera.GetComponent<CameraZoom>().SmoothZoomTo(0);
            } else {
                camera.GetComponent<CameraZoom>().ZoomTo(0);
            }
        }
    }

    public void DisableZoom() {
        foreach (var camera in CameraZoom.allCameras) {
            camera.GetComponent<CameraZoom>().ZoomEnabled = false;
        }
    }

    public void EnableZoom() {
        foreach (var camera in CameraZoom.allCameras) {
            camera.GetComponent<CameraZoom>().ZoomEnabled = true;
        }
    }

    public void DisableTranslation() {
        foreach (var camera in CameraZoom.allCameras) {
            camera.GetComponent<CameraZoom>().TranslateEnabled = false;
        }
    }


    public void EnableTranslation() {
        foreach (var camera in CameraZoom.allCameras) {
            camera.GetComponent<CameraZoom>().TranslateEnabled = true;
        }
    }

    public void PauseHintInactivityFeedback() {
        mActivityMonitor.PauseMonitor("Hint");
        mActivityMonitor.PauseMonitor("HintRecurring");
    }

    public void ResumeHintInactivityFeedback() {
        mActivityMonitor.ResumeMonitor("Hint");
        mActivityMonitor.ResumeMonitor("HintRecurring");
    }

    public void SetActivitiMonitorActive(bool active) {
        mActivityMonitor.gameObject.SetActive(active);
    }

    /// <summary>
    /// Cheat reset to another difficulty: clears the object lists, returns labels, reruns
    /// Initilalize with the cheat flag, then redraws the labels and the found counter.
    /// </summary>
    public void CheatChangeStars(int difficulty) {
        mDifficulty = difficulty;
        mAllHiddenObjets.Clear();
        mAccessibleHiddenObjects.Clear();
        mAccessibleClues.Clear();
        ToggleAllHiddenObjectsAvailibility(false);
        mChosenHiddenObjects.Clear();
        mSpamMonitor.UnregisterOnSpamDetected(ShowSpamFeedback);

        Initilalize(true);

        mSceneView.ResetObjectList();
        ShuffleCurrentHiddenObject();
        int objectIndex = GetHiddenObjectToFind();
        mSceneView.SetFoundObject(GetFoundObject(), objectIndex, false);
    }

    public void SetScore(int score) {
        mModel.Score = score;
    }

    /// <summary>
    /// The time bonus for the elapsed time, never below 0.
    /// </summary>
    public int GetTimeScore() {
        return Mathf.Max(0, SwrveConfig.Get<EconomyConfig>().GetHoTimeBonusScore(ElapsedTime));
    }

    /// <summary>
    /// Scales the bonus for the remaining time by the elapsed fraction and divides by the saved
    /// star count. For example, 2 stars, a cap of 120 and 30 elapsed give bonus(90) × 0.25 / 2; 0
    /// stars divide by 1. The result is rounded and floored at 0.
    /// </summary>
    public int GetTimeAttackTimeScore() {
        int star = mTAStarsCount;
        int curTime = ElapsedTime;
        int timeCap = SwrveConfig.Get<HO_TimeAttackConfig>().GetTime(star);

        float timeRatio = (float)curTime / (float)timeCap;        
        
        float score = SwrveConfig.Get<EconomyConfig>().GetHoTimeBonusScore(timeCap - curTime) * timeRatio / (star == 0 ? 1 : star);

        return Mathf.Max(0, Mathf.RoundToInt(score));
    }

    /// <summary>
    /// Hints left multiplied by the per-hint score, floored at 0.
    /// </summary>
    public int GetHintScore() {
        return Mathf.Max(0, GetHelperHintLeft() * SwrveConfig.Get<EconomyConfig>().HoScoreByHintLeft);
    }

    public void HideTopGUI() {
        mSceneView.HideTopGUI();
    }
    public void ChangeBottomGUI() {
        mSceneView.ChangeBottomGUI();
    }
    public void ShowBottomButtons() {
        mSceneView.ShowBottomButtons();
    }
    public void ShowPreviewTutorialIndication() {
        mSceneView.ShowPreviewTutorial();
    }
    public void HidePreviewTutorialIndication() {
        mSceneView.HidePreviewTutorial();
    }

    public HoWordBox ShowOutlineOnWordBox(HiddenObject hiddenObject) {
        return mSceneView.ShowOutlineOnWordBox(hiddenObject, animated: true);
    }

    public void HideOutlineOnWordBox(HiddenObject hiddenObject) {
        mSceneView.HideOutlineOnWordBox(hiddenObject);
    }

    public bool IsPerfectScore() {
        return mModel.IsPerfectScore;
    }

    public static GameType GetGameType() {
        if (HasInstance)
            return Instance.mGameType;
        return GameType.HiddenObject;
    }

    public static void StartSwapIntro(Action doneCallback) {
        Instance.mSceneView.IsSwapStarted = true;
        Instance.mModel.StartSwapIntro(doneCallback);
    }

    public static bool ColliderInPlayArea(Collider2D objCollider, bool forceUpdate = false) {
        return Instance.ColliderInPlayAreaImpl(objCollider, forceUpdate);
    }

    /// <summary>
    /// Tells whether a collider overlaps the play area shrunk by mVisibilityThresholdInPercent.
    /// Before the timer starts, the answer is always false, and while the FTUE zoom flag is set, it
    /// is always true.
    /// </summary>
    private bool ColliderInPlayAreaImpl(Collider2D objCollider, bool forceUpdate = false) {
        if (!IsTimerStarted()) return false;

        if (mZoomOutHoVisibilityHack) {
            return true;
        }

        // The overlap query runs at most once per frame unless forceUpdate is passed; later calls
        // in the same frame reuse the buffered hits.
        if (mLastColliderFrameUpdated != Time.frameCount || forceUpdate) {
            mLastColliderFrameUpdated = Time.frameCount;

            Rect screenArea = HOScreenArea;
            Vector2 screenCenter = screenArea.center;
            // For example, a 1000×800 area at 5% trims 40 pixels from each side length, giving
            // 960×760 around the same centre.
            float threshold = screenArea.height * (mVisibilityThresholdInPercent / 100f);
            screenArea.width -= threshold;
            screenArea.height -= threshold;
            screenArea.center = screenCenter;

            // Opposite corners, top-left and bottom-right in screen space, are converted to world
            // points to define the overlap rectangle.
            var minPoint = HOCamera.ScreenToWorldPoint(new Vector3(screenArea.xMin, screenArea.yMax));
            var maxPoint = HOCamera.ScreenToWorldPoint(new Vector3(screenArea.xMax, screenArea.yMin));

            mColliderHits = Physics2D.OverlapAreaNonAlloc(minPoint, maxPoint, mColliderBuffer);
        }

        for (int i = 0; i < mColliderHits; ++i) {
            if (mColliderBuffer[i] == objCollider) {
                return true;
            }
        }

        return false;
    }

    public static void PauseTimer() {
        if (HasInstance)
            Instance.SceneModel.StopTimer();
    }

    public static void ResumeTimer() {
        if (HasInstance)
            Instance.SceneModel.StartTimer();
    }

    public static bool IsTimerStarted() {
        if (HasInstance)
            return Instance.SceneModel.IsTimerStarted;
        return false;
    }

    public static void ActivateTacticalBoosterInactivityFeedback(bool active) {
        if (HasInstance) {
            Instance.mSceneView.ActivateTacticalBoosterInactivityFeedback(active);
        }
    }

    public static void ActivateMultiplierBoost(bool active) {
        if (HasInstance) {
            Instance.SceneModel.ActivateMultiplierBooster(active);
        }
    }

    /// <summary>
    /// Play flash before multiplier booster stopped
    /// </summary>
    /// <param name="active">Should play</param>
    public static void ActivateMultiplierBoostWarning(bool active) {
        if (HasInstance) {
            Instance.mSceneView.ActivateMultiplierBoosterWarning(active);
        }
    }

    public static void PlayBlurAnim(bool reverse = false) {
        if (HasInstance) {
            Instance.PlayBlurAnimImpl(reverse);
        }
    }

    /// <summary>
    /// Reverse playback starts the "HoSceneBlur" clip at its end with speed −1, and forward
    /// playback starts at 0 with speed 1.
    /// </summary>
    private void PlayBlurAnimImpl(bool reverse = false) {
        Animation anim = mHOCamera.GetComponent<Animation>();

        if (reverse) {
            anim["HoSceneBlur"].time = anim["HoSceneBlur"].length;
            anim["HoSceneBlur"].speed = -1f;
        } else {
            anim["HoSceneBlur"].time = 0f;
            anim["HoSceneBlur"].speed = 1f;
        }

        anim.Play("HoSceneBlur");
    }

    public static void PlayFullScreenFlash(Vector2 position) {
        Instance.mSceneView.PlayFullScreenFlash(position);
    }

    public void PlayWheelTutorial(GameObject stopButton) {
        ArticyEngine.Structures.Tutorial tutorialData = new ArticyEngine.Structures.Tutorial();
        tutorialData.PointingHand = 0x01;
        tutorialData.FocusHalo = 0x00;

        var tutorialWrapper = new TutorialData(tutorialData);
        mWheelTutorial = new FortuneWheelTutorial(tutorialWrapper, this);
        mWheelTutorial.Play(stopButton);
    }

    public void OnWheelClicked() {
        onWheelButtonClicked();
    }

    /// <summary>
    /// The tutorial reference is dropped once Step reports it finished.
    /// </summary>
    public void WheelTutorialStep(GameObject button) {
        if (mWheelTutorial != null) {
            if (mWheelTutorial.Step(button)) mWheelTutorial = null;
        }
    }

    public static AnimatedObjectsInHOScene FindAnimatedObjetsInScene() {
        return Instance.mAnimatedObjects;
    }

    /// <summary>
    /// Runs the base singleton teardown before Dispose releases this controller's lists and
    /// callbacks.
    /// </summary>
    public override void OnDestroy() {
        base.OnDestroy();
        Dispose();
    }

    /// <summary>
    /// Sets the collections, pool manager and callback fields to null. Afterwards, methods that
    /// invoke these callbacks or use these lists without a check, such as ActivateAHiddenObject,
    /// would throw, so Dispose has to come last.
    /// </summary>
    public void Dispose() {
        mModel = null;

        if (mHiddenObjectsPools != null) {
            mHiddenObjectsPools.Clear();
            mHiddenObjectsPools = null;
        }

        if (mClues != null) {
            mClues.Clear();
            mClues = null;
        }

        if (mAccessibleHiddenObjects != null) {
            mAccessibleHiddenObjects.Clear();
            mAccessibleHiddenObjects = null;
        }

        if (mChosenHiddenObjects != null) {
            mChosenHiddenObjects.Clear();
            mChosenHiddenObjects = null;
        }

        if (mAccessibleClues != null) {
            mAccessibleClues.Clear();
            mAccessibleClues = null;
        }

        if (mAllHiddenObjets != null) {
            mAllHiddenObjets.Clear();
            mAllHiddenObjets = null;
        }

        if (mCollectedObjectsList != null) {
            mCollectedObjectsList.Clear();
            mCollectedObjectsList = null;
        }

        if (mHintsObjects != null) {
            mHintsObjects.Clear();
            mHintsObjects = null;
        }

        // The field is set to null before the manager is disposed, so it already reads as null
        // while disposal runs.
        if (mPoolManager != null) {
            var _mPoolManager = mPoolManager;
            mPoolManager = null;
            _mPoolManager.Dispose();
        }

        NextHint = null;

        onObjectCollected = null;
        onObjectCollectFinish = null;
        onNewObjectAvailable = null;
        onClueCollected = null;
        onMissClick = null;
        onSwapFinished = null;
        onEnterCountdown = null;
        onStartCountdown = null;
        onEndCountdown = null;
        onStartFindingObject = null;
        onFindingObjectCompleted = null;
        onShuffleObject = null;
        onPreviewCompletelyAppear = null;
        onPreviewStartAppear = null;
        onPlayerUseHelper = null;

        mObjectPreview = null;
        mSceneView = null;
    }

    #region Cheat

    /// <summary>
    /// Receives the zoom event's flag, and Initilalize's direct call with true, and stores it for
    /// ColliderInPlayAreaImpl.
    /// </summary>
    private void HackChangeVisibility(bool visibility) {
        mZoomOutHoVisibilityHack = visibility;
    }
    #endregion
}
