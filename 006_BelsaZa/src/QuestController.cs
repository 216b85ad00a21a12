using UnityEngine;
using System;
using System.Collections.Generic;
using CoreEngine;

public class QuestController : PersistentRAIISingleton<QuestController>
{
    #region CONSTANTS
    public enum QuestAction : int
    {
        CollectClue,
        PlayTask,
        PlayCrimeScene,
        PlaySwap,
        PlayTimeAttack,
        PlayTimeWall,
        PlayMinigame,
        PlayDialog,
        EarnXP,
        EarnCoins,
        EarnCash, //Money in game
        EarnStars, //Game stars
        /// <summary>
        /// Reach events replace the progress instead of adding to it.
        /// </summary>
        ReachHoScore,    //Does not accumulate with subsequent HO completions
        UseHint,
        None
    }

	/// <summary>
	/// Starting quests, shuffles and the panel all assume exactly this many active quests.
	/// </summary>
	private const int MaxActiveQuest = 2;

    private const string CashRewardID = "Cash";

    private const string ActiveQuestNotStartedId = "NO_QUEST_STARTED";
    private const string ActiveQuestNotStartedLocalId = "QUEST_NOTIFICATION_ACTIVE_NOT_STARTED";

    private const string ActiveQuestNoProgressId = "QUEST_NO_PROGRESS_{0}DAYS";
    private const string ActiveQuestNoProgressLocalId = "QUEST_NOTIFICATION_NO_PROGRESS_{0}_DAYS";
	#endregion
	
	#region MEMBERS
	/// <summary>
	/// Value of the total of quests apparitions rates added together. Expected to be 100.
	/// </summary>
	private int mTotalQuestRate = 100;
	
	/// <summary>
	/// All possible quest templates.
	/// </summary>
	private List<QuestItem.Quest> mQuestTemplateList = new List<QuestItem.Quest>();

	/// <summary>
	/// All current active quests that the player has.
	/// </summary>
	private List<QuestItem.Quest> mActiveQuest = new List<QuestItem.Quest>();

    /// <summary>
	/// Lock to know if the system is initialized.
	/// </summary>
	/// <description>
	/// Should call Init first before doing anything. If not initialized, each call will be empty
	/// </description>
	bool mIsInitiated = false;
	#endregion

	#region PROPERTIES
	public static List<QuestItem.Quest> ActiveQuest
	{
		get{return Instance.mActiveQuest;}
	}
	#endregion

	#region PUBLIC
	/// <summary>
	/// Inits the quest system.
	/// </summary>
	public static void Init() 
	{
        // The quest system stays off, and every event call is ignored, until the tactical booster
        // step is learned.
        if (!FTUEUtils.FTUEData.TacticalBoosterLearned.Value)
            return;

		if(Instance.mIsInitiated)
			return;

		Instance.mIsInitiated = true;

		//Fill both list
		Instance.FillQuestTemplateList();
		Instance.FillActiveQuestList();

		//Save the initial state
		Save();
	}

    private void FillQuestTemplateList()
	{
        QuestItem quests = SwrveConfig.Get<QuestItem>();

        List<QuestItem.Quest> questList = quests.GetAllInstance().ConvertAll<QuestItem.Quest>(z => (QuestItem.Quest)z);

        int totalRate = 0;
        foreach (QuestItem.Quest q in questList) 
        {
            mQuestTemplateList.Add(q);

            //Update the total spawnRate. Used for quest picking rng
            totalRate += q.mSpawnRate;
        }

		//We print out a warning if the quest rates do not add up to the expected total, then use the real total
		if(totalRate != mTotalQuestRate)
		{
			Debug.LogWarning("Quests apparition rate total is currently at [" + totalRate + "]. Total must be exactly [" + mTotalQuestRate + "].");
			// Random picking uses the real total, so rates summing to 80 draw from 0 to 79.
			mTotalQuestRate = totalRate;
		}
	}

	private void FillActiveQuestList()
	{
		//Get current active quest data
		mActiveQuest = TaldavexSingleton.Context.CurrentUser.Get().GetQuestData().LoadActiveQuestList();
		//If there are no active quests, add 2

		if(mActiveQuest.Count == 0)
		{
			// With no saved quests the first templates are used, so the template list needs at
			// least two entries.
			AddFirstQuests();
		}

		// Progress and completion callbacks are attached to loaded quests here; replacements get
		// theirs in ReplaceQuest.
		foreach(QuestItem.Quest q in mActiveQuest)
		{
			q.OnQuestProgress += OnQuestProgress;
			q.OnQuestCompleted += OnQuestComplete;
        }
	}

	/// <summary>
	/// Add the first 2 quests from the template list because the player is brand new and can't have random quest
	/// </summary>
	private void AddFirstQuests()
	{
		for(int i = 0; i < MaxActiveQuest; i++)
		{
			mActiveQuest.Add(mQuestTemplateList[i]);
		}
        ScheduleNotif(ActiveQuestNotStartedId, ActiveQuestNotStartedLocalId, 1);
    }
    #endregion

    #region PRIVATE
    private QuestItem.Quest GetNewQuest()
	{
		//We use random.range to take a range that has the same size as the quest pool (that should be 100 ATM)
		//We check for the apparition rate of each quest based on the rng range we have pick and return the quest
		int rangeToPick = UnityEngine.Random.Range(0,mTotalQuestRate);
		float rangeTop = 0;

		foreach(QuestItem.Quest q in mQuestTemplateList)
		{
			float newTop = rangeTop + q.mSpawnRate;

			if(rangeToPick < newTop && rangeToPick >= rangeTop)
			{
				//Check for already similar quest button
				if(!HasSimilarQuest(q) && ValidateQuest(q))
				{
					//Reset the progress and last seen values because this is a new quest
					q.Progress = 0;
					q.LastProgressSeen = 0;
					q.InCooldown = false;

                    // -1 is passed as the target for every newly picked quest.
                    q.SetTargetValue(-1);
					
					return q;
				}
                else
                {
                    //Try again
                    return GetNewQuest();
                }
			}

			//Do not forget to increment the rangeTop or else the 
			//condition will always be true if our index is > 0
			rangeTop += q.mSpawnRate;
		}

		//This should never be reach if everything went OK. 
		Debug.LogError("Could not find a quest");
		return null;
	}

	/// <summary>
	/// True : there is a quest cloned in the active quest list
	/// </summary>
	private bool HasSimilarQuest(QuestItem.Quest quest)
	{
		foreach(QuestItem.Quest q in mActiveQuest)
		{
			if(q.mQuestAction == quest.mQuestAction)
			{
				return true;
			}
		}
		return false;
	}

    private bool ValidateQuest(QuestItem.Quest quest)
    {
        //Cash is forbidden second pass
        if (!FTUEUtils.FTUEData.ResourceCashLearned.Value)
        {
			// Until cash is learned, quests rewarding cash or asking to earn it are rejected,
			// whatever their case.
			if(string.Compare(quest.mRewardType,CashRewardID,true) == 0 ||
				string.Compare(quest.mQuestAction,QuestController.QuestAction.EarnCash.ToString(),true) == 0)
            {
                return false;
            }
        }

        //EarnCoins dependant on the platform
        if(!TaldavexSingleton.Context.IsFacebook && !TaldavexSingleton.Context.IsGameCenter && string.Compare(quest.mQuestAction, QuestController.QuestAction.EarnCoins.ToString(),true) == 0)
        {
            return false;
        }

        return true;
    }

	/// <summary>
	/// Debug cycling: takes the next template after the current one, wrapping to the start,
	/// skipping any already active.
	/// </summary>
	public static QuestItem.Quest SetNextQuest(QuestItem.Quest currentQuest)
	{
		QuestItem.Quest newQuest = null;
		int i = 0;
		//We need to encounter the current quest in the template quest list
		for(i = 0; i < Instance.mQuestTemplateList.Count; i++)
		{
			if(Instance.mQuestTemplateList[i].mUID == currentQuest.mUID)
			{
				break;
			}
		}
		
		//We move to the next quest that is not the first or last in the template list
		i++;
		bool questFound = false;
		while(!questFound)
		{
			// Wrap to the first template when stepping past the end.
			if(i > Instance.mQuestTemplateList.Count-1)
			{
				i = 0;
			}
			
			newQuest = Instance.mQuestTemplateList[i];

			//We just have to pick a quest that is not in the active list
			int activeQuestValue = Instance.GetActiveQuestIndex(newQuest);
			if(activeQuestValue == -1)
			{
				questFound = true;
			}
			else
			{
				i++;
			}
		}

		//We reset the quest values to make sure all is good before saving
		newQuest.Progress = 0;
		newQuest.LastProgressSeen = 0;
		newQuest.InCooldown = false;
		newQuest.SetTargetValue(-1);

		//Changing the quest
		//Find the old quest index
		i = Instance.GetActiveQuestIndex(currentQuest);

		//Replacing the quest with a new one
		Instance.mActiveQuest[i] = newQuest;
		
		//Save the changes
		Save();
		return newQuest;
	}

	public static void Add25PercentProgress(QuestItem.Quest quest)
	{
		int questTargetAdd = quest.GetTargetValue();
		// A quarter of the target, at least 1; e.g. target 10 gives 2, target 3 gives 1.
		questTargetAdd /= 4;
		if(questTargetAdd < 1)
			questTargetAdd = 1;
		
		quest.AddProgress(questTargetAdd);
		
		//Save the changes
		Save();
	}

	public static void CooldownToZero(QuestItem.Quest quest)
	{
		// The cooldown end is set ten seconds ahead rather than to now.
		quest.CooldownEndTime = DateTime.Now.AddSeconds(10);
		
		//Save the changes
		Save();
	}

	public static void ShuffleQuest()
	{
		Instance.mActiveQuest.Clear();
		// Both picks run after the list is cleared, so the second avoids the first one's action.
		Instance.mActiveQuest.Add(Instance.GetNewQuest());
		Instance.mActiveQuest.Add(Instance.GetNewQuest());
		//Save our plate
		Save();
	}

	/// <summary>
	/// Sends the add event.
	/// </summary>
	public static void SendAddEvent(QuestAction action, int progress = 1) 
	{
		if(!Instance.mIsInitiated)
			return;

		foreach (QuestItem.Quest q in Instance.mActiveQuest)
		{
			// Actions are matched by name without case, and quests in cooldown get nothing.
			if(q.InCooldown == false && String.Compare(q.mQuestAction, action.ToString(), true) == 0)
			{
				q.AddProgress(progress);
				
				//Save the changes
				Save();
			}
		}
	}
	
	/// <summary>
	/// Sends the reach event.
	/// </summary>
	public static void SendReachEvent(QuestAction action, int value) 
	{
		if(!Instance.mIsInitiated)
			return;
		
		foreach (QuestItem.Quest q in Instance.mActiveQuest)
		{
			// Only a value above the current progress counts, so a lower score leaves the best one
			// kept.
			if(q.InCooldown == false && String.Compare(q.mQuestAction, action.ToString(), true) == 0 && value > q.Progress)
			{
				//We need to set the value to 0 because reach event doesn't accumulate
				q.ResetProgress();
				q.AddProgress(value);

				//Save the changes
				Save();
			}
		}
	}

	public static QuestItem.Quest GetQuest(string uid)
	{
		foreach (QuestItem.Quest q in Instance.mQuestTemplateList)
		{
			if(q.mUID == uid)
			{
				return q;
			}
		}
		return null;
	}

	public static void ForceQuestUpdate ()
	{
		if (!RAIISingleton.HasInstance) {
			return;
		}
		
		Instance.ForceQuestUpdateImpl ();
	}
	
	private void ForceQuestUpdateImpl ()
	{
		// A copy is iterated because ReplaceQuest writes into the active list.
		foreach (QuestItem.Quest quest in mActiveQuest.ToArray()) {
			if (quest.IsQuestCompleted ())
			{
				QuestItem.Quest newQuest = ReplaceQuest(quest.mUID);
				// The new quest records the completed one so the panel shows the change.
				newQuest.PreviouslyCompletedQuest = quest.mUID;
			}
		}
	}

	/// <summary>
	/// Save the list of active quests.
	/// </summary>
	public static void Save()
	{
		TaldavexSingleton.Context.CurrentUser.Get().GetQuestData().SaveActiveQuestList(Instance.mActiveQuest);
	}

	/// <summary>
	/// Determines whether this instance has new quest.
	/// </summary>
	public static bool HasNewQuest() 
	{
		foreach(QuestItem.Quest q in Instance.mActiveQuest)
		{
			if(q.InCooldown)
			{
				TimeSpan timeLeft = q.CooldownTimeLeft;
				if(timeLeft.TotalMilliseconds <= 0)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static List<QuestItem.Quest> GetQuestsWithProgressToShow ()
	{
		List<QuestItem.Quest> progress = new List<QuestItem.Quest>();
		foreach(QuestItem.Quest q in Instance.mActiveQuest)
		{
			//We need to show the current Progress
			//We use a specific progress value because we don't want to lose the temporary progress when it's not seen.
            if(q.Progress != q.LastProgressSeen)
			{
				progress.Add(q);
			}
		}
		return progress;
	}

	public static QuestItem.Quest ReplaceQuest(string uid)
    {
        QuestItem.Quest quest = null;
        foreach (QuestItem.Quest q in Instance.mActiveQuest)
        {
            if (q.mUID == uid)
            {
                quest = q;
            }
        }

        // A uid not among the active quests returns null and saves nothing.
        if (quest != null)
        {
			//Change the quest
			//Find the old quest index
			int index = Instance.GetActiveQuestIndex(quest);
			//Find a new quest
			QuestItem.Quest newQuest = Instance.GetNewQuest();
			if(newQuest != null)
				//Replacing the quest with a new one
				Instance.mActiveQuest[index] = newQuest;
			
			//Save the changes
			Save();

			//Replace callbacks in the new quest object
			quest.OnQuestProgress -= Instance.OnQuestProgress;
			quest.OnQuestCompleted -= Instance.OnQuestComplete;
			// A null pick from GetNewQuest reaches this line.
			newQuest.OnQuestProgress += Instance.OnQuestProgress;
			newQuest.OnQuestCompleted += Instance.OnQuestComplete;
			
			return newQuest;
		}
        return null;
    }

	private int GetActiveQuestIndex(QuestItem.Quest quest)
	{
		for(int i = 0; i < mActiveQuest.Count; i++)
		{	
			if(mActiveQuest[i].mUID == quest.mUID)
			{
				return i;
			}
		}
		return -1;
	}

	public static void TestQuestRedundancy()
	{
		// Debug check: two picks in a row over many rounds should never return the same quest.
		for(int i = 0; i < 10000;i++)
		{
			Instance.mActiveQuest.Clear();
			QuestItem.Quest firstQuest = Instance.GetNewQuest();
			Instance.mActiveQuest.Add(firstQuest);
			QuestItem.Quest secondQuest = Instance.GetNewQuest();
			if(firstQuest.mUID == secondQuest.mUID)
			{
				Debug.LogError("QUEST REDUNDANCY TEST FAILED AFTER "+ i+" ITERATION");
				return;
			}
		}
		Debug.Log("TEST PASSED WITH SUCCESS");
	}
    #endregion

    #region CALLBACKS
    private void OnQuestProgress()
    {
        // Any progress cancels the not-started reminder and restarts the 2 and 5 day no-progress
        // reminders.
        SystemNotification.StopNotificationById(ActiveQuestNotStartedId);

        ScheduleNotif(string.Format(ActiveQuestNoProgressId, 2), string.Format(ActiveQuestNoProgressLocalId, 2), 2);
        ScheduleNotif(string.Format(ActiveQuestNoProgressId, 5), string.Format(ActiveQuestNoProgressLocalId, 5), 5);
    }

    private void OnQuestComplete()
    {
        bool isAtLeastOneQuestWithProgess = false;
        foreach (var mActiveQuestItem in mActiveQuest)
        {
            if (mActiveQuestItem.InCooldown == false && mActiveQuestItem.Progress > 0)
                isAtLeastOneQuestWithProgess = true;
        }

        // With no active quest showing progress, the no-progress reminders give way to the
        // not-started reminder.
        if(!isAtLeastOneQuestWithProgess)
        {
            SystemNotification.StopNotificationById(string.Format(ActiveQuestNoProgressId, 2));
            SystemNotification.StopNotificationById(string.Format(ActiveQuestNoProgressId, 5));


            ScheduleNotif(ActiveQuestNotStartedId, ActiveQuestNotStartedLocalId, 1);
        }
    }
    #endregion

    #region NOTIFICATION
    private void ScheduleNotif(string id, string local, int days)
    {
        //Cancel pending notification if they were already sent
        SystemNotification.StopNotificationById(id);

        DateTime scheduleTime = TaldavexSingleton.CurrentTime.AddDays(days);
        // Reminders fire at 18:00 local on the target day; e.g. one day from 09:00 waits 33 hours.
        scheduleTime = new DateTime(scheduleTime.Year, scheduleTime.Month, scheduleTime.Day, 18, 0, 0);

        double secondsToWait = (scheduleTime - TaldavexSingleton.CurrentTime).TotalSeconds;
        SystemNotification.Notification notif = new SystemNotification.Notification(secondsToWait
                                                , local
                                                , false
                                                , id
                                                , true
                                                , NotificationType.Quest
                                                , true);

        SystemNotification.ScheduleSingleNotification(notif);
    }
    #endregion
}
