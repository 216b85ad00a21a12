/*
 * Model contract for the fortune wheel button. LastPressTime and DelayBetweenUses have the
 * DateTime and TimeSpan types that IFortuneWheelButtonView.StartTimer takes as start time and
 * duration, and GetShowTimer's bool fits the view's Init.
 */
using System;
using System.Timers;

namespace BelsaZa
{
    public interface IFortuneWheelButtonModel : IDisposable, IGUIModel
    {
        event Action OnWheelReset;

        DateTime LastPressTime { get; }

        TimeSpan DelayBetweenUses { get; }

        bool GetShowTimer ();

        void ResetFortuneWheelLastUseTime ();

        void ShowFortuneWheel (bool isFreeWheel, Action onCloseCompleted);

        void UnegisterOnWheelCloseComplete (Action callback);

    }
}
