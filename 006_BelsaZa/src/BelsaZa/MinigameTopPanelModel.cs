using System;
using CoreEngine;
using DarkTonic.MasterAudio;
using Minigames.KillStab;
using UnityEngine;

namespace BelsaZa
{
    /// <summary>
    /// Supplies the top panel's energy reward, which falls by one step for each StepLengthInSeconds
    /// of play. A bonus can double it.
    /// </summary>
    public sealed class MinigameTopPanelModel : IDisposable, IGUIModel, IMinigameTopPanelModel
    {
        private const float EnergyAnimLength = 0.5f;
        private const float DefaultStepLengthInSeconds = 3.0f;
        private const string RewardUpdateAnimationName = "MinigameRewardUpdate";
        private const string SimpleScaleAnimtionName = "SimpleScaleInOut";

        private int mStartingEnergyMultiplier;
        private float _stepLengthInSeconds;
        private float mCurrentTime;
        private int mMultiplier = 1;

        private GameObject _whiteSideFilter;
        private GameObject _blackSideFilter;

        public MinigameTopPanelModel()
        {
            // Set up for testing instead of when a minigame is launched.
        }

        public MinigameTopPanelModel(GameObject whiteSideFilter, GameObject blackSideFilter, bool displayTitle = true)
        {
            WhiteSideFilter = whiteSideFilter;
            BlackSideFilter = blackSideFilter;
            DisplayTitle = displayTitle;

            // A KillDialog task's configured reward replaces the economy default as the starting
            // multiplier. Zero means no reward was configured.
            int score = GetSyringeMinigameScore();
            //For most minigames we want the default (min) amount of multiplier to be different to the starting multiplier.
            //The 'default' or 0 for the Syringe Minigame is usually considered to be 10. '1' would be an embarrassing starting number of energy, so minimum is that starting number but makes user feel like they're not using their abilities.
            mStartingEnergyMultiplier = score == 0 ? SwrveConfig.Get<EconomyConfig>().MinigameEnergyMaxReward : score;
            if (Minigames.Internal.BaseMinigame.Instance is KillStabMinigame)
            {
                KillingBar killingBar = (Minigames.Internal.BaseMinigame.Instance as KillStabMinigame).MiniGame;
                // Once the kill bar bonus fires, every later CurrentStep value is doubled.
                killingBar.Bonus += () => { mMultiplier = 2; };
            }

            if (NavigationController.HasInstance)
            {
                if (NavigationController.CurrentTaskData is MinigameData)
                {
                    MinigameData.MinigameType minigameType = (MinigameData.MinigameType)(NavigationController.CurrentTaskData as MinigameData).Minigame.MinigameType;
                    TitleText = LocalizationManager.GetLocal($"MINIGAME_TITLE_{minigameType.ToString()}"); // Get title.
                }
                else
                {
                    TitleText = "Minigame"; // Fall back title.                
                }

                CurrentSide = NavigationController.CurrentTaskData != null ? NavigationController.CurrentTaskData.TaskSide : TaskData.Side.White;
            }
            else
            {
                // Fall back data when minigames are launched from the hub.
                TitleText = "Minigame";                
                CurrentSide = TaskData.Side.White;                
            }
        }

        public int CurrentStep
        {
            get
            {
                // The reward drops by one per elapsed step and never goes below 1 before the bonus
                // is applied. Example: a start of 10, a step of 3 s and 7.5 s elapsed give max(10
                // - 2, 1) = 8.
                return (Mathf.Max(mStartingEnergyMultiplier - (int)(mCurrentTime / StepLengthInSeconds), 1) * mMultiplier);
            }
        }

        public float EnergyAnimationLength
        {
            get { return EnergyAnimLength; }
        }

        public string RewardUpdateAnimName
        {
            get { return RewardUpdateAnimationName; }
        }

        public string SimpleScaleAnimName
        {
            get { return SimpleScaleAnimtionName; }
        }

        public float StepLengthInSeconds
        {
            get
            {
                // Cached after the first read. Zero or negative means not yet resolved, so a
                // preset value of 0 or less makes the preset be read again every time.
                if (_stepLengthInSeconds > 0f)
                {
                    return _stepLengthInSeconds;
                }

                MinigamePreset preset = Minigames.Internal.BaseMinigame.Instance.Preset;
                if (preset != null)
                {
                    _stepLengthInSeconds = preset.mStepLengthInSeconds;
                }
                else
                {
                    _stepLengthInSeconds = DefaultStepLengthInSeconds;
                }

                return _stepLengthInSeconds;
            }
        }

        public string TitleText { get; set; }

        /// <summary>
        /// This getter advances the panel's own clock by Time.deltaTime, so it must be read exactly
        /// once per frame. Extra reads speed up the reward decay.
        /// </summary>
        public float StepProgress
        {
            get
            {
                // Keep increasing the time in another timer so we don't mess with the 
                // actual minigame on time (some minigames callbacks start as timed events)
                mCurrentTime += Time.deltaTime;

                float actualTime = Mathf.Repeat(mCurrentTime, StepLengthInSeconds);
                // Once every step has elapsed, the bar stays at 0 instead of wrapping round.
                if ((int)(mCurrentTime / StepLengthInSeconds) >= mStartingEnergyMultiplier)
                {
                    return 0f;
                }

                // The bar falls from 1 to 0 within each step. Example: a 3 s step with 1 s into it
                // gives 0.667.
                return 1.0f - actualTime / StepLengthInSeconds;
            }
        }

        public GameObject WhiteSideFilter
        {
            get
            {
                return _whiteSideFilter;
            }

            set
            {
                _whiteSideFilter = value;
            }
        }

        public GameObject BlackSideFilter
        {
            get
            {
                return _blackSideFilter;
            }

            set
            {
                _blackSideFilter = value;            
            }
        }

        public TaskData.Side CurrentSide { get; set; }

        public bool DisplayTitle { get; set; }

        /// <summary>
        /// Gets the current task's minigame score defined in the blueprint
        /// </summary>
        /// <returns></returns>
        private int GetSyringeMinigameScore()
        {
            // Returns 0 when there is no navigation controller or no current task. The constructor
            // calls this before it checks NavigationController.HasInstance.
            TaskData currentTask = NavigationController.HasInstance ? NavigationController.CurrentTaskData : null;
            int score = 0;

            if (currentTask != null && currentTask.Type == TaskData.TaskType.KillDialog)
            {
                KillDialogData killDialogData = currentTask as KillDialogData;
                score = killDialogData.EnergyRewardAmount;
            }

            return score;
        }

        public void Dispose()
        {
            _whiteSideFilter = null;
            _blackSideFilter = null;
        }        
    }
}
