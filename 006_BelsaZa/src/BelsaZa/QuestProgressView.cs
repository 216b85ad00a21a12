/*
 * Shows one UI slot per serialized Quest entry and fills them when the view finishes opening,
 * since the presenter hooks OnOpenComplete to FillQuestInfo. Update then refreshes every slot's
 * progress bar each frame. When the cheat toggle is on, OnGUI draws a debug panel for the first
 * two slots. Each panel button calls a QuestController method that changes and saves the quest,
 * then re-inits that slot so it shows the new state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelsaZa
{
    /// <summary>
    /// Quest Progress view class.
    /// </summary>
    [GUI(typeof(QuestProgressPresenter))]
    public class QuestProgressView : GUIBaseView, IQuestProgressView
    {
        [UnityEngine.SerializeField]
        List<Quest> mQuestList = new List<Quest>();

        /// <summary>
        /// Static, so the toggle state is shared by every view instance and kept between openings;
        /// the CheatMenu toggle reads and writes it through the lambdas.
        /// </summary>
        public static bool mIsCheatActive = false;

        #region PROPERTIES
        private QuestProgressPresenter Presenter
        {
            get { return mPresenter as QuestProgressPresenter; }
        }
        #endregion  

        #region PUBLIC
        public void FillQuestInfo()
        {
            // Slot i gets active quest i, so there must be at least as many active quests as
            // serialized slots.
            List<QuestItem.Quest> quests = QuestController.ActiveQuest;

			//Loop through our quests and bind their data to the necessary fields
			int index = 0;
            foreach (var quest in mQuestList)
            {
				quest.Init(quests[index]);
                index++;
            }

            //CheatMenu
            CheatMenu.AddToggle("ToggleQuestCheat", "Toggle Quest Cheat", KeyCode.K, () => { return mIsCheatActive; }, (bool value) => { mIsCheatActive = value; });
        }

        private void UpdateProgressBar() 
        {
			foreach (var quest in mQuestList)
            {
				quest.UpdateProgressBar();
            }
		}
    
        void Update() 
        {
            UpdateProgressBar();
        }

        public void Close()
        {
            CloseGui();
        }

		void OnGUI()
		{
			// The panel assumes at least two slots. It draws nothing until both slots have been
			// given a quest by Init.
			if(!mIsCheatActive || mQuestList[0].QuestItem == null || mQuestList[1].QuestItem == null)
				return;
			
			GUILayout.BeginArea(new Rect(0,100,100,400));
			GUILayout.Label("Quest 1");
			if(GUILayout.Button("Cycle Quest", GUILayout.Height(50)))
			{
				// SetNextQuest walks the template list forward from the current quest, wrapping to
				// the start, and takes the first template that is not already active. It resets
				// that quest and swaps it into the active list.
				QuestItem.Quest newQuest = QuestController.SetNextQuest(mQuestList[0].QuestItem);
				mQuestList[0].Init(newQuest);
			}
			if(GUILayout.Button("Random Quest", GUILayout.Height(50)))
			{
				// ReplaceQuest draws a spawn-rate-weighted random quest whose action differs from
				// the active ones.
				QuestItem.Quest newQuest = QuestController.ReplaceQuest(mQuestList[0].QuestItem.mUID);
				mQuestList[0].Init(newQuest);
			}
			if(!mQuestList[0].QuestItem.InCooldown)
			{
				// Progress is added as a quarter of the target, rounded down with a minimum of
				// one: a target of 10 adds 2, and a target of 3 adds 1.
				if(GUILayout.Button("+25% progress", GUILayout.Height(50)))
				{
					QuestController.Add25PercentProgress(mQuestList[0].QuestItem);
					mQuestList[0].Init(mQuestList[0].QuestItem);
				}
			}
			else
			{
				if(GUILayout.Button("End CoolDown", GUILayout.Height(50)))
				{
					// This sets the cooldown to end ten seconds from now, so the slot's per-frame
					// update switches to a new quest shortly afterwards.
					QuestController.CooldownToZero(mQuestList[0].QuestItem);
					mQuestList[0].Init(mQuestList[0].QuestItem);
				}
			}
			
			GUILayout.Label("Quest 2");
			if(GUILayout.Button("Cycle Quest", GUILayout.Height(50)))
			{
				QuestItem.Quest newQuest = QuestController.SetNextQuest(mQuestList[1].QuestItem);
				mQuestList[1].Init(newQuest);
			}
			if(GUILayout.Button("Random Quest", GUILayout.Height(50)))
			{
				QuestItem.Quest newQuest = QuestController.ReplaceQuest(mQuestList[1].QuestItem.mUID);
				mQuestList[1].Init(newQuest);
			}
			if(!mQuestList[1].QuestItem.InCooldown)
			{
				if(GUILayout.Button("+25% progress", GUILayout.Height(50)))
				{
					QuestController.Add25PercentProgress(mQuestList[1].QuestItem);
					mQuestList[1].Init(mQuestList[1].QuestItem);
				}
			}
			else
			{
				if(GUILayout.Button("End CoolDown", GUILayout.Height(50)))
				{
					QuestController.CooldownToZero(mQuestList[1].QuestItem);
					mQuestList[1].Init(mQuestList[1].QuestItem);
				}
			}
			
			GUILayout.EndArea();

		}

        #endregion

        #region IQuestProgressView
        /// <summary>
        /// Forwards the interface event to the base view's OnOpenComplete, which is how the
        /// presenter subscribes.
        /// </summary>
        event System.Action IQuestProgressView.OnOpenComplete
        {
            add { OnOpenComplete += value; }
            remove { OnOpenComplete -= value; }
        }
        #endregion
    }
}
