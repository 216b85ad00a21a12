using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class GameSpentTime : MonoSingleton<GameSpentTime>
    {
        private float mSpentTime;
        private bool mPaused;

        /// <summary>
        /// gets the spent time of the current session in seconds
        /// </summary>
        public float SpentTime
        {
            get { return mSpentTime; }
        }

        private void Update()
        {
            if (!mPaused)
            {
                // Accumulates unscaled-by-pause frame time only while the app has focus.
                mSpentTime += Time.deltaTime;
            }
        }

        private void OnApplicationFocus(bool focusStatus)
        {
            // Losing focus pauses the counter and regaining it resumes, which overrides any manual
            // Pause call.
            Pause(!focusStatus);
        }

        /// <summary>
        /// Initializes the manager
        /// </summary>
        public void Init()
        {
            mSpentTime = 0.0f;
            mPaused = false;
        }

        /// <summary>
        /// Resets the spent time stat
        /// </summary>
        public void Reset()
        {
            // Clears the time only. The paused state is kept, unlike Init.
            mSpentTime = 0.0f;
        }

        /// <summary>
        /// Pauses the counter
        /// </summary>
        /// <param name="pauseStatus">if set to <c>true</c>, the counter will be paused</param>
        public void Pause(bool pauseStatus)
        {
            mPaused = pauseStatus;
        }
    }
}
