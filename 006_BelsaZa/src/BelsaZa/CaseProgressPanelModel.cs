/*
 * Holds the rewards for the case-progress panel. SetupGain reads the user's stored progression
 * type, picks XP and cash amounts from the case-progression config, and clears the stored type.
 * The give methods then pay each reward at most once. Dispose pays any reward not yet given and
 * saves the context, so closing the panel early still grants them.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
public sealed class CaseProgressPanelModel : IDisposable, ICaseProgressPanelModel
{
	#region Private Variables

	private int         mXpGain;
	private int         mCashGain;
	private bool        mIsCashGiven;
	private bool        mIsXpGiven;
	private CaseProgressType   mProgressType;
	private bool        mIsPanelLocked;
	private InvestigationMenuController mController;

	#endregion

	#region Constructor

	public CaseProgressPanelModel( bool isPanelLocked, InvestigationMenuController controller )
	{
		mIsPanelLocked = isPanelLocked;
		mController = controller;
	}

	#endregion

	#region Getter

	public CaseProgressType ProgressType { get { return mProgressType; } }

	public bool IsPanelLocked { get { return mIsPanelLocked; } }

	public InvestigationMenuController Controller { get { return mController; } }

	#endregion

	#region ICaseProgressPanelPresenter methods

	public void Dispose()
	{
		// Each give method checks its own flag, so a reward the view already paid is not paid
		// again here.
		GiveCashReward();
		GiveXpReward();

		if ( TaldavexSingleton.Context != null )
		{
			TaldavexSingleton.Context.Save();
		}
		mController = null;
	}

	public float GetCurrentProgression()
	{
		// With a pending progress type, the bar starts ProgressPadding below the current value and
		// animates up to it. For example, CurrentProgress 0.6 and padding 0.1 give a start of 0.5
		// and an end of 0.6.
		if ( mProgressType != CaseProgressType.None )
		{
			return CaseProgressionUtils.CurrentProgress - CaseProgressionUtils.ProgressPadding;
		}
		else
		{
			return CaseProgressionUtils.CurrentProgress;
		}
	}

	public float GetNextProgression()
	{
		return CaseProgressionUtils.CurrentProgress;
	}

	public int GetBaseXpGain()
	{
		return mXpGain;
	}

	public int GetCashGain()
	{
		return mCashGain;
	}

	public void SetupGain()
	{
		CaseProgressionConfig caseProgressionConfig = SwrveConfig.Get<CaseProgressionConfig>();

		Taldavex.Data.Datum<int> currentProgressionType = TaldavexSingleton.Context.CurrentUser.Get().CurrentProgressionType;
		mProgressType = (CaseProgressType)currentProgressionType.Value;

		// None pays nothing. Completing a chapter, normal or LK, pays the end-of-chapter amounts,
		// and any other type pays the in-progress amounts. Cash is passed through the happy-hours
		// modifier in both paying cases.
		if ( mProgressType == CaseProgressType.None )
		{
			mXpGain = 0;
			mCashGain = 0;
		}
		else if ( ( mProgressType == CaseProgressType.ChapterCompleted ) ||
		          ( mProgressType == CaseProgressType.LKChapterCompleted ) )
		{
			mXpGain = caseProgressionConfig.EndChapterXp;
			mCashGain = SwrveConfig.Get<HappyHoursConfig>().ApplyResourceModifier( caseProgressionConfig.EndChapterCash, ResourceType.Cash, false, false );
		}
		else
		{
			mXpGain = caseProgressionConfig.InProgressXp;
			mCashGain = SwrveConfig.Get<HappyHoursConfig>().ApplyResourceModifier( caseProgressionConfig.InProgressCash, ResourceType.Cash, false, false );
		}

		// The type has already been copied into mProgressType, so the stored value is reset to 0
		// here; a later UpdateProgressType reads this reset value.
		currentProgressionType.Value = 0;
	}

	public string GetCurrentCaseName()
	{
		if ( CaseProgressionUtils.IsLKCase )
		{
			return LocalizationManager.GetLocal( CaseProgressionUtils.CurrentLKLocaleID );
		}
		else
		{
			return LocalizationManager.GetLocal( NavigationController.CurrentCase );
		}
	}

	public void UpdateProgressType()
	{
		mProgressType = (CaseProgressType)TaldavexSingleton.Context.CurrentUser.Get().CurrentProgressionType.Value;
	}

	public void GiveXpReward()
	{
		if ( mIsXpGiven )
		{
			return;
		}

		if ( mXpGain > 0 )
		{
			ResourcesHelper.GiveResource( ResourceType.Experience, mXpGain );
		}
		mIsXpGiven = true;
	}

	public void GiveCashReward()
	{
		// Cash is withheld until the cash tutorial step is learned. The given flag stays unset in
		// that case, so a later call or Dispose can still pay it.
		if ( mIsCashGiven || FTUEUtils.FTUEData == null || !FTUEUtils.FTUEData.ResourceCashLearned.Value )
		{
			return;
		}

		if ( mCashGain > 0 )
		{
			ResourcesHelper.GiveResource( ResourceType.Cash, mCashGain );
		}
		mIsCashGiven = true;
	}

	#endregion

}
}
