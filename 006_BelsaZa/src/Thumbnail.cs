/*
 * Drives one crime-scene case thumbnail on the investigation map. Init copies save and task data,
 * fills the star row, cost label and leaderboard flags, then picks a ThumbnailState (locked,
 * unlocked, masterized or a transition between two of them) and enters it. After that, clicks,
 * deselects, star additions and animation-end callbacks on the Thumbnail are forwarded to
 * whichever state is current; ChangeState leaves the old state before entering the new one. A
 * TransitionThumbnail shows its previous state, plays an animation, and when the animation reports
 * its end it raises OnTransitionComplete and switches to its next state. Time-attack cases get
 * their texture redrawn through a material into a RenderTexture, which Dispose destroys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelsaZa;
using CoreEngine.BundleManager;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Taldavex;
using Taldavex.Requests.Social;
using JetBrains.Annotations;
using UIFX;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Material = UnityEngine.Material;
using Object = UnityEngine.Object;
using Quaternion = UnityEngine.Quaternion;

/// <summary>
/// Init must run before the other members, because the state, save data, task data and view are
/// only set there.
/// </summary>
public class Thumbnail : MonoBehaviour, IDisposable
{

    #region Constants

    #region public

    /// <summary>
    /// Kept as a float so it compares directly with the fractional StarsCount; the star arrays cast
    /// it to int for their default size of five.
    /// </summary>
    private const float MaxStarCount = 5;

    #endregion

    #region private

    private const string PulseAnimName = "pulse";
    /// <summary>
    /// Seconds; used both to hold a paused transition before resuming it and to delay the unlock
    /// particle effect by the same amount.
    /// </summary>
    private const float CrackTime = 1.4f;
    private const string TimeAttackSpriteName = "gui_icon_timeattack";

    private const string SwapSpriteName = "gui_icon_swap";

    #endregion

    #endregion

    #region State variables

    /// <summary>
    /// The current state; null before Init and after Dispose.
    /// </summary>
    private ThumbnailState mState;

    #endregion

    #region Serialized fields

    [SerializeField] private Text mName;
    [SerializeField] private RawImage mThumbnail;
    [SerializeField] private ExoticThumbnailOverlay mSwapOverlay;
    [SerializeField] private RawImage mExoticOverlay;
    [SerializeField] private Image mEnergyIcon;
    /// <summary>
    /// Default sizes here are replaced by whatever arrays are serialized on the prefab.
    /// </summary>
    [SerializeField] private Image[] mPartialStars = new Image[(int) MaxStarCount];
    [SerializeField] private GameObject[] mMasterStars = new GameObject[(int) MaxStarCount];
    [SerializeField] private GameObject[] mStars = new GameObject[(int) MaxStarCount];
    /// <summary>
    /// InitFlags activates one of these per rank, with the last entry standing for rank 4 and
    /// above.
    /// </summary>
    [SerializeField] private GameObject[] mFlags = new GameObject[4] ;
    [SerializeField] private Animator mPlayButtonAnimator;
    [SerializeField] private GameObject mMasterBadge;
    [SerializeField] private GameObject mStarsContainer;
    [SerializeField] private GameObject mLockedContainer;
    [SerializeField] private GameObject mLockedBackground;
    [SerializeField] private GameObject mLockedExoticContainer;
    [SerializeField] private Text mStarsCostLabel;
    [SerializeField] private GameObject mNewContainer;
    [SerializeField] private GameObject mNewClueContainer;
    [SerializeField] private GameObject mScoreNeeded;
    [SerializeField] private Text mCostLabel;
    [SerializeField] private Image mNextStarArrow;
    [SerializeField] private Text mFlagsText;
    [SerializeField] private UISpriteOutline mOutlineForTutorials;
    [SerializeField] private ParticleSystem mUnlockLKFx;
    [SerializeField] private Transform mTapeContainer;
    [SerializeField] private Material mTimeAttackMaterial;
    [SerializeField] private UISpriteOutline mCostOutline;

    /// <summary>
    /// FormerlySerializedAs lets data saved under the older field name load into this one.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("mToDeactiveForUnlockLK")] [SerializeField]
    private List<GameObject> mToDeactiveForUnlock = new List<GameObject>();

    #endregion

    #region Members

    private SaveData.HiddenObjectData mSaveData;
    private BelsaZa.CrimeSceneView mView;
    private bool mIsLocked = true;
    private bool mKeepSelection = false;
    #endregion

    #region events
    /// <summary>
    /// Empty default handlers mean the backing delegates can be invoked without a null check before
    /// anyone subscribes; Dispose sets them to null.
    /// </summary>
    private Action<IList<TaskData>, bool> mOnPlayClicked = (a, b) => { };
    private Action<Thumbnail> mOnSelected = (a) => { };
    private Action mOnTransitionComplete = () => { };

    public event Action<IList<TaskData>, bool> OnPlayClicked
    {
        add { mOnPlayClicked += value; }
        remove { mOnPlayClicked -= value; }
    }

    public event Action<Thumbnail> OnSelected
    {
        add { mOnSelected += value; }
        remove { mOnSelected -= value; }
    }

    public event Action OnTransitionComplete
    {
        add { mOnTransitionComplete += value; }
        remove { mOnTransitionComplete -= value; }
    }

    #endregion

    #region Properties

    /// <summary>
    /// May be fractional: the whole part counts full stars and the remainder fills a partial star.
    /// </summary>
    public float StarsCount { get; set; }

    public ThumbnailState State
    {
        get { return mState; }
    }

    public TaskData HOData { get; private set; }
    /// <summary>
    /// Handed to OnPlayClicked subscribers when the play button is pressed.
    /// </summary>
    public IList<TaskData> mTasksList = new List<TaskData>();

    public bool IsLocked
    {
        get { return mIsLocked; }
        set { mIsLocked = value; }
    }

    private bool KeepSelection
    {
        get { return false; }
        set { mKeepSelection = value; }
    }

    public bool IsSelected
    {
        get { return mState != null ? mState.IsSelected : false; }
    }

    /// <summary>
    /// Builds a new locked-to-unlocked transition on every read, with the animation picked from the
    /// task's runtime type and IsBlack copied from the task side.
    /// </summary>
    private ThumbnailState UnlockTransitionState
    {
        get
        {
            string unlockAnimName = UnlockedThumbnail.UnlockAnimationForTask(HOData);
            ThumbnailState state = new TransitionThumbnail(this, new LockedThumbnail(this), new UnlockedThumbnail(this),
                unlockAnimName)
            {
                IsBlack = HOData.TaskSide == TaskData.Side.Black
            };
            return state;
        }
    }

    /// <summary>
    /// True while a view exists but is not ready; TransitionThumbnail then queues its animation
    /// through DelayAnim instead of playing it.
    /// </summary>
    public bool AnimationNeedToBeDelayed
    {
        get { return mView != null ? !mView.IsReady : false; }
    }

    #endregion

    /// <summary>
    /// Appends to the view's queued callback, so several delayed animations play in the order they
    /// were added; with no view nothing is queued.
    /// </summary>
    public void DelayAnim(string animName)
    {
        if (mView != null)
        {
            mView.mThumbnailAnimToPlay += () => { this.PlayAnim(animName); };
        }
    }

    /// <summary>
    /// Only time-attack and swap cases get an overlay; other game types leave the thumbnail as
    /// loaded.
    /// </summary>
    private void LoadAppropriateOverlayTexture()
    {
        HiddenObjectSceneController.GameType gameType = HiddenObjectSceneController.GetGameTypeFromTask(HOData);
        switch (gameType)
        {
            case HiddenObjectSceneController.GameType.TimeAttack:
                LoadSpriteOverlay(TimeAttackSpriteName);
                ApplyTimeAttackEffect();
                break;
            case HiddenObjectSceneController.GameType.Swap:
                LoadSpriteOverlay(SwapSpriteName);
                // The swap overlay copies the current thumbnail texture, so this must run after
                // the texture is assigned, which is why SetHoTexture calls this last.
                mSwapOverlay.gameObject.SetActive(true);
                mSwapOverlay.Initialize(mThumbnail.texture);
                break;
        }
    }

    public void OnDestroy()
    {
        Dispose();
    }

    private void LoadSpriteOverlay(string overlaySpriteName)
    {
        // The overlay object is activated even if the icon fails to load, in which case it keeps
        // its previous texture.
        mExoticOverlay.gameObject.SetActive(true);
        Texture timeAttackIcon = AssetLoader.LoadAsset<Texture>(overlaySpriteName);
        if (timeAttackIcon != null)
        {
            mExoticOverlay.texture = timeAttackIcon;
        }
    }

    private void ApplyTimeAttackEffect()
    {
        if (mThumbnail == null || mThumbnail.texture == null)
        {
            return;
        }

        // The render texture matches the source size with no depth buffer. A per-call copy of the
        // material is used for the blit and destroyed straight after. The render texture then
        // belongs to this thumbnail until Dispose destroys it.
        RenderTexture renderTexture = new RenderTexture(
            mThumbnail.texture.width, mThumbnail.texture.height, 0);
        Material material = Instantiate(mTimeAttackMaterial);
        Graphics.Blit(mThumbnail.texture, renderTexture, material);
        Destroy(material);
        mThumbnail.texture = renderTexture;
    }

    public void SetHoTexture(string HoName)
    {
        // Strips the exotic suffix so an exotic case reuses its base thumbnail, e.g.
        // "Kitchen_exotic" loads "TH_Kitchen".
        HoName = HoName.Replace("_exotic", string.Empty);
        Texture thumbnailTexture = AssetLoader.LoadAsset<Texture>("TH_" + HoName);
        if (thumbnailTexture != null)
        {
            mThumbnail.texture = thumbnailTexture;
        }
        else
        {
            // When no texture is found, the existing texture is kept and tinted gray.
            mThumbnail.color = Color.gray;
        }

        LoadAppropriateOverlayTexture();
    }


    public void ShowFlags(bool enabled = true)
    {
        // Toggles the parent of the rank text, so the whole flag group shows or hides together.
        mFlagsText.transform.parent.gameObject.SetActive(enabled);
    }


    /// <summary>
    /// Rank 0 shows nothing. Ranks above 999 show "1k+". Rank 2 activates mFlags[1], and rank 7
    /// activates the last flag.
    /// </summary>
    public void InitFlags(int rank)
    {
        if (rank != 0)
        {
            mFlagsText.gameObject.SetActive(true);
            if(rank>999)
            {
                mFlagsText.text = "1k+";
            }else
            {
                mFlagsText.text = rank.ToString();
            }

            

            if (rank >= 4)
            {
                mFlags[mFlags.Length-1].SetActive(true);            }
            else
            {
                mFlags[rank - 1].SetActive(true);
            }
        }
    }

    #region Initialization

    /// <summary>
    /// Data fields are assigned first because the score, star and texture helpers read HOData and
    /// mSaveData; the chosen state is entered last, after all UI has been set up.
    /// </summary>
    public void Init(bool isLocked, SaveData.HiddenObjectData saveData, TaskData hoData, List<TaskData> taskList,
        BelsaZa.CrimeSceneView view, Transform tape)
    {
        HOData = hoData;
        mTasksList = taskList;
        mSaveData = saveData;
        IsLocked = isLocked;
        mView = view;
        int scoreNeededForNextStar = GetHoScoreNeededForNextStar(saveData.TotalScore.Value);
        StarsCount = (float)saveData.TotalStars.Value;

        SetupTape(tape);

        // During the first-time flow only the middle star slot is used.
        if (!FTUEUtils.IsFtueCompleted)
        {
            InitStarsFTUE();
        }
        else
        {
            InitStars();
        }

        SetScoreNeeded(scoreNeededForNextStar);
        HappyHoursConfig happyHoursConfig = SwrveConfig.Get<HappyHoursConfig>();
        // Shows the master energy cost only when StarsCount equals exactly five, otherwise the
        // normal case cost.
        mCostLabel.text = (StarsCount == MaxStarCount)
            ? SwrveConfig.Get<EconomyConfig>().HoMasterEnergyCost.ToString()
            : SwrveConfig.Get<EconomyConfig>().HoEnergyCost.ToString();

        mCostOutline.enabled = false;
        if (FTUEUtils.IsFtueCompleted && !isLocked)
        {
            // Flags appear only after the first-time flow, for unlocked cases, in the listed
            // platform contexts. The near-rank lookup uses the lowercased task name, and the
            // stored rank is shifted by one before display, so a stored 0 shows as 1.
            if (TaldavexSingleton.Context.IsFacebook || TaldavexSingleton.Context.IsGameCenter)
            {
                Leaderboard.GetNearResponse nearRank;
                if (Leaderboard_Highscore.NearRanksDic.TryGetValue(hoData.TaskName.ToLower(), out nearRank))
                {
                    InitFlags((int) nearRank.Rank + 1);
                }  
            }
        }


        // Locked cases stay locked. Under five stars gives either the first-unlock transition or
        // plain unlocked. Five stars not yet masterized plays the unlocked-to-masterized
        // transition and saves the flag at once so it plays only once. Otherwise the case is shown
        // masterized.
        if (isLocked)
        {
            mState = new LockedThumbnail(this);
        }
        else if (StarsCount < MaxStarCount)
        {
            mState = GetAppropriateUnlockState();
        }
        else if (!saveData.IsMasterized.Get())
        {
            // The main playlist is ducked for the completion sound, and DelayedSound restores it
            // four seconds later.
            AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 0.01f, 0.2f);
            MasterAudio.PlaySoundAndForget("HO_Completed_Case", 1f, 1f, 1f);
            // Invoke finds the method by its name string, so renaming DelayedSound breaks this
            // without a compile error.
            Invoke("DelayedSound", 4);
            mState = new TransitionThumbnail(this, new UnlockedThumbnail(this), new MasterizedThumbnail(this),
                "HO_Mastered");
            saveData.IsMasterized.Set(true);
        }
        else
        {
            mState = new MasterizedThumbnail(this);
        }

        // Applied after the state is chosen, so every branch, including plain locked and
        // masterized states, gets the task side.
        mState.IsBlack = hoData.TaskSide == TaskData.Side.Black;

        if (FlowToolUtils.NoLocale)
            mName.text = hoData.TaskName;
        else
            mName.text = LocalizationManager.GetLocal(hoData.GetTechnicalName());
        this.SetHoTexture(hoData.TaskName);

        if (!FTUEUtils.IsFtueCompleted)
        {
            // During the first-time flow the next-star arrow's canvas is moved to a sorting layer
            // that draws over the rest.
            Canvas arrowCanvas = mNextStarArrow.transform.parent.GetComponent<Canvas>();
            arrowCanvas.sortingLayerName = "OverEverythings";
        }

        mState.EnterState();
    }

    public void DelayedSound()
    {
        AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 1, 4);
    }

    public bool IsMasterized()
    {
        return mSaveData.IsMasterized.Get();
    }

    /// <summary>
    /// Time-attack cases scale the requirement by a configured multiplier, truncated to int: 1000
    /// with 1.5 gives 1500.
    /// </summary>
    public int GetHoAutoSelectScoreNeededForNextStar()
    {
        if (HiddenObjectSceneController.GetGameTypeFromTask(HOData) == HiddenObjectSceneController.GameType.TimeAttack)
        {
            return (int) (SwrveConfig.Get<InvestigationConfig>().TimeAttackNextStepMultiplicator *
                          GetHoScoreNeededForNextStar());
        }
        return GetHoScoreNeededForNextStar();
    }

    public int GetHoScoreNeededForNextStar()
    {
        return GetHoScoreNeededForNextStar(mSaveData.TotalScore.Value);
    }

    /// <summary>
    /// A first-time case is recognised by "FTUE" in the current case name. The four config lookups
    /// cover first-time or not, times time-attack or not.
    /// </summary>
    private int GetHoScoreNeededForNextStar(int score)
    {
        if (NavigationController.CurrentCase.Contains("FTUE"))
        {
            if (HiddenObjectSceneController.GetGameTypeFromTask(HOData) ==
                HiddenObjectSceneController.GameType.TimeAttack)
            {
                return SwrveConfig.Get<EconomyConfig>().GetHoScoreNeededForNextStarTimeAtackFTUE2(score);
            }
            return SwrveConfig.Get<EconomyConfig>().GetHoScoreNeededForNextStarFTUE2(score);
        }

        if (HiddenObjectSceneController.GetGameTypeFromTask(HOData) == HiddenObjectSceneController.GameType.TimeAttack)
        {
            return SwrveConfig.Get<EconomyConfig>().GetHoScoreNeededForNextStarTimeAtack(score);
        }
        return SwrveConfig.Get<EconomyConfig>().GetHoScoreNeededForNextStar(score);
    }

    /// <summary>
    /// For slot i the remainder r = StarsCount − i decides what shows. If r is 1 or more, the full
    /// master star shows. If r is in (0, 0.5], the partial star fills by r. If r is in (0.5, 1),
    /// the fill is (r − 0.5) × 0.7 + 0.5. With 2.8 stars, slots 0 and 1 are full, slot 2 fills
    /// 0.71, and slots 3 and 4 are left untouched.
    /// </summary>
    private void InitStars()
    {
        for (var i = 0; i < MaxStarCount; i++)
        {
            var starRemains = StarsCount - i;
            if (starRemains >= 1)
            {
                mMasterStars[i].SetActive(true);
            }
            else if (starRemains > 0)
            {
                if (starRemains <= 0.5f)
                {
                    mPartialStars[i].fillAmount = starRemains;
                }
                else
                {
                    mPartialStars[i].fillAmount = (starRemains - 0.5f) * 0.7f + 0.5f;
                }
            }
        }
    }

    /// <summary>
    /// Only slot 2 stays visible, and its master star lights once at least one star is earned.
    /// </summary>
    private void InitStarsFTUE()
    {
        for (var i = 0; i < MaxStarCount; i++)
        {
            mStars[i].gameObject.SetActive(i == 2);
            mMasterStars[i].SetActive(false);

            if (i == 2 && StarsCount >= 1)
            {
                mMasterStars[i].SetActive(true);
            }
        }
    }

    private void SetupTape(Transform tape)
    {
        // Reparents the shared tape under this thumbnail and snaps it to the container's origin.
        tape.SetParent(mTapeContainer);
        tape.localPosition = Vector2.zero;
    }

    /// <summary>
    /// The arrow goes to slot 2 during the first-time flow, otherwise to the slot after the last
    /// full star. With five or more stars it is not moved, and only its x position changes.
    /// </summary>
    private void SetNextStarArrow()
    {
        int position = 0;
        if (!FTUEUtils.IsFtueCompleted)
        {
            position = 2;
        }
        else
        {
            position = (int) Math.Floor(StarsCount);
        }

        if (position >= MaxStarCount)
        {
            return;
        }

        Transform arrow = mNextStarArrow.transform;
        arrow.position = new Vector3(mStars[position].transform.position.x, arrow.position.y, arrow.position.z);
    }

    private void SetScoreNeeded(int score)
    {
        // The Localizer's id supplies a format string. The Localizer is disabled so it cannot
        // overwrite the formatted text, and the score is inserted with thousands separators.
        Localizer requiredScore = mScoreNeeded.GetComponent<Localizer>();
        string localID = requiredScore.LocaleId;
        requiredScore.enabled = false;
        string local = LocalizationManager.GetLocal(localID);
        mScoreNeeded.GetComponent<Text>().text = string.Format(local, score.ToStringWithThousandsSeparator());
    }

    #endregion

    #region State management

    public void AddStar(float star)
    {
        // The base state ignores stars, so only states that override AddStar react.
        mState.AddStar(star);
    }

    private ThumbnailState GetAppropriateUnlockState()
    {
        // The first-unlock transition is used only when coming from no state or a locked state,
        // the unlock animation has not been viewed, and the total score is zero or less; every
        // other case goes straight to unlocked.
        if (mState == null || mState is LockedThumbnail)
        {
            if (!mSaveData.UnlockAnimationViewed.Get() && mSaveData.TotalScore.Value <= 0)
            {
                return GetFirstUnlockStateAndSave();
            }
        }

        return new UnlockedThumbnail(this);
    }

    void ExplodeAnimEvent()
    {
        // Animation event that only acts during a transition. It pauses the clip, then for case
        // positions of 6 or more plays the LK unlock, resumes after CrackTime and shows the
        // particle effect at the same moment; lower positions resume at once.
        if (!(mState is TransitionThumbnail)) return;
        ((TransitionThumbnail) mState).PauseAnimation();
        if (((BaseHiddenObjectSceneData) HOData).Position >= 6)
        {
            MasterAudio.PlaySoundAndForget("New_Case_LK");
            DoUnlockAnimation(true);
            StartCoroutine(((TransitionThumbnail) mState).DelayResumeAnimation(CrackTime));
            StartCoroutine(DoUnlockLKFx());
        }
        else
        {
            MasterAudio.PlaySoundAndForget("New_Case");
            DoUnlockAnimation(false);
            ((TransitionThumbnail) mState).ResumeAnimation();
        }
    }

    public void Unlock()
    {
        // The highscore load is started without waiting for it; the lock flag is cleared before
        // the new state is chosen.
        Leaderboard_Highscore.LoadSingleHoHighscore(HOData.TaskName.ToLower()).Done();
        IsLocked = false;
        ChangeState(GetAppropriateUnlockState());
    }

    public void DoUnlockAnimation(bool isLK)
    {
        // Hides the listed objects before the view plays its unlock animation for this case
        // position.
        foreach (var gameObject in mToDeactiveForUnlock)
        {
            gameObject.SetActive(false);
        }

        mView.DoUnlockAnimation(((BaseHiddenObjectSceneData) HOData).Position, isLK);
    }

    IEnumerator DoUnlockLKFx()
    {
        yield return new WaitForSeconds(CrackTime);
        mUnlockLKFx.gameObject.SetActive(true);
    }

    private ThumbnailState GetFirstUnlockStateAndSave()
    {
        // The viewed flag is saved before the transition plays, so a later Init or
        // PulseBeforeUnlock treats the unlock as already seen.
        mSaveData.UnlockAnimationViewed.Set(true);
        return UnlockTransitionState;
    }

    public void ChangeType(TaskData task)
    {
        HOData = task;
        // A locked case, or an unlocked one with no stars, is unlocked and may get the
        // first-unlock transition. Otherwise, unless a transition is running, a hidden-clue task
        // only shows the clue badge.
        if (mState is LockedThumbnail || (mState is UnlockedThumbnail && StarsCount == 0))
        {
            Unlock();
        }
        else if (!(mState is TransitionThumbnail) && task.Type == TaskData.TaskType.HiddenClue)
        {
            ShowNewClue();
        }
    }

    public void OnAnimEnd()
    {
        mState.OnAnimEnd();
    }

    /// <summary>
    /// Either side may be null: a missing old state is not left, and a null new state is stored
    /// without being entered.
    /// </summary>
    public void ChangeState(ThumbnailState newState)
    {
        if (mState != null)
        {
            mState.LeaveState();
        }

        mState = newState;
        if (mState != null)
        {
            mState.EnterState();
        }
    }

    /// <summary>
    /// Reverse plays from the clip's end at speed −1, forward from time 0 at speed 1. A missing
    /// clip is logged and nothing plays.
    /// </summary>
    public void PlayAnim(string animName, bool reverse = false)
    {
        var animation = GetComponent<Animation>();
        if (animation.GetClip(animName) == null)
        {
            UnityEngine.Debug.LogError("Animation with name " + animName + " not found!");
            return;
        }

        if (reverse)
        {
            animation[animName].speed = -1;
            animation[animName].time = animation[animName].length;
        }
        else
        {
            animation[animName].speed = 1;
            animation[animName].time = 0;
        }

        animation.Play(animName);
    }

    public void PauseAnim(string animName)
    {
        var animation = GetComponent<Animation>();
        // Speed 0 keeps the clip's current time, so ResumeAnim continues from the same frame,
        // always forward at speed 1.
        animation[animName].speed = 0;
    }

    public void ResumeAnim(string animName)
    {
        var animation = GetComponent<Animation>();
        animation[animName].speed = 1;
    }

    public void StopAnim(string animName = "")
    {
        var animation = GetComponent<Animation>();
        // An empty name stops every clip. A named clip is only switched to play once, so a looping
        // clip such as the pulse ends after its current cycle rather than being cut off.
        if (string.IsNullOrEmpty(animName))
        {
            animation.Stop();
        }
        else
        {
            animation[animName].wrapMode = WrapMode.Once;
        }
    }

    public void PulseBeforeUnlock()
    {
        // The pulse plays only while the unlock animation has not been viewed.
        if (!mSaveData.UnlockAnimationViewed.Get())
        {
            PlayAnim(PulseAnimName);
        }
    }

    public void StopPulse()
    {
        StopAnim(PulseAnimName);
    }

    #endregion

    #region Callbacks

    public void OnOverThumbnail()
    {
        // Hover selection and hover-out deselection apply only off mobile platforms; on mobile,
        // selection comes from clicks alone.
        if (!Application.isMobilePlatform)
        {
            if (!IsSelected)
            {
                SelectThumbnail();
            }

            KeepSelection = false;
        }
    }

    public void OnOverEnded()
    {
        if (!Application.isMobilePlatform)
        {
            OnDeselect();
        }
    }

    public void OnThumbnailClicked()
    {
        SelectThumbnail();
    }

    public void SelectThumbnail(bool forceKeepSelection = false)
    {
        // Listeners are told first, then the state handles the click; on an already selected
        // unlocked state, this second click starts play.
        mOnSelected(this);
        mState.OnClick();
        KeepSelection = forceKeepSelection;
    }

    public void OnDeselect()
    {
        // Deselection reaches the state only while the view accepts input.
        if (!KeepSelection && mView.IsInputActive)
        {
            mState.OnDeselect();
        }
    }

    public void OnPlayButtonClicked()
    {
        UIEventManager.LogEvent(gameObject, Vector2.zero);
        // Subscribers receive the task list and whether the current state is masterized.
        mOnPlayClicked(mTasksList, mState is MasterizedThumbnail);
    }

    #endregion

    #region Show / Hide

    public RectTransform GetSpendResourcesDestination()
    {
        return mEnergyIcon.rectTransform;
    }


    public void ShowStars()
    {
        mStarsContainer.SetActive(true);
    }

    public void HideStars()
    {
        mStarsContainer.SetActive(false);
    }

    public void ShowLockLayer()
    {
        // The thumbnail image is hidden only when the locked background is active and the case is
        // locked.
        mThumbnail.enabled = !(mLockedBackground.activeSelf && mIsLocked);
        HiddenObjectExoticSceneData data = HOData as HiddenObjectExoticSceneData;
        // Exotic cases at positions 2, 5 and 8 take their unlock cost from three config values;
        // other positions leave the label text unchanged.
        if (data != null)
        {
            if (data.Position == 2)
            {
                mStarsCostLabel.text = SwrveConfig.Get<EconomyConfig>().HoExoticUnlockCost_1.ToString();
            }

            if (data.Position == 5)
            {
                mStarsCostLabel.text = SwrveConfig.Get<EconomyConfig>().HoExoticUnlockCost_2.ToString();
            }

            if (data.Position == 8)
            {
                mStarsCostLabel.text = SwrveConfig.Get<EconomyConfig>().HoExoticUnlockCost_3.ToString();
            }

            mLockedExoticContainer.SetActive(true);
        }
        else
        {
            mLockedContainer.SetActive(true);
        }
    }

    public void HideLockLayer()
    {
        // The exotic path leaves the thumbnail image's enabled flag as ShowLockLayer set it.
        if (HOData is HiddenObjectExoticSceneData)
        {
            mLockedExoticContainer.SetActive(false);
        }
        else
        {
            mThumbnail.enabled = true;
            mLockedContainer.SetActive(false);
        }
    }

    public void ShowName()
    {
        mName.gameObject.SetActive(true);
    }

    public void ShowMasterBadge()
    {
        mMasterBadge.SetActive(true);
    }

    public void HideMasterBadge()
    {
        mMasterBadge.SetActive(false);
    }

    public void ShowNew()
    {
        mNewContainer.SetActive(true);
    }

    public void ShowNewClue()
    {
        mNewContainer.SetActive(false);
        mNewClueContainer.SetActive(true);
    }

    #endregion

    #region Animation callbacks

    /// <summary>
    /// Called by TransitionThumbnail when its animation ends; OnSelectionAnimationEnd below raises
    /// the same event.
    /// </summary>
    public void TransitionComplete()
    {
        mOnTransitionComplete();
    }

    void OnSelectionAnimationEnd()
    {
        mOnTransitionComplete();
    }

    #endregion

    #region Tutorial

    public void SetStartButtonTrigger(string trigger)
    {
        mPlayButtonAnimator.SetTrigger(trigger);
    }

    public Vector3 GetStartButtonPosition()
    {
        return mPlayButtonAnimator.GetComponent<Transform>().position;
    }

    public void StartPulsingOutline()
    {
        mOutlineForTutorials.enabled = true;
    }

    public void StopPulsingOutline()
    {
        mOutlineForTutorials.enabled = false;
    }

    #endregion

    #region dynamic generation

    public void SetTexture(Texture2D texture)
    {
        mThumbnail.texture = texture;
    }

    #endregion

    #region ManagementOfData

    public void Dispose()
    {
        // Only the render texture made by ApplyTimeAttackEffect is destroyed here; a loaded
        // texture asset is left alone. OnDestroy calls this too.
        if (mThumbnail.texture is RenderTexture)
        {
            Object.Destroy(mThumbnail.texture);
            mThumbnail.texture = null;
        }

        mOnPlayClicked = null;
        mOnSelected = null;
        mOnTransitionComplete = null;
        mState = null;
        mTasksList = null;
        HOData = null;
        mView = null;
    }

    #endregion
}

/// <summary>
/// Base for the thumbnail's states. Concrete states store the owning Thumbnail in mParent from
/// their constructor, and the hooks left virtual do nothing unless overridden.
/// </summary>
public abstract class ThumbnailState
{
    #region Variables

    protected Thumbnail mParent;
    protected bool mIsSelected;

    #endregion

    #region Properties

    public bool IsBlack { get; set; }

    public bool IsSelected
    {
        get { return mIsSelected; }
    }

    #endregion

    public abstract void EnterState();
    public abstract void LeaveState();

    public virtual void AddStar(float star)
    {
    }

    public virtual void Unlock()
    {
    }

    public virtual void OnAnimEnd()
    {
    }

    public virtual void OnClick()
    {
    }

    public virtual void OnDeselect()
    {
    }
}

#region concrete ThumbnailStates

/// <summary>
/// Wraps two states and the animation that moves from the first to the second.
/// </summary>
public class TransitionThumbnail : ThumbnailState
{
    private ThumbnailState mPreviousState;
    private ThumbnailState mNextState;
    private string mTransitionAnimationName;

    public TransitionThumbnail(Thumbnail parent, ThumbnailState previousState, ThumbnailState nextState,
        string transitionAnimationName)
    {
        mParent = parent;
        mPreviousState = previousState;
        mNextState = nextState;
        mTransitionAnimationName = transitionAnimationName;
    }

    public override void EnterState()
    {
        // The previous state's visuals are entered so the animation starts from them; the next
        // state is entered only when the animation ends.
        mPreviousState.EnterState();
        if (mParent.AnimationNeedToBeDelayed)
        {
            mParent.DelayAnim(mTransitionAnimationName);
        }
        else
        {
            mParent.PlayAnim(mTransitionAnimationName);
        }
    }

    public override void LeaveState()
    {
        // Only the previous state is left, because the next one has not been entered yet.
        mPreviousState.LeaveState();
    }

    public override void OnAnimEnd()
    {
        // TransitionComplete fires while this transition is still current; ChangeState then leaves
        // it, which leaves the previous state, and enters the next state.
        mParent.TransitionComplete();
        mParent.ChangeState(mNextState);
    }

    public void PauseAnimation()
    {
        mParent.PauseAnim(mTransitionAnimationName);
    }

    public void ResumeAnimation()
    {
        mParent.ResumeAnim(mTransitionAnimationName);
    }

    /// <summary>
    /// Run as a coroutine on the Thumbnail, since this class is not a MonoBehaviour.
    /// </summary>
    public IEnumerator DelayResumeAnimation(float delay)
    {
        yield return new WaitForSeconds(delay);
        ResumeAnimation();
    }
}

public class UnlockedThumbnail : ThumbnailState
{
    public const string UnlockAnimName = "UnlockHOThumbnail";
    public const string UnlockExoticAnimName = "UnlockHOThumbnailExotic";
    protected virtual string OnClickAnimName
    {
        get { return "SelectHOThumbnail"; }
    }

    private const string StarsAndMasterFlash = "CompletedStarsAndMasterFlash";

    private bool mLockStartButton;

    /// <summary>
    /// Keyed by exact runtime type, so any other task type falls back to UnlockAnimName.
    /// </summary>
    private static readonly Dictionary<Type, string> UnlockAnimations = new Dictionary<Type, string>
    {
        {typeof(HiddenObjectSceneData), UnlockAnimName},
        {typeof(HiddenObjectExoticSceneData), UnlockExoticAnimName}
    };

    public bool LockStartButton
    {
        set { mLockStartButton = value; }
    }

    public static string UnlockAnimationForTask(TaskData task)
    {
        Type taskType = task.GetType();
        if (UnlockAnimations.ContainsKey(taskType))
        {
            return UnlockAnimations[taskType];
        }
        return UnlockAnimName;
    }

    public UnlockedThumbnail(Thumbnail parent)
    {
        mParent = parent;
    }

    public override void EnterState()
    {
        mParent.ShowStars();
        mParent.HideLockLayer();
        // Entering always re-enables the start button.
        mLockStartButton = false;

        // No stars shows the "new" badge; otherwise hidden-clue data shows the clue badge instead.
        if (mParent.StarsCount == 0)
        {
            mParent.ShowNew();
        }
        else if (mParent.HOData is HiddenCluesData)
        {
            mParent.ShowNewClue();
        }

        mParent.PlayAnim(StarsAndMasterFlash);
    }

    public override void LeaveState()
    {
        mParent.HideStars();
        mParent.ShowLockLayer();
    }

    public override void OnClick()
    {
        // The first click selects: it plays the select animation forward, moves the parent to the
        // end of its siblings, hides the flags and plays the open sound. A second click while
        // selected starts play once, and mLockStartButton blocks repeats until deselect or a new
        // EnterState.
        if (!mIsSelected)
        {
            mParent.PlayAnim(OnClickAnimName, mIsSelected);
            mParent.transform.parent.SetAsLastSibling();
            mIsSelected = !mIsSelected;
            mParent.ShowFlags(false);
            MasterAudio.PlaySoundAndForget("Open_Crime _Scene_Window");
        }
        else if (!mLockStartButton)
        {
            mParent.OnPlayButtonClicked();
            mLockStartButton = true;
        }
    }

    public override void OnDeselect()
    {
        // Undoes selection by playing the select animation in reverse, showing the flags again and
        // releasing the start-button lock.
        if (mIsSelected)
        {
            mParent.ShowFlags();
            mLockStartButton = false;
            mIsSelected = false;
            mParent.PlayAnim(OnClickAnimName, true);
        }
    }
}

#endregion
