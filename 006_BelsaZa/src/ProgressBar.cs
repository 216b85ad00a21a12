/*
 * Animates an integer counter and an Image fill from a starting value toward a target over a fixed
 * duration, advanced every frame by Update while transitions are allowed. SetTargetValue clamps
 * the target to the maximum unless surpassing is allowed, then either jumps there at once or
 * restarts the timed lerp through ProgressData.Reset. LoopTo makes the lerp run past the maximum
 * by the target amount, and Loop wraps the value back once the maximum is crossed. Every change
 * refreshes the fill, the count label and its color.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using AccessCSAPI;

/// <summary>
/// Update also runs in the editor, so the bar animates outside play mode as well.
/// </summary>
[ExecuteInEditMode]
public class ProgressBar : MonoBehaviour
{

    [SerializeField]
    private ProgressData mProgress;
    [SerializeField]
    private int mMaximum;
    [SerializeField]
    private bool mCanSurpassMaximum;
    [SerializeField]
    private CountLabel mLabelProperties;
    [SerializeField]
    private Image mFill;
    [SerializeField]
    private RectTransform mFullFill;
    private bool mIsLooping;
    private int mMinimum;

    public Action OnTargetReached;
    public Action OnLooping = delegate { };
    public Action OnFill = delegate { };

    private bool mTransitionUpdateAllowed = true;


    public bool TransitionUpdateAllowed
    {
        get { return mTransitionUpdateAllowed; }
        set
        {
            mTransitionUpdateAllowed = value;
        }
    }

    [Serializable]
    public class CountLabel
    {
        public Color Default;
        public Color UnderLowerTreshold;
        public Color OverMaximum;
        public Text Count;
        public int LowerTreshold;
        public Text Maximum;
        public bool ShowMaximum;
        public bool ShortThousand;
    }

    [Serializable]
    public class ProgressData
    {
        public float StartingTime;
        public float FillingTime;
        public int StartingValue;
        public float CurrentValue;
        public int TargetValue;

        public bool IsTargetReached
        {
            get
            {
                // The value is floored before comparing, so 49.7 against a target of 50 is not yet
                // reached. The lerp lands exactly on the target once its time fraction reaches 1.
                return Mathf.FloorToInt(CurrentValue) == TargetValue;
            }
        }

        public void Reset()
        {
            // Restarts the clock from the currently shown whole value, so a new target continues
            // from where the bar stands instead of jumping.
            StartingValue = Mathf.FloorToInt(CurrentValue);
            StartingTime = Time.time;
        }
    }

    public bool IsMaximumReached
    {
        get
        {
            return mProgress.CurrentValue >= mMaximum;
        }
    }

    public bool IsMaximumReachedByTarget
    {
        get
        {
            return mProgress.TargetValue >= mMaximum;
        }
    }

    public int Maximum
    {
        get
        {
            return mMaximum;
        }
        set
        {
            mMaximum = value;
            UpdateValueLabel();
            UpdateBarFilling();
        }
    }

    public int Minimum
    {
        get
        {
            return mMinimum;
        }
        set
        {
            // Negative minimums become 0, and the minimum also becomes the lerp start.
            mMinimum = Mathf.Max(value, 0);
            mProgress.StartingValue = mMinimum;
            UpdateValueLabel();
            UpdateBarFilling();
        }
    }

    public bool TargetIsUnderLowerTreshold
    {
        get
        {
            return mProgress.TargetValue < mLabelProperties.LowerTreshold;
        }
    }

    void Start()
    {
        InitCountLabel();
    }

    void Update()
    {
        if (TransitionUpdateAllowed)
        {
            ProgressTowardsTarget();
        }
    }

    /// <summary>
    /// Determines if the maximum label appears or not to show the points needed to maximum
    /// </summary>
    private void InitCountLabel()
    {
        if (mLabelProperties.Maximum != null)
        {
            mLabelProperties.Maximum.gameObject.SetActive(mLabelProperties.ShowMaximum);
        }
    }

    private void ProgressTowardsTarget()
    {
        if (mIsLooping && IsMaximumReached)
        {
            Loop();
        }
        else if (!mIsLooping && mProgress.IsTargetReached)
        {
            if (OnTargetReached != null)
            {
                // The callback is cleared after it runs, so it fires once per assignment. When no
                // callback is set, the frame returns early and nothing is redrawn until a new
                // target is given.
                OnTargetReached();
                OnTargetReached = null;
            }
            else
            {
                return;
            }
        }

        // This fraction keeps growing past 1, but Mathf.Lerp clamps it, so the value stops at the
        // end point.
        float progressAmount = (Time.time - mProgress.StartingTime) / mProgress.FillingTime;
        if (mIsLooping)
        {
            // Example: maximum 100, start 80, LoopTo(30) lerps from 80 to 130. When the value
            // crosses 100, Loop sets the start to -20. The later lerp from -20 to 30 at the same
            // fraction continues the motion smoothly from 0.
            mProgress.CurrentValue = Mathf.Lerp(mProgress.StartingValue
                , Maximum + mProgress.TargetValue
                , progressAmount);
        }
        else
        {
            mProgress.CurrentValue = Mathf.Lerp(mProgress.StartingValue
                , mProgress.TargetValue
                , progressAmount);
        }

        UpdateBarFilling();
        UpdateValueLabel();
        OnFill();
    }

    private void Loop()
    {
        mIsLooping = false;
        // StartingValue is shifted down by the maximum so the ongoing lerp stays continuous after
        // the wrap. Clearing mIsLooping sends later frames toward the plain target.
        mProgress.CurrentValue = 0;
        mProgress.StartingValue -= Maximum;
        OnLooping();
        UpdateBarFilling();
        UpdateValueLabel();
    }

    private void UpdateBarFilling()
    {
        if (mMaximum == 0 || mFill == null)
            return;

        float fillAmount = 1.0f;
        if (!IsMaximumReached)
        {
            // Maps the value onto the range between minimum and maximum. With a minimum of 20, a
            // maximum of 120 and a value of 70, the fill is 0.5. At or above the maximum, the fill
            // stays 1.
            fillAmount = (mProgress.CurrentValue - mMinimum) / (mMaximum - mMinimum);
        }
        mFill.fillAmount = fillAmount;
    }

    private void UpdateValueLabel()
    {
        if (mLabelProperties.Count == null)
        {
            return;
        }

        if (mProgress.CurrentValue >= 1000 && mLabelProperties.ShortThousand)
        {
            // Integer division truncates, so 2500 is shown as "2k+".
            mLabelProperties.Count.text = (Mathf.FloorToInt(mProgress.CurrentValue) / 1000).ToString() + "k+";
        }
        else
        {
            mLabelProperties.Count.text = Mathf.FloorToInt(mProgress.CurrentValue).ToStringWithThousandsSeparator();
        }
        
        if (mLabelProperties.Maximum != null && mLabelProperties.ShowMaximum)
        {
            mLabelProperties.Maximum.text = "/" + mMaximum.ToStringWithThousandsSeparator();
        }

        AdjustLabelColor();
    }

    /// <see cref="CountLabel"/>
    private void AdjustLabelColor()
    {
        // Being over the maximum takes precedence over being under the lower threshold.
        if (mProgress.CurrentValue > mMaximum)
        {
            mLabelProperties.Count.color = mLabelProperties.OverMaximum;
        }
        else if (mProgress.CurrentValue < mLabelProperties.LowerTreshold)
        {
            mLabelProperties.Count.color = mLabelProperties.UnderLowerTreshold;
        }
        else
        {
            mLabelProperties.Count.color = mLabelProperties.Default;
        }
    }


    public void SetTargetValue(int newValue)
    {
        SetTargetValue(newValue, false);
    }

    public void LoopTo(int newValue)
    {
        mIsLooping = true;
        SetTargetValue(newValue);
    }

    public void SetTargetValue(int newValue, bool withoutTransition)
    {
        if (mCanSurpassMaximum)
        {
            mProgress.TargetValue = newValue;
        }
        else
        {
            // Without surpassing, a target above the maximum is capped, so the bar stops full.
            mProgress.TargetValue = Mathf.Min(mMaximum, newValue);
        }

        if (withoutTransition)
        {
            // Skips the animation. The next Update then sees the target as reached.
            mProgress.CurrentValue = mProgress.TargetValue;
            UpdateBarFilling();
            UpdateValueLabel();
        }
        else
        {
            mProgress.Reset();
        }
    }

    public void SetLowerTreshold(int value)
    {
        mLabelProperties.LowerTreshold = value;
    }

    public float GetFillAmount()
    {
        return mFill.fillAmount;
    }
}
