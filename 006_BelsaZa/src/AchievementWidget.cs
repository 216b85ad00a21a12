/*
 * Binds one Achievement to a row of debug buttons and labels. Init stores the achievement, wires
 * the complete and reset buttons, and sets up the custom button only for count achievements. Each
 * button action changes the achievement and then calls Refresh to redraw the name and the shown
 * and completed flags. Dispose removes every listener and drops the reference, so Init must run
 * again before the widget is used.
 */
using TaldavexFramework;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public sealed class AchievementWidget : MonoBehaviour
{
	public void Init(Achievement achievement)
	{
		mAchievement = achievement;

		mCompleteButton.onClick.AddListener(() => Complete());
		mResetButton.onClick.AddListener(() => Reset());

		SetupCustomButton();
		Refresh();
	}

	public void Dispose()
	{
		mCompleteButton.onClick.RemoveAllListeners();
		mResetButton.onClick.RemoveAllListeners();
		mCustomButton.onClick.RemoveAllListeners();

		mAchievement = null;
	}

	public void Refresh()
	{
		mName.text = mAchievement.ToString();
		mShownLabel.SetActive(mAchievement.Shown);
		mCompletedLabel.SetActive(mAchievement.Completed);
	}

	/// <summary>
	/// Calls the achievement's own Reset and then also clears Shown and Completed directly, so both
	/// labels are hidden on the Refresh that follows.
	/// </summary>
	public void Reset()
	{
		mAchievement.Reset();
		mAchievement.Shown = false;
		mAchievement.Completed = false;
		Refresh();
	}

	private void Complete()
	{
		mAchievement.RestoreProgress(100f);
		Refresh();
	}

	/// <summary>
	/// Non-count achievements leave the custom button in its scene state. For a CountAchievement,
	/// each press adds one to the count and redraws.
	/// </summary>
	private void SetupCustomButton()
	{
		var countAch = mAchievement as CountAchievement;
		if (countAch != null)
		{
			mCustomButtonLabel.text = "+1";
			mCustomButton.onClick.AddListener(() => 
			{ 
				countAch.AddToCount(1);
				Refresh();
			});
			mCustomButton.gameObject.SetActive(true);
		}
	}

	[SerializeField]
	private Button mResetButton = null;

	[SerializeField]
	private Button mCompleteButton = null;

	[SerializeField]
	private Text mName = null;

	[SerializeField]
	private GameObject mShownLabel = null;

	[SerializeField]
	private GameObject mCompletedLabel = null;

	[SerializeField]
	private Button mCustomButton = null;

	[SerializeField]
	private Text mCustomButtonLabel = null;

	private Achievement mAchievement;
}
