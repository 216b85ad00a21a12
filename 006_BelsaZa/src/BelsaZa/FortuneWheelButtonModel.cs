using System;
using DexterUtils;

namespace BelsaZa
{
    /// <summary>
    /// Model for the world map's fortune wheel button. The free spin comes back
    /// WorldmapWheelDelayInHours after the last free one, whose time the save keeps; a press before
    /// that opens the paid (mega) wheel, which gives its prize only once bought.
    /// </summary>
    public sealed class FortuneWheelButtonModel : IFortuneWheelButtonModel
    {
        private IFortuneWheelTutorialSceneController mTutorialController;
        private Action mOnWheelCloseCompleted = () => { };

        public FortuneWheelButtonModel(IFortuneWheelTutorialSceneController tutorialController)
        {
            mTutorialController = tutorialController;
        }

        /// <summary>
        /// Nothing here resets the wheel, so the event is never raised.
        /// </summary>
        public event Action OnWheelReset;

        public DateTime LastPressTime
        {
            get { return CountdownTimer.GetDateTimeFromTimestamp(TaldavexSingleton.Context.CurrentUser.Get().WorldmapFortuneWheelLastUseTime.Get()); }
        }

        public TimeSpan DelayBetweenUses
        {
            get
            {
                // The same delay as FortuneWheelConfig.WorldmapSecondsBeforeFreeSpin, with its debug
                // toggle.
                return CheatMenu.ToggleVal("reduceWheelDelay") ? TimeSpan.FromSeconds(30) : TimeSpan.FromHours(SwrveConfig.Get<FortuneWheelConfig>().WorldmapWheelDelayInHours);
            }
        }

        public bool GetShowTimer()
        {
            return SwrveConfig.Get<FortuneWheelConfig>().ShowTimer;
        }

        public void ResetFortuneWheelLastUseTime()
        {
            TaldavexSingleton.Context.CurrentUser.Get().WorldmapFortuneWheelLastUseTime.Set(CountdownTimer.GetTimestamp(CountdownTimer.GetCurrentTime()));
        }

        public void ShowFortuneWheel(bool isFreeWheel, Action onCloseCompleted)
        {
            mOnWheelCloseCompleted += onCloseCompleted;
            // A free wheel draws and gives its prize as it is made; the mega wheel waits for its
            // purchase.
            FortuneWheelModel wheel = new FortuneWheelModel(false, mTutorialController, !isFreeWheel);
            GUIManager.ShowUI<FortuneWheelView>(wheel, () =>
            {
                wheel.Dispose();
                mOnWheelCloseCompleted();
            }, true).Done();
        }

        public void UnegisterOnWheelCloseComplete(Action callback)
        {
            mOnWheelCloseCompleted -= callback;
        }

        public void Dispose()
        {
            mOnWheelCloseCompleted = () => { };
        }
    }
}
