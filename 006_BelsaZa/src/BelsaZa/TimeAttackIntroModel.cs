/*
 * Carries the time limit shown by the time-attack intro. When the intro ends, it runs the caller's
 * callback and pushes the limit to the scene controller's time label. The parameterless
 * constructor logs an alert and uses a limit of 30, with no callback and no controller.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
    public sealed class TimeAttackIntroModel : ITimeAttackIntroModel, IDisposable
    {
        /// <summary>
        /// Starts as a no-op so that += and the call in EndingIntro still work if the constructor
        /// received a null callback.
        /// </summary>
        private Action mOnIntroEnding = () => { };
        private HiddenObjectSceneController mController;
        public TimeAttackIntroModel()
        {
            TaldavexSingleton.Context.Logger.Alert("Currently using mock constructor for TimeAttackIntroModel.");
            TimeLimit = 30;
        }

        public TimeAttackIntroModel(float timeLimit, Action onIntroEnding, HiddenObjectSceneController controller)
        {
            TimeLimit = timeLimit;
            mOnIntroEnding += onIntroEnding;
            mController = controller;
        }
        
        public float TimeLimit
        {
            get; private set;
        }

        public void EndingIntro()
        {
            mOnIntroEnding();
        }

        public void UpdateTimer()
        {
            if (mController != null)
            {
                mController.SceneView.SetTimeLabel(TimeLimit, true);
            }
        }
        
        public void Dispose()
        {
            mController = null;
            mOnIntroEnding = null;
        }
    }
}
