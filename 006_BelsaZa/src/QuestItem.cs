/*
 * Holds the configured quest definitions and tracks each quest's rolled target, progress and daily
 * cooldown. QuestItem keeps a serialized list of Quest entries, finds them by UID and creates an
 * empty one when a UID is missing. A Quest rolls its target on first request and collects progress
 * through AddProgress, which raises either a completion or a progress event. On completion it
 * enters a cooldown ending at the next midnight of TaldavexSingleton.CurrentTime. Shown progress
 * is recorded apart from actual progress, and recording it calls QuestController.Save.
 */
using System;
using System.Collections.Generic;
using CoreEngine;
using UnityEngine;

[SwrveClass("QuestItem")]
public sealed class QuestItem : SwrveConfig
{
	#region Variables & Enum & Const

	[Serializable]
	public class Quest : SwrveClassItem
	{
		#region Variables & Enum & Const
		[SwrveResourceAttribute("QuestAction"), ToolTip("From [QuestAction] column in [DailyChallenge_DefinitionDesDefis.xls].")]
		[SerializeField]
		public string mQuestAction = string.Empty;
		[SwrveResourceAttribute("LocaleID"), ToolTip("Usually QUEST_[QuestAction in UpperCase].")]
		[SerializeField]
		public string mLocaleID = string.Empty;
		[SwrveResourceAttribute("RewardType"), ToolTip("From [SwrveRewardType] column in [DailyChallenge_DefinitionDesDefis.xls].")]
		[SerializeField]
		public string mRewardType = string.Empty;
		[SwrveResourceAttribute("RewardAmount")]
		[SerializeField]
		public int mRewardAmount = 0;
		[SwrveResourceAttribute("MinValue"), ToolTip("Must be higher than 0.")]
		[SerializeField]
		public int mMinValue = 1;
		[SwrveResourceAttribute("MaxValue"), ToolTip("Must be equal or higher than MinValue.")]
		[SerializeField]
		public int mMaxValue = 1;
		[SwrveResourceAttribute("Scale"), ToolTip("Used to set the precision of the chosen value between MinValue and MaxValue (0 => value will not be scaled).")]
		[SerializeField]
		public int mScale = 0;
		[SwrveResourceAttribute("SpawnRate"), ToolTip("Probability/100 of spawning that quest. Total for all quests must be exactly 100.")]
		[SerializeField]
		public int mSpawnRate = 0;
		/// <summary>
		/// -1 marks a target not rolled yet; GetTargetValue replaces it on first call, and
		/// SetTargetValue can put back a stored value.
		/// </summary>
		private int mTargetValue = -1;

		private int mActualProgress = 0;
		private const int CooldownDurationHrs = 24;
		public DateTime CooldownEndTime;
		private string mPreviouslyCompletedQuest = string.Empty;
		#endregion

		#region Events
		public event Action OnQuestCompleted;
		public event Action OnQuestProgress;
		#endregion

		#region Properties

		public bool InCooldown { get; set; }

		public int Progress
		{
			get
			{
				return mActualProgress;
			}
			set
			{
				mActualProgress = value;
			}
		}
		/// <summary>
		/// Recomputed on every read by passing the raw amount and reward type through
		/// HappyHoursConfig.ApplyResourceModifier, so a modifier active at that moment is applied.
		/// </summary>
		public int RewardAmount
		{
			get
			{
				HappyHoursConfig lConfig = SwrveConfig.Get<HappyHoursConfig>();

				return lConfig.ApplyResourceModifier(mRewardAmount, mRewardType);
			}
		}
		public int LastProgressSeen { get; set; }

		public string PreviouslyCompletedQuest
		{
			get { return mPreviouslyCompletedQuest; }
			set { mPreviouslyCompletedQuest = value; }
		}
		#endregion

		#region Functions

		public int GetTargetValue()
		{
			if (mTargetValue == -1)
			{
				mTargetValue = UnityEngine.Random.Range(mMinValue, mMaxValue + 1);
				// Integer division rounds down to a multiple of Scale: Min 5, Max 23, Scale 10,
				// roll 17 gives 10, and a roll of 5 gives 0, which is then raised back to MinValue.
				if (mScale > 0)
				{
					mTargetValue = mTargetValue / mScale;
					mTargetValue = mTargetValue * mScale;
					mTargetValue = Mathf.Max(mTargetValue, mMinValue);
				}
			}

			return mTargetValue;
		}

		public void SetTargetValue(int value)
		{
			mTargetValue = value;
		}

		/// <summary>
		/// Compares against the stored target, so GetTargetValue or SetTargetValue must have set it
		/// first. Progress is clamped between 0 and the target: negative additions stop at zero and
		/// overshoot is dropped.
		/// </summary>
		public void AddProgress(int progress)
		{
			mActualProgress = Mathf.Clamp(mActualProgress + progress, 0, mTargetValue);

			if (mActualProgress >= mTargetValue)
			{
				InCooldown = true;
				// The cooldown ends at midnight after the current date, not a fixed span later;
				// finishing at 15:30 leaves 8.5 hours.
				CooldownEndTime = TaldavexSingleton.CurrentTime.Date.AddDays(1);
				if (OnQuestCompleted != null)
				{
					OnQuestCompleted();
				}
			}
			else
			{
				if (OnQuestProgress != null)
				{
					OnQuestProgress();
				}
			}
		}

		public void ResetProgress()
		{
			mActualProgress = 0;
		}

		/// <summary>
		/// Stores the progress the player has been shown, so a later comparison with Progress
		/// reveals new gains.
		/// </summary>
		public void ProgressShown()
		{
			LastProgressSeen = mActualProgress;
			QuestController.Save();
		}

		public TimeSpan CooldownTimeLeft
		{
			get
			{
				// Counts down only while the end date is after today's date; once the current date
				// reaches the end date the result is zero.
				if (InCooldown && CooldownEndTime.Date > TaldavexSingleton.CurrentTime.Date)
				{
					return CooldownEndTime - TaldavexSingleton.CurrentTime;
				}
				else
				{
					return new TimeSpan(0, 0, 0);
				}
			}
		}

		/// <summary>
		/// True only after the cooldown has run out and progress has reached the target, so a quest
		/// still cooling down reads as not completed.
		/// </summary>
		public bool IsQuestCompleted()
		{
			if (CooldownTimeLeft.TotalMilliseconds <= 0 && mActualProgress >= mTargetValue)
			{
				return true;
			}

			return false;
		}
		#endregion
	}
	#endregion

	#region Serialized

	[SerializeField]
	private List<Quest> mQuest = new List<Quest>();

	#endregion

	#region Function

	/// <summary>
	/// Returns the quest whose UID matches; otherwise appends a fresh Quest with default values,
	/// whose UID is not set here, and returns it.
	/// </summary>
	public override object GetInstance(string uid)
	{
		foreach (Quest lQuest in mQuest)
		{
			if (lQuest.mUID == uid)
			{
				return lQuest;
			}
		}

		Quest lNewQuest = new Quest();
		mQuest.Add(lNewQuest);
		return lNewQuest;
	}

	public override List<object> GetAllInstance()
	{
		return mQuest.ConvertAll<object>((Quest o) => { return o; });
	}
	#endregion
}
