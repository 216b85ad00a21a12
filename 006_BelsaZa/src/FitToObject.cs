/*
 * Sizes this RectTransform from a master RectTransform's sizeDelta plus an offset, on the chosen
 * axes, with an option to never shrink. For example, a master of 200x50, offset (20,10) and
 * horizontal fit only gives width 220 and keeps the current height; with mForbidShrinking set, a
 * current width of 300 stays 300. OnEnable runs the fit delayed unless mNoDelay is set.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class FitToObject : MonoBehaviour
{
    [SerializeField]
    private RectTransform   mMaster;
    [SerializeField]
    [FormerlySerializedAs("mOffset")]
    private Vector2         mSizeOffset;
    [SerializeField]
    private bool            mHorizontalFit;
    [SerializeField]
    private bool            mVerticalFit;
    [SerializeField]
    private bool            mForbidShrinking;
    [SerializeField]
    private bool            mNoDelay;

    /// <summary>
    /// Cached in Awake; Fit reads it, so Fit needs Awake to have run first.
    /// </summary>
    private RectTransform   mRect;

    public void Awake()
    {
        mRect   = GetComponent<RectTransform>();
    }

    public void Fit(bool delayed = false)
    {
        if (mMaster == null)
        {
            return;
        }
        
        if (delayed)
        {
            StartCoroutine(DelayedFit());
        }
        else
        {
            Vector2     lNewSize = new Vector2(mRect.sizeDelta.x, mRect.sizeDelta.y);

            if (mHorizontalFit)
            {
                lNewSize.x  = mMaster.sizeDelta.x + mSizeOffset.x;
            }

            if (mVerticalFit)
            {
                lNewSize.y  = mMaster.sizeDelta.y + mSizeOffset.y;
            }

            if (mForbidShrinking)
            {
                if (mHorizontalFit)
                {
                    lNewSize.x  = Mathf.Max(lNewSize.x, mRect.sizeDelta.x);
                }

                if (mVerticalFit)
                {
                    lNewSize.y  = Mathf.Max(lNewSize.y, mRect.sizeDelta.y);
                }
            }

            mRect.sizeDelta = lNewSize;
        }
    }

    /// <summary>
    /// Reads the master's size only after the end of the current frame and a further zero-second
    /// wait.
    /// </summary>
    private System.Collections.IEnumerator DelayedFit()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.0f);
        Fit(false);
    }

    public void OnEnable()
    {
        Fit(!mNoDelay);
    }
}
