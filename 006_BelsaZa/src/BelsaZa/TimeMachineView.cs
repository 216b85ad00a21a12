/*
 * Debug screen that shifts the game clock. It shows TaldavexSingleton.CurrentTime every frame and
 * lets the user type a target local date and time. On Set, it stores in
 * TaldavexSingleton.DebugOffset the seconds between that target and the current time, while Fast
 * plus adds a typed number of seconds to the existing offset. The target fields are static, so a
 * chosen target survives across instances of the screen until Reset clears them and Init refills
 * them from the machine clock.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    [GUI(typeof(TimeMachinePresenter))]
    public class TimeMachineView : GUIBaseView, ITimeMachineView
    {
        [SerializeField] private Text mPresent;
        [SerializeField] private Text mTarget;
        [SerializeField] private InputField mYear;
        [SerializeField] private InputField mMonth;
        [SerializeField] private InputField mDay;
        [SerializeField] private InputField mHour;
        [SerializeField] private InputField mMinute;
        [SerializeField] private InputField mSecond;
        [SerializeField] private InputField mFastSeconds;

        /// <summary>
        /// Null means not chosen yet; Init fills each null field from DateTime.Now.
        /// </summary>
        private static int? mSeconds;
        private static int? mMinutes;
        private static int? mHours;
        private static int? mDays;
        private static int? mMonths;
        private static int? mYears;

        private long mUtcTime;

        public TimeMachineView()
        {
        }

        TimeMachinePresenter Presenter { get { return mPresenter as TimeMachinePresenter; } }

        public void Start()
        {
            Init();
        }

        public void Update()
        {
            mPresent.text = TaldavexSingleton.CurrentTime.ToLocalTime().ToString("yyyy/MM/dd H:mm:ss");
        }

        void Init()
        {
            // DateTime.Now is local time, matching the local time that Update displays.
            DateTime curTime = DateTime.Now;
            mSeconds = mSeconds ?? curTime.Second;
            mMinutes = mMinutes ?? curTime.Minute;
            mHours = mHours ?? curTime.Hour;

            mDays = mDays ?? curTime.Day;
            mMonths = mMonths ?? curTime.Month;
            mYears = mYears ?? curTime.Year;

            mYear.text = mYears.Value.ToString();
            mMonth.text = mMonths.Value.ToString();
            mDay.text = mDays.Value.ToString();
            mHour.text = mHours.Value.ToString();
            mMinute.text = mMinutes.Value.ToString();
            mSecond.text = mSeconds.Value.ToString();
            var newTime = new DateTime(mYears.Value, mMonths.Value, mDays.Value, mHours.Value, mMinutes.Value,
                                       mSeconds.Value);
            mUtcTime = newTime.Ticks;
            mTarget.text = newTime.ToString("yyyy/MM/dd H:mm:ss");
        }

        public void OnFastPlusPressed()
        {
            // Double.Parse throws on text that is not a number, such as an empty field; typing 60
            // adds 60 to the current offset.
            TaldavexSingleton.DebugOffset = TaldavexSingleton.DebugOffset + Double.Parse(mFastSeconds.text);
        }

        public void OnSetPressed()
        {
            var newTime = new DateTime(mYears.Value, mMonths.Value, mDays.Value, mHours.Value, mMinutes.Value,
                                       mSeconds.Value);
            TaldavexSingleton.DebugOffset = 0;
            // The result replaces the previous offset; a target of 12:00:00 against a local
            // CurrentTime of 11:00:00 gives 3600.
            TaldavexSingleton.DebugOffset = newTime.Subtract(TaldavexSingleton.CurrentTime.ToLocalTime()).TotalSeconds;
        }

        public void OnResetPressed()
        {
            TaldavexSingleton.DebugOffset = 0d;
            mSeconds = null;
            mMinutes = null;
            mHours = null;
            mDays = null;
            mMonths = null;
            mYears = null;
            Init();
        }

        /// <summary>
        /// The changed text itself is ignored; all six fields are read again.
        /// </summary>
        public void OnChange(string val)
        {
            UpdateTarget();
        }

        public void OnClosePressed()
        {
            Presenter.Close();
        }

        /// <summary>
        /// Int32.Parse throws on empty or non-numeric text, and the DateTime constructor throws on
        /// an impossible date such as month 13 or 30 February. Fields parsed before the failure
        /// keep their new values.
        /// </summary>
        void UpdateTarget()
        {
            mYears = Int32.Parse(mYear.text);
            mMonths = Int32.Parse(mMonth.text);
            mDays = Int32.Parse(mDay.text);
            mHours = Int32.Parse(mHour.text);
            mMinutes = Int32.Parse(mMinute.text);
            mSeconds = Int32.Parse(mSecond.text);
            var newTime = new DateTime(mYears.Value, mMonths.Value, mDays.Value, mHours.Value, mMinutes.Value,
                                       mSeconds.Value);
            mUtcTime = newTime.Ticks;
            mTarget.text = newTime.ToString("yyyy/MM/dd H:mm:ss");
        }
    }
}
