/*
 * Adds a countdown to the connected tile. It refreshes an hours:minutes:seconds label about once a
 * second using a stopwatch, and tells the parent view when the cooldown end is reached.
 */
using BelsaZa;
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public class HelperItemCooldown : HelperItemConnectedState, IHelperItemState {
  [SerializeField] private Text mTime;
  private Stopwatch mTimer;
  private DateTime mCooldownEndTime = DateTime.Now;
  private const string TimeFormatPattern = "{0:00}:{1:00}:{2:00}";

  public override void Init(IHelperItemView parent, Helper helper) {
    base.Init(parent, helper);

    mTimer = new Stopwatch();
    mTimer.Start();
    // Wall-clock cooldown end; the remaining time is always measured against
    // TaldavexSingleton.CurrentTime, not the stopwatch.
    mCooldownEndTime = helper.CooldownEndTime;
    UpdateTimeLabel();
  }

  public override void Update() {
    base.Update();

    if(ASecondWentBy()) {
      UpdateTimeLabel();
    }
  }

  /// <summary>
  /// Restarts the stopwatch each time it passes one second, so it returns true at most once per
  /// second.
  /// </summary>
  private bool ASecondWentBy() {
    if(mTimer.ElapsedMilliseconds < 1000) {
      return false;
    }
    mTimer.Reset();
    mTimer.Start();
    return true;
  }

  private void UpdateTimeLabel() {
    TimeSpan remainingTime = mCooldownEndTime - TaldavexSingleton.CurrentTime;
    // At zero or less the stopwatch stops and the parent view is told.
    if(remainingTime.TotalSeconds <= TimeSpan.Zero.TotalSeconds) {
      mTimer.Stop();
      mParent.OnCooldownEnded();
    } else {
      mTime.text = FormattedTime(remainingTime);
    }
  }

  private string FormattedTime(TimeSpan span) {
    // Hours come from TotalHours, so they can exceed 23: 26 h 5 min 3 s shows as 26:05:03.
    return string.Format(TimeFormatPattern, (int)span.TotalHours, span.Minutes, span.Seconds);
  }
}
