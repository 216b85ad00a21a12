/*
 * Runs named countdown timers that fire a callback once their delay passes without a reset. Each
 * frame Update ticks every timer by Time.deltaTime and fires OnDelayEnd on finished ones, then
 * restarts each of them or drops it. Reset by name restarts the countdown and fires OnReset; Pause
 * also fires OnReset and holds back completion until Resume.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ActivityMonitor : MonoBehaviour {
    /// <summary>
    /// One countdown; mFullDelay keeps the starting value so Reset can restore it after
    /// mDelayBeforeCallback has been counted down.
    /// </summary>
    private class InactivityTimer {
        private float mDelayBeforeCallback;
        private float mFullDelay;
        public Action OnDelayEnd;
        public Action OnReset;
        public bool mRestartAtEnd;

        private bool mPause;

        public InactivityTimer (float delayBeforeCallback, Action onDelayEnd, Action onReset, bool restartAtEnd) {
            mDelayBeforeCallback = delayBeforeCallback;
            if (onDelayEnd == null && onReset == null) {
                Debug.LogWarning("Trying to create a monitor without callback. Monitor will be useless.");
                return;
            }
            OnDelayEnd = onDelayEnd;
            OnReset = onReset;
            mRestartAtEnd = restartAtEnd;
            mFullDelay = mDelayBeforeCallback;
        }

        public void Reset () {
            mDelayBeforeCallback = mFullDelay;
        }

        public bool IsDone () {
            // Pausing only blocks completion: Update keeps subtracting time while paused, so a
            // timer whose delay ran out during the pause completes on the first frame after
            // Resume.
            return mDelayBeforeCallback <= 0f && !mPause;
        }

        public void Pause () {
            mPause = true;
            if (OnReset != null)
                OnReset();
        }

        public void Resume () {
            mPause = false;
        }

        public void Update () {
            mDelayBeforeCallback -= Time.deltaTime;
        }
    }

    private Dictionary<string, InactivityTimer> mMonitors = new Dictionary<string, InactivityTimer>();
    private List<string> mToRemove = new List<string>();

    public void Update () {
        // Finished one-shot timers are only collected here and removed after the loop, since
        // changing the dictionary while enumerating it breaks the enumeration; OnDelayEnd runs
        // inside this loop, so it falls under the same rule.
        mToRemove.Clear();
        foreach (var monitor in mMonitors) {
            InactivityTimer timer = monitor.Value;
            timer.Update();
            
            if (timer.IsDone()) {
                if (timer.OnDelayEnd != null)
                    timer.OnDelayEnd();
                // A repeating timer restarts from its full delay and drops any overshoot, e.g. a 5
                // s delay ticked to -0.02 goes back to 5; this path does not fire OnReset.
                if (timer.mRestartAtEnd)
                    timer.Reset();
                else
                    mToRemove.Add(monitor.Key);
            }
        }

        for (int i = 0; i < mToRemove.Count; i++) {
            mMonitors.Remove(mToRemove[i]);
        }
    }

    /// <summary>
    /// Names are unique keys: adding with an existing name is ignored and the first timer keeps its
    /// settings.
    /// </summary>
    public void AddMonitor (string name, float delayBeforeCallback, Action onDelayEnd, Action onReset, bool restartAtEnd = true) {
        if (mMonitors.ContainsKey(name)) {
            Debug.Log("Monitor already exists.");
            return;
        }

        InactivityTimer monitor = new InactivityTimer(delayBeforeCallback, onDelayEnd, onReset, restartAtEnd);
        mMonitors.Add(name, monitor);
    }

    public void RemoveMonitor (string name) {
        if (mMonitors.ContainsKey(name))
            mMonitors.Remove(name);
    }

    public void ResetAll () {
        foreach (var monitor in mMonitors) {
            ResetMonitor(monitor.Value);
        }
    }

    public void Reset (string name) {
        InactivityTimer timer;
        if (mMonitors.TryGetValue(name, out timer)) {
            ResetMonitor(timer);
        }
    }

    private void ResetMonitor (InactivityTimer monitor) {
        monitor.Reset();
        if (monitor.OnReset != null)
            monitor.OnReset();
    }

    public void PauseMonitor (string name) {
        InactivityTimer timer;
        if (mMonitors.TryGetValue(name, out timer)) {
            timer.Pause();
        }
    }

    public void ResumeMonitor (string name) {
        InactivityTimer timer;
        if (mMonitors.TryGetValue(name, out timer)) {
            timer.Resume();
        }
    }
}
