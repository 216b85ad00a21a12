/*
 * Animates the case-progress panel. Init picks the normal or LK panel and fills its sliders and
 * texts, and StartSequence either shows the panel or only enables its show button. When the show
 * animation ends, the reward animation plays and a coroutine fills the current slider and grants
 * XP. OnRewardAnimEnd grants cash and schedules DelayedHide, whose reverse animation ends in
 * NotifyHideAnimEnd, firing OnHideAnimEndEvent once. A lock toggle, stored on the user, keeps the
 * panel on screen by skipping the show and hide animations.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using static QuestItem;
using Ease = Equations.Ease;

namespace BelsaZa
{
using Quest = QuestItem.Quest;
[GUIAttribute( typeof(CaseProgressPanelPresenter) )]
public class CaseProgressPanelView : GUIBaseView, ICaseProgressPanelView
{
	#region Constants

	private const string ShowAnimName = "ProgressionPanelShowHide";
	private const string ShowRewardAnimName = "CaseProgressShowReward";
	private const string ShowLKRewardAnimName = "LKCaseProgressShowReward";
	private const string CompleteAnimName = "CaseProgressComplete";
	private const string EndChapterAnimName = "EndChapter";
	private const float ProgressAnimationDelay = 0f;
	private const float FillProgressBarLenght = 0.5f; //when to start the complete/endChapter anim
	public const float ProgressAnimationTime = 0.66f;
	private const float QuickHideDelay = 0f; //used for delaying the auto climb close animation when the panel is shown to show rewards
	private const float LongHideDelay = 3f; //used for the show button
	public const float NormalHideDelay = 1.3f;

	#endregion Constants

	#region Serialized private variables

	[SerializeField]
	private GraphicRaycaster mRayCaster;

	[SerializeField]
	private Animation mAnimation;

	/// <summary>
	/// The panel used for normal cases
	/// </summary>
	[SerializeField]
	private ProgressPanel mNormalPanel;

	/// <summary>
	/// The panel used for LK cases
	/// </summary>
	[SerializeField]
	private ProgressPanel mLKPanel;

	/// <summary>
	/// The Show chapters progression button
	/// </summary>
	[SerializeField]
	private GameObject mNormalShowButton;

	/// <summary>
	/// The show lk progression button.
	/// </summary>
	[SerializeField]
	private GameObject mLKShowButton;

	/// <summary>
	/// Reference to the Quest Panel
	/// </summary>
	[SerializeField]
	private QuestProgressPanel mQuestPanel;

	/// <summary>
	/// The chapter 1 end icon.
	/// </summary>
	[SerializeField]
	private Image mChapter1EndIcon;

	/// <summary>
	/// The chapter 2 end icon.
	/// </summary>
	[SerializeField]
	private Image mChapter2EndIcon;

	#endregion

	#region Private Variables

	private ProgressPanel mActivePanel;
	private float mCurrentProgressionValue;
	private float mNextProgressionValue;
	private int mSliderIndex;
	/// <summary>
	/// Seconds DelayedHide waits before hiding: QuickHideDelay after the reward, LongHideDelay
	/// after the show button, and NormalHideDelay after unlocking.
	/// </summary>
	private float mHideDelay = 1f;
	/// <summary>
	/// Show and Hide play the same clip forward and backward. This flag tells the end handlers
	/// which direction is running, and it blocks lock toggles during a hide.
	/// </summary>
	private bool mIsHiding;
	private bool mIsCashLearned;
	private bool mIsLocked;
	/// <summary>
	/// Set from the start of the progress fill until OnRewardAnimEnd; while it is set, lock presses
	/// leave the hide coroutine alone.
	/// </summary>
	private bool mIsRewardAnimPlaying;
	private List<Quest> mQuestsToShow;

	#endregion Private Variables
	/// <summary>
	/// Invoked once when the panel finishes hiding, then cleared.
	/// </summary>
	public Action OnHideAnimEndEvent;
	public Action OnQuestShown;

	#region Properties

	public override bool IsRoot { get { return true; } }

	private CaseProgressPanelPresenter Presenter { get { return mPresenter as CaseProgressPanelPresenter; } }

	public InvestigationMenuController Controller { get { return Presenter.Controller; } }

	#endregion Properties

	#region Public Methods

	public void Init( bool isLocked )
	{
		bool isLK = CaseProgressionUtils.IsLKCase;
		ActivatePanel( isLK );
		SetSliderIndex( isLK );

		if ( isLocked )
		{
			// mIsLocked starts false, so this call switches it to true, stores it on the user and
			// plays the click sound. ShowWithoutAnim then puts the panel fully open.
			OnLockPressed();
			ShowWithoutAnim();
		}

		if ( isLK )
		{
			SetupLKSliders();
		}
        
		SetupProgressBar();
		SetTexts();
		SetCompleteIcon();

		mIsCashLearned = FTUEUtils.FTUEData.ResourceCashLearned.Value;
	
		CheatMenu.AddAction( "ShowQuestPanel" ,KeyCode.End , CheatShowNextQuest);
    }

	public void StartSequence()
	{
		// With no pending progress there is nothing to reward, so only the show button is made
		// clickable.
		if ( Presenter.ProgressType != CaseProgressType.None )
		{
			Show();
		}
		else
		{
			ActivateShowButton();
		}
	}

	/// <summary>
	/// Shows quests one at a time. Each quest panel's completion callback re-enables the show
	/// button and calls this method again. Once no quests remain, OnQuestShown fires once and is
	/// cleared.
	/// </summary>
	public void ShowNextQuest()
	{
		mQuestsToShow = QuestController.GetQuestsWithProgressToShow();
		if(mQuestsToShow.Count == 0)
		{
			if(OnQuestShown != null)
			{
				OnQuestShown();
				OnQuestShown = null;
			}
		}
		else
		{
		    Quest questToShow = mQuestsToShow[0];
		    mQuestsToShow.RemoveAt( 0 );
		    mQuestPanel.Init(questToShow, () =>
		    {
					ActivateShowButton();
					ShowNextQuest();
			});

		}
	}
	
    public void CheatShowNextQuest()
	{
		StartCoroutine(DelayedShowQuest());
	}

    IEnumerator DelayedShowQuest() {
        yield return new WaitForSeconds(2.0f);
        Quest questToShow = new Quest();
        mQuestPanel.Init(questToShow, () =>
        {
            ActivateShowButton();
            ShowNextQuest();
        });
    }

	public void ActivateShowButton()
	{
		mRayCaster.enabled = true;
	}

	private void SetSliderIndex( bool isLK )
	{
		// LK cases use one slider per LK chapter, so LK chapter 2 uses index 1; normal cases use
		// the first slider.
		mSliderIndex = isLK ? CaseProgressionUtils.LKChapter - 1 : 0;
	}

	private void ActivatePanel( bool isLK )
	{
		mActivePanel = isLK ? mLKPanel : mNormalPanel;
		mNormalShowButton.SetActive( !isLK );
		mLKShowButton.SetActive( isLK );
	}

	private void SetupProgressBar()
	{
		// Both ends are clamped to 0..1, which keeps a start value lowered by padding within the
		// slider's range.
		mCurrentProgressionValue = Mathf.Clamp(Presenter.GetCurrentProgression(), 0f, 1f);
		mNextProgressionValue = Mathf.Clamp(Presenter.GetNextProgression(), 0f, 1f);

		if ( mCurrentProgressionValue == 0f && mNextProgressionValue == 0f )
		{
			mActivePanel.SliderFilling[ mSliderIndex ].enabled = false;
		}

		//Set the progression to the right value
		mActivePanel.CompletionSliders[mSliderIndex].value = mCurrentProgressionValue;
	}

	private void SetTexts()
	{
		//Set the title
		mActivePanel.Title.text = string.Format("{0} - {1}", Presenter.GetCurrentCaseName(), CaseProgressionUtils.GetCurrentCaseChapter().ToString());

		//Set the xp gain
		mActivePanel.XpGainText.text = string.Format("+{0} {1}",Presenter.GetBaseXpGain(),LocalizationManager.GetLocal("GUI_SCORESCREEN_XP"));

		// The percentage is rounded up and kept within 0 to 100; for example, a value of 0.423
		// shows 43%.
		mActivePanel.CompletionPercentage[mSliderIndex].text = string.Format( "{0}%", Mathf.Clamp( Mathf.CeilToInt( mActivePanel.CompletionSliders[ mSliderIndex ].value * 100f ), 0, 100 ) );
	}

	/// <summary>
	/// The current chapter's slider is tinted yellow and keeps the value SetupProgressBar gives it.
	/// Earlier chapters show full at 100%, and later ones show empty at 0% with their filling
	/// hidden.
	/// </summary>
	private void SetupLKSliders()
	{
		mActivePanel.SliderBackground[mSliderIndex].color = Color.yellow;
		for ( int i = 0; i < mActivePanel.CompletionSliders.Count; i++ )
		{
			if ( i < mSliderIndex )
			{
				mActivePanel.CompletionSliders[ i ].value = 1f;
				mActivePanel.CompletionPercentage[ i ].text = string.Format( "{0}%", "100" );
			}
			else if ( i > mSliderIndex )
			{
				mActivePanel.CompletionSliders[ i ].value = 0f;
				mActivePanel.SliderFilling[ i ].enabled = false;
				mActivePanel.CompletionPercentage[ i ].text = string.Format( "{0}%", "0" );
			}
		}
	}

	/// <summary>
	/// Poses the show clip at its last frame with Sample, so the panel appears fully open without
	/// playing the animation or its sound.
	/// </summary>
	private void ShowWithoutAnim()
	{
		//Set the parrent active
		mActivePanel.ParentObject.SetActive( true );
		mAnimation[ ShowAnimName ].time = mAnimation[ ShowAnimName ].length;
		mAnimation[ ShowAnimName ].enabled = true;
		mAnimation.Sample();
	}

	public void Show()
	{
		mIsHiding = false;
		// A locked panel is already on screen, so the show animation is skipped and the reward
		// step starts directly.
		if ( mIsLocked )
		{
			OnShowAnimEnd();
		}
		else
		{
			//Set the parrent active
			mActivePanel.ParentObject.SetActive( true );
			mAnimation[ ShowAnimName ].time = 0;
			mAnimation[ ShowAnimName ].speed = 1;
			mAnimation.Play( ShowAnimName );
			MasterAudio.PlaySound( "Open_Window" );
			ActivateShowButton();
		}
	}

	#endregion Public Methods

	#region Private Methods

	/// <summary>
	/// The lock button is disabled before Hide runs; Hide turns it back on only when the panel is
	/// locked and so stays up.
	/// </summary>
	private IEnumerator DelayedHide()
	{
		yield return new WaitForSeconds( mHideDelay );
		mActivePanel.LockButton.interactable = false;
		Hide();
	}

	private void Hide()
	{
		if ( mIsLocked )
		{
			NotifyHideAnimEnd();
			mActivePanel.LockButton.interactable = true;
			return;
		}

		mIsHiding = true;
		// Starting at the clip's end with speed -1 runs the show animation backward to close the
		// panel.
		mAnimation[ ShowAnimName ].time = mAnimation[ ShowAnimName ].length;
		mAnimation[ ShowAnimName ].speed = -1;
		mAnimation.Play( ShowAnimName );

		MasterAudio.PlaySound( "Open_Window" );
	}

	/// <summary>
	/// A locked panel stays active and only an unlocked one is turned off, but listeners are
	/// notified in both cases.
	/// </summary>
	private void NotifyHideAnimEnd()
	{
		//Set the parent inactive
		if ( !mIsLocked )
		{
			mActivePanel.ParentObject.SetActive( false );
		}

		if ( OnHideAnimEndEvent != null )
		{
			OnHideAnimEndEvent();
			OnHideAnimEndEvent = null;
		}
	}

	#region Progression Feedback Management

	private void StartProgressionFeedback()
	{
		StartCoroutine( ProgressionFeedbackInProgress() );
	}

	/// <summary>
	/// Eases the current slider from the start value to the end value over ProgressAnimationTime
	/// with EaseInOutQuad, updating the rounded-up percentage each frame. For example, going from
	/// 0.5 to 0.6 moves the text from 50% to 60%. XP is granted after the loop; cash is granted
	/// later in OnRewardAnimEnd.
	/// </summary>
	private IEnumerator ProgressionFeedbackInProgress()
	{
		int currentValue = 0;
		float time = 0f;
		bool isCompleteAnimPlaying = false;

		yield return new WaitForSeconds( ProgressAnimationDelay );

		MasterAudio.PlaySound( "Progression_Popup" );
		mIsRewardAnimPlaying = true;

		while ( time <= ProgressAnimationTime )
		{
			time += Time.deltaTime;

			mActivePanel.CompletionSliders[ mSliderIndex ].value = Equations.ChangeFloat( time, mCurrentProgressionValue, ( mNextProgressionValue - mCurrentProgressionValue ), ProgressAnimationTime, Ease.EaseInOutQuad );
			currentValue = Mathf.Clamp( Mathf.CeilToInt( mActivePanel.CompletionSliders[ mSliderIndex ].value * 100f ), 0, 100 );
			mActivePanel.CompletionPercentage[ mSliderIndex ].text = string.Format( "{0}%", currentValue );

			yield return new WaitForEndOfFrame();

			//play the complete/endChapter anim
			if ( !isCompleteAnimPlaying && mNextProgressionValue >= 1f && time >= 0.5f )
			{
				// The completion animation and sound start only when the fill ends at the full bar
				// and half a second has passed. The flag keeps them from starting more than once.
				isCompleteAnimPlaying = true;
				PlayEndChapterAnim();
				MasterAudio.PlaySound( "Progression_Popup_Complete" );
			}
		}

		Presenter.GiveXpReward();
	}
	#endregion

	/// <summary>
	/// Only chapters 1 and 2 change the normal panel's complete image; other chapters keep the
	/// sprite it already has.
	/// </summary>
	private void SetCompleteIcon()
	{
		if ( CaseProgressionUtils.CurrentChapter == 1 )
		{
			mNormalPanel.CompleteImage.sprite = mChapter1EndIcon.sprite;
		}
		else if ( CaseProgressionUtils.CurrentChapter == 2 )
		{
			mNormalPanel.CompleteImage.sprite = mChapter2EndIcon.sprite;
		}
	}

	/// <summary>
	/// Chapter 3 plays the complete animation on either panel. Other chapters play the
	/// end-of-chapter animation only for normal cases.
	/// </summary>
	private void PlayEndChapterAnim()
	{
		if ( CaseProgressionUtils.CurrentChapter == 3 )
		{
			mActivePanel.CompleteIcon.GetComponent<Animation>().Play( CompleteAnimName );
		}
		else if (!CaseProgressionUtils.IsLKCase)
		{
			mActivePanel.CompleteIcon.GetComponent<Animation>().Play( EndChapterAnimName );
		}
	}

	#endregion Private Methods

	#region Event listener

	/// <summary>
	/// Toggles the lock unless the panel is hiding. Then, unless the reward is still running, it
	/// calls StopCoroutine for DelayedHide and restarts it with NormalHideDelay when the panel is
	/// now unlocked and not hiding. Locking does not restart it.
	/// </summary>
	public void OnLockPressed()
	{
		if ( !mIsHiding )
		{
			mIsLocked = !mIsLocked;
			mActivePanel.LockedIcon.gameObject.SetActive( mIsLocked );
			mActivePanel.UnlockedIcon.gameObject.SetActive( !mIsLocked );

			MasterAudio.PlaySound( "ButtonClickSound" );

			//Update locked state
			TaldavexSingleton.Context.CurrentUser.Get().IsCaseProgressPanelLocked.Value = mIsLocked;
		}

		if ( mIsRewardAnimPlaying )
		{
			return;
		}

		//Stop the hide coroutine
		StopCoroutine( "DelayedHide" );

		//ReActivate the hide delay if The panel is shown from "lock" to "unlock"
		if ( !mIsLocked && !mIsHiding )
		{
			mHideDelay = NormalHideDelay;
			StartCoroutine( "DelayedHide" );
		}
	}

	/// <summary>
	/// Reloads the progress type before showing, so the reward step in OnShowAnimEnd runs only if a
	/// type is stored again. The panel then hides after LongHideDelay.
	/// </summary>
	public void OnShowPressed()
	{
		Presenter.UpdateProgressType();
		Show();
		mHideDelay = LongHideDelay;
		StartCoroutine( "DelayedHide" );
	}

	public void OnShowAnimEnd()
	{
		if ( mIsHiding )
		{
			return;
		}

		if ( Presenter.ProgressType != CaseProgressType.None )
		{
			if ( CaseProgressionUtils.IsLKCase )
			{
				mAnimation.Play( ShowLKRewardAnimName );
			}
			else
			{
				mAnimation.Play( ShowRewardAnimName );
			}

			StartProgressionFeedback();
		}
	}

	public void OnHideAnimEnd()
	{
		if ( !mIsHiding )
		{
			return;
		}

		NotifyHideAnimEnd();
	}

	/// <summary>
	/// If cash is not yet learned, the reward animation is cut short, the XP reward object is
	/// hidden and the end-of-reward step runs at once.
	/// </summary>
	public void ValidateCashLearned()
	{
		if ( !mIsCashLearned )
		{
			mAnimation.Stop();
			mActivePanel.mXpReward.SetActive(false);
			OnRewardAnimEnd();
		}
	}

	public void SetTextForCash()
	{
		// Reuses the XP text field to show the cash amount, for example "+50".
		mActivePanel.XpGainText.text = string.Format( "+{0}", Presenter.GetCashGain() );
	}

	/// <summary>
	/// Starts hiding with QuickHideDelay, tries to pay cash, and clears the reward flag so lock
	/// presses can schedule hiding again.
	/// </summary>
	public void OnRewardAnimEnd()
	{
		mHideDelay = QuickHideDelay;
		StartCoroutine( DelayedHide() );

		Presenter.GiveCashReward();

		mIsRewardAnimPlaying = false;
	}
	#endregion
}

#region Data Class

/// <summary>
/// The widget set for one panel. The other lists are read at the same indices as CompletionSliders,
/// so they need at least as many entries.
/// </summary>
[Serializable]
public class ProgressPanel
{
	//Global
	public GameObject ParentObject; //Used to turn off and on the panel when certains kickIn
	//Progress
	public List<Slider>  CompletionSliders; //The sliders on the panel
	public List<Text>    CompletionPercentage; //The text on the panel that corresponds to the completion percetnage
	public List<Image>   SliderBackground; //The background of the slider
	public List<Image>   SliderFilling; //The slider's filling
	public GameObject CompleteIcon; //The previous chapter icon must be disabled
	public Image CompleteImage; //The previous chapter icon to show the end chapter animation
	//Text
	public Text          Title; //The title
	public Text          XpGainText; //The Xp gain on the chapter
	//Animation management
	public Button        LockButton; //The button that keep the progress panel from moving across the screen
	public Image         LockedIcon; //The sprite showed if the panel is locked
	public Image         UnlockedIcon; //The sprite showed if the panel is uunlocked
	public GameObject	mXpReward;
}
#endregion
}
