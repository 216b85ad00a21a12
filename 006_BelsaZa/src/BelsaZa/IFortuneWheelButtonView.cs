/*
 * View contract for the fortune wheel button, which runs a timer from a start time over a duration
 * and reports IsTimerDone.
 */
using System;
using System.Timers;

namespace BelsaZa
{
    public interface IFortuneWheelButtonView : IGUIView
    {
        bool IsTimerDone { get; }

        void StartTimer (DateTime startTime, TimeSpan duration);

        void ShowTimer ();

        void Init (bool showTimer);

        void ActivateCheats ();
    }
}
