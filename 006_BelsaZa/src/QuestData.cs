/*
 * Stores the active quests as a list of '*'-separated strings in a cached datum and rebuilds them
 * on load. Each string holds, in this order: UID, cooldown flag, cooldown end time, target,
 * progress, last progress seen, and previously completed quest. Loading fetches the template quest
 * by UID through QuestController.GetQuest and overwrites its state. Because of that, the templates
 * must already be filled before loading.
 */
using UnityEngine;
using System.Collections;
using Taldavex.Data;
using System;
using System.Collections.Generic;

public class QuestData : DataComponent
{
	private const char mSplitCharacter = '*';

    private Datum<List<string>> ActiveQuestList
    { 
        get
        { 
            if (!HasDatum("ActiveQuestList"))
            {
                // The datum is created on first access, with an empty list as its default.
                mDatums["ActiveQuestList"] = new CachedDatum<List<string>>(1,"ActiveQuestList",()=>{return new List<string>();},this);
            }
            return GetDatum<CachedDatum<List<string>>>("ActiveQuestList");
        }
    }

    public QuestData (IDictionary<string,object> json = null) : base(json)
	{
	}
	
	public void SaveActiveQuestList(List<QuestItem.Quest> list) 
	{
		List<string> questIDInCooldownList = new List<string>();
		foreach(QuestItem.Quest q in list)
		{
			string l = q.mUID + mSplitCharacter
					 + q.InCooldown.ToString()	 + mSplitCharacter
				     + q.CooldownEndTime.ToString() + mSplitCharacter
				     + q.GetTargetValue().ToString() + mSplitCharacter
				     + q.Progress.ToString() + mSplitCharacter
					 + q.LastProgressSeen.ToString() + mSplitCharacter
					 + q.PreviouslyCompletedQuest;

			questIDInCooldownList.Add(l);
		}
		
		ActiveQuestList.Set(questIDInCooldownList);
	}

	public List<QuestItem.Quest> LoadActiveQuestList() 
	{
		List<QuestItem.Quest> activeQuestList = new List<QuestItem.Quest>();

		List<string> activeQuestStringList = ActiveQuestList.Get();
		foreach(string l in activeQuestStringList)
		{
			string[] dataElements = l.Split(mSplitCharacter);
			// The returned object is the shared template instance itself, so the fields set below
			// change that template.
			QuestItem.Quest q = QuestController.GetQuest(dataElements[0]);
			q.InCooldown = bool.Parse(dataElements[1]);
			q.CooldownEndTime = DateTime.Parse(dataElements[2]);
			q.SetTargetValue(int.Parse(dataElements[3]));
			q.Progress = int.Parse(dataElements[4]);
            q.LastProgressSeen = int.Parse(dataElements[5]);
			// Entries with only six fields get an empty previously-completed value.
			if(dataElements.Length > 6)
				q.PreviouslyCompletedQuest = dataElements[6];
			else
				q.PreviouslyCompletedQuest = string.Empty;
			activeQuestList.Add(q);
		}

		return activeQuestList;
	}
}
