namespace BelsaZa
{
    using CoreEngine.BundleManager;
    using CoreEngine.TimeTracker;
    using DarkTonic.MasterAudio;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// View for happy hour screens.
    /// </summary>
    [GUI(typeof(HappyHourScreenPresenter))]
    public class HappyHourScreenView : GUIBaseView, IHappyHourScreenView
    {
        /// <summary>
        /// The name of the popup sound for happy hour screens.
        /// </summary>
        private const string PopupSoundName = "Task_Complete";

        #region Inspector
        /// <summary>
        /// The reference of text time left in UI.
        /// </summary>
        [SerializeField]
        private Text mTimeLeft;

        /// <summary>
        /// Text of the Event description.
        /// </summary>
        [SerializeField]
        private Text mEventDesc;

        /// <summary>
        /// The progress bar.
        /// </summary>
        [SerializeField]
        private Image mProgressBar;

        /// <summary>
        /// Event handler script handling the icon switching for the window poster.
        /// </summary>
        [SerializeField]
        private HappyHourEventHandler mEventHandlerScript;

        /// <summary>
        /// The countdown script.
        /// </summary>
        [SerializeField]
        private TimerUpdater mTimerUpdater;
        #endregion

        /// <summary>
        /// Gets the presenter tied to this view.
        /// </summary>
        private HappyHourScreenPresenter Presenter
        {
            get { return this.mPresenter as HappyHourScreenPresenter; }
        }

        #region Action
        /// <summary>
        /// Shares the HH on facebook.
        /// </summary>
        public void ShareOnFacebook()
        {
            // The model closes the screen once the share is under way.
            this.Presenter.ShareOnFacebook(this.Close);
        }
        #endregion

        /// <summary>
        /// Sets the texts on the screen, based on current HH details.
        /// </summary>
        public void SetTexts()
        {
            HappyHoursConfig happyHourConfig = SwrveConfig.Get<HappyHoursConfig>();
            HappyHoursConfig.HappyHoursItem happyHourItem = happyHourConfig.GetCurrentHappyHours();
            if (this.mEventHandlerScript != null)
            {
                // The icon handler is optional in the inspector.
                this.mEventHandlerScript.SetIcon(happyHourItem.Type, happyHourItem.Modifier);
            }

            // Both the countdown and the progress bar start from the same time-left value.
            float timeLeft = (float)happyHourConfig.TimeLeft.TotalSeconds;
            this.mTimerUpdater.SetAndStart(timeLeft);

            float timeTotal = System.Convert.ToSingle((happyHourItem.EndDate - happyHourItem.StartDate).TotalSeconds);
            // Fraction of the event still remaining; 30 minutes left of 60 gives 0.5. A
            // zero-length event divides by zero.
            this.mProgressBar.fillAmount = timeLeft / timeTotal;

            this.mEventDesc.text = happyHourConfig.GetHappyHourText();
        }

        /// <summary>
        /// Plays the popup sound.
        /// </summary>
        public void PlayPopupSound()
        {
            MasterAudio.PlaySoundAndForget(HappyHourScreenView.PopupSoundName);
        }

        /// <summary>
        /// Closes this screen.
        /// </summary>
        public void Close()
        {
            this.CloseGui();
        }
    }
}
