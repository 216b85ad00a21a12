using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

/// <summary>
/// Countdown to the next energy gain.
/// </summary>
public class EnergyGainCountdown : MonoBehaviour
{
    [SerializeField] private BelsaZa.ResourcesView mView;

    private Stopwatch mTimer;
    private Text mLabel;

    private void Start()
    {
        mTimer = new Stopwatch();
        mTimer.Start();
        mLabel = gameObject.GetComponent<Text>();
        UpdateLabel();
    }

    private void Update()
    {
        if (ASecondWentBy())
        {
            UpdateLabel();
        }
    }

    /// <summary>
    /// Returns TRUE when a second has passed since the last call; if so, resets
    /// the timer to start the countdown again.
    /// </summary>
    private bool ASecondWentBy()
    {
        if (mTimer.ElapsedMilliseconds < 1000)
        {
            return false;
        }

        // Restarts from zero, so the time past 1000 ms is dropped and ticks can drift slightly
        // later than one per second.
        mTimer.Reset();
        mTimer.Start();
        return true;
    }

    private void UpdateLabel()
    {
        float timeLeft = (float)mView.GetSecondsLeftToEnergyGain();
        // Formats the time as minutes and padded seconds. For example, 125.7 s becomes "2:05".
        mLabel.text = Mathf.FloorToInt(timeLeft / 60) + ":" + Mathf.FloorToInt(timeLeft % 60).ToString("00");
    }
}
