/*
 * Drives the intro screen shown before a hidden object scene. Start reads the current task to
 * learn the game type, fills in the button and tip texts and shows the standard tip panel. Clicks
 * are ignored until StartSequence unlocks the screen and plays the animation. After that, a left
 * click ends the sequence, except in time attack games, where the first click swaps in the
 * time-attack tip and the next ends it. Ending relocks the screen, grants any social coin reward
 * and calls the callback given to SetupSequence.
 */
using CoreEngine.Social;
using DarkTonic.MasterAudio;
using System;
using UnityEngine;
using UnityEngine.UI;

public sealed class HoLaunchSequencePlayer : MonoBehaviour, IDisposable
{
    private const string PlayMess = "GUI_HOSCENE_WAITFORCLICK_PLAY";
    private const string PlayAndShareMess = "GUI_HOSCENE_WAITFORCLICK_PLAYANDSHARE";

    public string TimeMask = "%%Time%%";

    [SerializeField]
    private GameObject mStandardHOPanel;
    [SerializeField]
    private GameObject mTimeAttackPanel;    
    [SerializeField]
    private UnityEngine.UI.Text mSocialCoinGainLabel;
    [SerializeField]
    private GameObject mWaitForClickSocialGainContainer;
    [SerializeField]
    private UnityEngine.UI.Text mWaitForClickButtonText;
    [SerializeField]
    public UnityEngine.UI.Text mTimeAttackTipDesc;
    [SerializeField]
    public UnityEngine.UI.Text mTimeAttackTipTime;

    private int mSocialCoinGain;

    private HiddenObjectSceneController.GameType mGameType;
    private TaskData mTask;

    private const string TimeAttackLocalTag = "HO_TIMEATTACK_POPUP_DESCRIPTION";

    /// <summary>
    /// Starts locked so clicks before StartSequence do nothing. TerminateSequence locks it again so
    /// a further click cannot end the sequence twice.
    /// </summary>
    private bool mLockScreen = true;
    public bool LockScreen
    {
        get { return mLockScreen; }
        set { mLockScreen = value; }
    }

    private System.Action mOnEndSequence = delegate { };

    public void Start()
    {
        mTask = NavigationController.CurrentTaskData;
        // Other task types, or no task, leave mGameType at the enum's default value.
        if (mTask != null && mTask is HoLaunchTask)
        {
            mGameType = ((HoLaunchTask)mTask).GetHoType();
        }
        InitializeText();        
        ShowIntroTip();
    }

    public void OnDestroy()
    {
        Dispose();
    }

    public void SetupSequence(System.Action onEndSequence)
    {
        mOnEndSequence = onEndSequence;
    }

    public void StartSequence()
    {
        mLockScreen = false;
        GetComponent<Animation>().Play();
    }

    public void OnPress()
    {
        if (!mLockScreen)
        {
            if (mGameType == HiddenObjectSceneController.GameType.TimeAttack)
            {
                // The first unlocked click shows the time-attack tip, and the second hides it and
                // ends the sequence.
                if (!mTimeAttackPanel.gameObject.activeInHierarchy)
                {
                    ShowTimeAttackTip();
                }
                else
                {
                    CloseTimeAttackTip();
                }
            }
            else
            {
                TerminateSequence();
            }
        }
    }

    private void InitializeText()
    {
        // mSocialCoinGain is read from config only when logged in to Facebook. Otherwise it stays
        // zero and no coins are given at the end.
        if (SocialController.IsLoggedIn(SocialNetwork.Facebook))
        {
            UpdateSocialCoinGainDisplay();
            mWaitForClickButtonText.text = LocalizationManager.GetLocal(PlayAndShareMess);
        }
        else
        {
            mWaitForClickButtonText.alignment = TextAnchor.MiddleCenter;
            mWaitForClickButtonText.text = LocalizationManager.GetLocal(PlayMess);
            mWaitForClickSocialGainContainer.SetActive(false);
        }
        if (mGameType == HiddenObjectSceneController.GameType.TimeAttack)
        {            
            // The time limit depends on the player's floored star count for this scene.
            var currentStar = TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(((HoLaunchTask)mTask).GetHiddenObjectName()).FlooredStars.Value;
            var configTime = SwrveConfig.Get<HO_TimeAttackConfig>().GetTime(currentStar);

            var temp = LocalizationManager.GetLocal(TimeAttackLocalTag);
            // Every occurrence of TimeMask in the localized text is replaced with the configured
            // time.
            mTimeAttackTipDesc.text = temp.Replace(TimeMask, configTime.ToString()); ;
            mTimeAttackTipTime.text = configTime.ToString();
        }
    }

    private void UpdateSocialCoinGainDisplay()
    {
        mSocialCoinGain = SwrveConfig.Get<SocialConfig>().ScGain_ShareHo;
        mSocialCoinGainLabel.text = mSocialCoinGain.ToString();
    }

    private void GiveSocialCoinGain()
    {
        // A zero or negative gain grants nothing.
        if (mSocialCoinGain > 0)
        {
            ResourcesHelper.GiveResource(ResourceType.SocialCoins, mSocialCoinGain, false, true);
        }
    }

    public void TerminateSequence()
    {
        mLockScreen = true;
        GiveSocialCoinGain();
        // Dispose sets the callback to null, so this check prevents a call after OnDestroy.
        if (mOnEndSequence != null)
        {
            mOnEndSequence();
        }
    }

    public void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            OnPress();
        }
    }

    private void ShowIntroTip()
    {        
        mStandardHOPanel.SetActive(true);
    }

    private void CloseIntroTip()
    {
        mStandardHOPanel.SetActive(false);
    }

    private void ShowTimeAttackTip()
    {
        CloseIntroTip();
        mTimeAttackPanel.SetActive(true);        
    }

    private void CloseTimeAttackTip()
    {        
        mTimeAttackPanel.SetActive(false);
        TerminateSequence();        
    }

    /// <summary>
    /// Drops the task and callback references; it is also called from OnDestroy.
    /// </summary>
    public void Dispose()
    {
        mTask = null;
        mOnEndSequence = null;
    }
}
