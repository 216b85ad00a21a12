/*
 * Drives one row of an achievement screen for a family of three tiered steps that are claimed in
 * order. Initialize stores the parent view and family, sets the icon and reward sprites and resets
 * the row animator. Refresh (through UpdateStatus) then rebuilds the animator flags, the per-step
 * visuals, the progress bar, the texts and the claim section from the family's completion, claim
 * and seen flags. The "current step" in most helpers is the first step not yet claimed. A claim
 * runs OnRewardClaimClick, then the parent calls OnClaimAnimationFinished with a callback, and
 * OnInitAnimationFinished refreshes the row and runs that callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using AchievementsEntities;

public class AchievementGroupEntry : MonoBehaviour
{
	/// <summary>
	/// Visuals for one tier: in-progress badge, completion marker, an optional lock overlay
	/// (null-checked before use) and the tier's own animator.
	/// </summary>
	[Serializable]
	public class CompletionStep
	{
		public Image mInProgressIcon;
		public GameObject mCompleteIcon;
		public GameObject mFBLocked;
		public Animator mAnimator;
	}

	[SerializeField]
	private ClaimButtonHandler mClaimButtonHandler;
	[SerializeField]
	private Image mProgressBar;
	[SerializeField]
	private Text mProgressLabel;

	[SerializeField]
	[Header("== Paliers ==")]
	private CompletionStep mFirstStep;
	[SerializeField]
	private CompletionStep mSecondStep;
	[SerializeField]
	private CompletionStep mThirdStep;

	[SerializeField]
	[Header("== Textes ==")]
	private Text mTitle;
	[SerializeField]
	private Text mDescription;

	[Header("== Reward ==")]
	[SerializeField]
	private Image mReward;
	[SerializeField]
	private Text mRewardAmount;
    [SerializeField]
    private Image mIcon;

	[SerializeField]
	private Animator mAnimator;

	private BelsaZa.AchievementQuestView Parent {get; set;}
	public bool IsFacebookConnected
	{
		get
		{
			// Before Initialize assigns Parent, this reports not connected, so steps not seen
			// before show their lock overlay.
			if (Parent == null)
			{
				return false;
			}

			return Parent.IsFacebookConnected;
		}
	}

    private AchievementsFamily mAchievementFamily;
	[SerializeField]
	private SubPopupFade mSubFade;
	public SubPopupFade SubPopupFade{get{ return mSubFade;}}

	public AchievementsFamily AchievementFamily{get{ return mAchievementFamily;}}

	/// <summary>
	/// Parameter hashes are computed once per instance; the names must match the parameters in the
	/// row and step animator controllers.
	/// </summary>
	private int TriggerReadyToClaim = Animator.StringToHash("ReadyToClaim");
	private int TriggerCompleted = Animator.StringToHash("Completed");
	private int TriggerCompletedFixe = Animator.StringToHash("CompletedFixe");
	private int TriggerReadyToClaimFixe = Animator.StringToHash("ReadyToClaimFixe");
	private int TriggerReset = Animator.StringToHash("Reset");
	private int TriggerComplete = Animator.StringToHash("Complete");
	private int TriggerGlow = Animator.StringToHash("Glow");
	private int TriggerGlowIn = Animator.StringToHash("GlowIn");
	private int TriggerUserIsClaiming = Animator.StringToHash("UserIsClaiming");
	private int TriggerUserHasClaimed = Animator.StringToHash("UserHasClaimed");
	private int TriggerInitAnimationEnded = Animator.StringToHash("InitAnimationEnded");

	/// <summary>
	/// True from Initialize until the first UpdateStatus, which uses the Fixe variants of the
	/// completed and ready flags; every later update uses the plain ones.
	/// </summary>
	private bool mIsInitializing = true;

	public void Initialize(BelsaZa.AchievementQuestView model, AchievementsFamily achievementFamily)
	{
		Parent = model;
        mAchievementFamily = achievementFamily;
		mIsInitializing = true;

        // Parent must already be set here, because the reward sprite is read from it.
        SetupProperIcons();

		mAnimator.SetBool(TriggerReadyToClaim, false);
		mAnimator.SetBool(TriggerCompleted, false);
		mAnimator.SetBool(TriggerCompletedFixe, false);
		mAnimator.SetBool(TriggerReadyToClaimFixe, false);
		// All state bools are cleared before Reset fires; OnInit clears the trigger afterwards so
		// it does not stay pending.
		mAnimator.SetTrigger(TriggerReset);

	}

	/// <summary>
	/// Starts as an empty delegate; OnClaimAnimationFinished replaces it and
	/// OnInitAnimationFinished runs it.
	/// </summary>
	private Action mOnInitEnd = delegate(){};

	public void OnInit()
	{
		mAnimator.ResetTrigger(TriggerReset);
	}
	
	/// <summary>
	/// Picks the first unclaimed step; once all three are claimed it still returns the third step's
	/// id.
	/// </summary>
	public int GetCurrentStepMarketId()
	{
        if (!this.mAchievementFamily.FirstStepHasClaimed)
		{
			return this.mAchievementFamily.FirstStepMarketId;
		}
        else if (!this.mAchievementFamily.SecondStepHasClaimed)
		{
			return this.mAchievementFamily.SecondStepMarketId;
		}
		else
		{
			return this.mAchievementFamily.ThirdStepMarketId;
		}
	}
	
	/// <summary>
	/// Same step order as GetCurrentStepMarketId, including the fallback to the third step.
	/// </summary>
	public string GetCurrentStepAchievementName()
	{
        if (!this.mAchievementFamily.FirstStepHasClaimed)
		{
            return this.mAchievementFamily.FirstStepAchievementName;
		}
        else if (!this.mAchievementFamily.SecondStepHasClaimed)
		{
            return this.mAchievementFamily.SecondStepAchievementName;
		}
		else
		{
            return this.mAchievementFamily.ThirdStepAchievementName;
		}
	}

	// Refresh the actual content
	private void UpdateStatus()
	{
		// Any drift in local z is reset to 0 while x and y are kept.
		if (this.transform.localPosition.z != 0)
		{
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, 0.0f);
		}

		mAnimator.SetBool(TriggerReadyToClaim, false);
		mAnimator.SetBool(TriggerCompleted, false);
		mAnimator.SetBool(TriggerReadyToClaimFixe, false);

		if (IsAchievementFamilyCompleted())
		{
			mAnimator.SetBool(mIsInitializing? TriggerCompletedFixe: TriggerCompleted, true);
		}

		// IsAchievementInProgress holds while any step is incomplete, so a row with an unfinished
		// step also gets the ready flag, even when nothing is claimable yet.
		if (IsAchievementReadyToClaim() || IsAchievementInProgress())
		{
			mAnimator.SetBool(mIsInitializing? TriggerReadyToClaimFixe: TriggerReadyToClaim, true);
		}

		UpdateCulling();

		// Cleared before the progress display so that only this first update after Initialize uses
		// the Fixe variants.
		mIsInitializing = false;
		UpdateProgressionDisplay();
		UpdateLocales();

		// The callback handed to the claim section turns GUI input off when it is invoked.
		mClaimButtonHandler.RefreshClaimSection(()=>
		                                        {
			LockInputManager.EnableGUIInput(false);
		});
	}

	private void UpdateCulling()
	{
		// Rows that are completed or claimable keep animating while culled; all others stop
		// animating entirely.
		if(IsAchievementFamilyCompleted() || IsAchievementReadyToClaim())
		{
			mAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		}
		else
		{
			mAnimator.cullingMode = AnimatorCullingMode.CullCompletely;
		}
	}

	private void UpdateLocales()
	{
		this.mAchievementFamily.SetTexts();
		SetTexts();
	}

	public bool IsAchievementInProgress()
	{
		// False only when all three steps are completed.
		return !mAchievementFamily.FirstStepCompleted || !mAchievementFamily.SecondStepCompleted || !mAchievementFamily.ThirdStepCompleted;
	}

	public bool HasFirstAchievementBeenClaimed()
	{
		return this.mAchievementFamily.FirstStepHasClaimed;
	}

	public bool HasUserSeenCurrentStepUnlocked()
	{
        return this.mAchievementFamily.HasUserSeenCurrentStepUnlocked();
	}

	public bool IsAchievementReadyToClaim()
	{
        return this.mAchievementFamily.ShouldBeClaimed(false, false);
    }
    
    public bool IsAchievementFamilyCompleted()
	{
        // The third step's claim flag alone marks the whole family as done, because steps are
        // claimed in order.
        return this.mAchievementFamily.ThirdStepHasClaimed;
    }

    /// <summary>
    /// Claims the first unclaimed step and does nothing once all three are claimed. It does not
    /// save; SetClaimedAndSerialize adds the save.
    /// </summary>
    public void CompleteCurrentStep()
	{
        if (!this.mAchievementFamily.FirstStepHasClaimed)
		{
            this.mAchievementFamily.FirstStepHasClaimed = true;
		}
        else if (!this.mAchievementFamily.SecondStepHasClaimed)
		{
            this.mAchievementFamily.SecondStepHasClaimed = true;
		}
        else if (!this.mAchievementFamily.ThirdStepHasClaimed)
		{
            this.mAchievementFamily.ThirdStepHasClaimed = true;
		}
	}

	public void SetCurrentStepSeen()
	{
        // Returns without saving while the first step is unclaimed; when all three are claimed, no
        // flag changes but the family is still serialized.
        if (!this.mAchievementFamily.FirstStepHasClaimed)
		{
			return;
		}
        
        
        if (!this.mAchievementFamily.SecondStepHasClaimed)
		{
            this.mAchievementFamily.SecondStepSeenByUser = true;
		}
        else if (!this.mAchievementFamily.ThirdStepHasClaimed)
		{
            this.mAchievementFamily.ThirdStepSeenByUser = true;
		}

        mAchievementFamily.Serialize(true);
	}

	private void SetTexts()
	{
        // Custom texts are used only when both title and body are non-empty; otherwise both labels
        // come from the localization ids.
        if (!string.IsNullOrEmpty (this.mAchievementFamily.CustomTitle) && !string.IsNullOrEmpty(this.mAchievementFamily.CustomBody))
		{
            mTitle.text = this.mAchievementFamily.CustomTitle;
            mDescription.text = this.mAchievementFamily.CustomBody;
			return;
		}

        mTitle.text = LocalizationManager.GetLocal(this.mAchievementFamily.TitleLocaleId);
        mDescription.text = LocalizationManager.GetLocal(this.mAchievementFamily.BodyLocaleId);
	}

    // Refresh the global infos of the entry, ie everything except the amount of point done
	public void Refresh()
	{
        this.UpdateStatus();
	}

    private void SetupProperIcons()
    {
    	mIcon.sprite = GameAchievements.GetAchievementIconByFamilyName(mAchievementFamily.FamilyName);
        SetupProperReward();
    }

    private void SetupProperReward()
    {
    	mReward.sprite = Parent.GetSpriteForReward(mAchievementFamily.RewardType);
    	mReward.SetNativeSize();
    }

	public void UpdateProgressionDisplay()
	{
		// Because this is true, the comparisons below reduce to requiring that the previous step
		// is claimed. Example: second-step progress 5 with the first step unclaimed is not in
		// progress, so that step shows Reset unless it has been seen.
		bool fbConstraintFulfilled = true;
        // The first step passes previouslySeen as true, so it never gets Reset and never shows the
        // lock.
        SetupStepProgress(mFirstStep, mAchievementFamily.FirstStepCompleted, mAchievementFamily.FirstStepProgress > 0, mAchievementFamily.FirstStepHasClaimed, true);
		SetupStepProgress(mSecondStep, mAchievementFamily.SecondStepCompleted && mAchievementFamily.FirstStepHasClaimed, (mAchievementFamily.SecondStepProgress > 0) && mAchievementFamily.FirstStepHasClaimed == fbConstraintFulfilled, mAchievementFamily.SecondStepHasClaimed, mAchievementFamily.SecondStepSeenByUser);
        SetupStepProgress(mThirdStep, mAchievementFamily.ThirdStepCompleted && mAchievementFamily.SecondStepHasClaimed, (mAchievementFamily.ThirdStepProgress > 0) && mAchievementFamily.SecondStepHasClaimed == fbConstraintFulfilled, mAchievementFamily.ThirdStepHasClaimed, mAchievementFamily.ThirdStepSeenByUser);

        // The bar tracks the first step that is not completed, not the first unclaimed one; when
        // all three are completed the bar and label keep their previous values.
        if (!mAchievementFamily.FirstStepCompleted)
		{
            SetupProgressBar(mAchievementFamily.FirstStepCurrentAmount, mAchievementFamily.FirstStepAmountNeeded);
		}
        else if(!mAchievementFamily.SecondStepCompleted)
		{
            SetupProgressBar(mAchievementFamily.SecondStepCurrentAmount, mAchievementFamily.SecondStepAmountNeeded);
		}
        else if(!mAchievementFamily.ThirdStepCompleted)
		{
            SetupProgressBar(mAchievementFamily.ThirdStepCurrentAmount, mAchievementFamily.ThirdStepAmountNeeded);
		}

		WriteAmount();
	}

	private void WriteAmount()
	{
        HappyHoursConfig happyHours = SwrveConfig.Get<HappyHoursConfig>();
        // Only the displayed amount goes through the happy-hours modifier for the reward type; the
        // family's stored amount is unchanged.
        int rewardAmount = happyHours.ApplyResourceModifier(GetCurrentStepRewardAmount(), mAchievementFamily.RewardType.ToString(), false, false);
		mRewardAmount.text = rewardAmount.ToString();
	}

	public int GetCurrentStepRewardAmount()
	{
        if (!mAchievementFamily.FirstStepHasClaimed)
		{
            return mAchievementFamily.FirstStepRewardAmount;
		}
		else if (!mAchievementFamily.SecondStepHasClaimed)
		{
            return mAchievementFamily.SecondStepRewardAmount;
		}
        else if (!mAchievementFamily.ThirdStepHasClaimed)
		{
            return mAchievementFamily.ThirdStepRewardAmount;
		}

		// Returned once all three steps are claimed.
		return 0;
	}

	public Image GetCurrentStepBadgeToComplete()
	{
        if (!mAchievementFamily.FirstStepHasClaimed)
		{
			return mFirstStep.mInProgressIcon;
		}
		else if (!mAchievementFamily.SecondStepHasClaimed)
		{
			return mSecondStep.mInProgressIcon;
		}

		// The third step's badge is returned both while it is current and after every step is
		// claimed.
		return mThirdStep.mInProgressIcon;
	}

    private void SetupStepProgress(CompletionStep step, bool stepCompleted, bool stepInProgress, bool hasClaimed, bool previouslySeen = true)
	{
    	// All four bools are cleared, then exactly one is set: Complete if the step is completed
    	// and claimed, GlowIn if it is in progress or seen, otherwise Reset.
    	step.mAnimator.SetBool(TriggerReset, false);
    	step.mAnimator.SetBool(TriggerComplete, false);
		step.mAnimator.SetBool(TriggerGlow, false);
		step.mAnimator.SetBool(TriggerGlowIn, false);

		if (stepCompleted && hasClaimed)
		{
			step.mAnimator.SetBool(TriggerComplete, true);
		}
		else if (stepInProgress || previouslySeen)
		{
			step.mAnimator.SetBool(TriggerGlowIn, true);
		}
		else
		{
			step.mAnimator.SetBool(TriggerReset, true);
		}

		// The lock shows only when there is no Facebook connection and the step is unseen, and
		// never once the third step is claimed.
		bool locked = !IsFacebookConnected && !previouslySeen;
		if (mAchievementFamily.ThirdStepHasClaimed)
		{
			locked = false;
		}

		if (step.mFBLocked != null)
		{
			step.mFBLocked.SetActive(locked);
		}
	}

	private void SetupProgressBar(float progress, float max)
	{
		// Example: 250 of 1000 gives a fill of 0.25 and the label "250/1000" with thousands
		// separators; the casts truncate fractions for the label only.
		mProgressBar.fillAmount = progress / max;
		mProgressLabel.text = string.Format("{0}/{1}", ((int)progress).ToStringWithThousandsSeparator(), ((int)max).ToStringWithThousandsSeparator());
	}

	public void OnFacebookConnectClick()
	{
		Parent.FacebookConnect();
	}

	public void OnRewardClaimClick()
	{
		// The claiming flag is set before the parent's OnClaimPress takes over the rest of the
		// claim.
		mAnimator.SetBool(TriggerUserIsClaiming, true);
		Parent.OnClaimPress(this);
	}

	public void OnClaimAnimationFinished(Action onInitend)
	{
		// Moves the animator from claiming to claimed and stores the callback that
		// OnInitAnimationFinished will run.
		mAnimator.SetBool(TriggerUserIsClaiming, false);
		mAnimator.SetBool(TriggerUserHasClaimed, true);
		mOnInitEnd = onInitend;
	}

	public void SetClaimedAndSerialize()
	{
		// The claim flag must change before Serialize so that the saved state includes it.
		CompleteCurrentStep();
        mAchievementFamily.Serialize(true);
	}

	public void OnInitAnimationFinished()
	{
		// The row is refreshed from the updated family before the stored callback runs.
		mAnimator.SetBool(TriggerUserHasClaimed, false);
		mAnimator.SetBool(TriggerInitAnimationEnded, true);
		UpdateStatus();
		if (mOnInitEnd != null)
		{
			mOnInitEnd();
		}
	}


}
