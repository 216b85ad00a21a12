/*
 * Pulses the parent hidden object's scale while it is the hint target, pausing after a set number
 * of pulses. Setup records the original scale and subscribes to the hint event, which enables or
 * disables this component. OnEnable sizes the pulse from the sprite, Update drives it each frame,
 * and OnDisable puts the original scale back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HintScale : MonoBehaviour, IHiddenObjectManipulationBehaviour
{
    [SerializeField]
    private float mPulseDelay = 1.5f;

    [SerializeField]
    private int mNbPulseBeforeDelay = 2;

    [SerializeField]
    private float mPulseAnimLength;

    private float mScaleSize = 0;
    private int mNbPulseCount;
    private Vector3 mOrigScale;

    private GameObject mTargetObject;
    private float mScalingDirection = 1;

	public void Setup()
	{
        mTargetObject = gameObject.transform.parent.gameObject;

        mOrigScale = mTargetObject.transform.localScale;
		mPulseAnimLength = SwrveConfig.Get<ho_config>().HintPulseAnimLength;

        HiddenObject ho = mTargetObject.GetComponent<HiddenObject>();
        ho.HintTargetChangedEvent += OnHintTargetChanged;
        OnHintTargetChanged(ho, false);
    }

    public void OnDestroy()
    {
        if (mTargetObject == null)
        {
            return;
        }
        HiddenObject ho = mTargetObject.GetComponent<HiddenObject>();
        ho.HintTargetChangedEvent -= OnHintTargetChanged;
    }

    public void OnEnable()
    {
        SpriteRenderer sr = mTargetObject.GetComponent<SpriteRenderer>();
        // Bigger sprites pulse less. A rect sum of 400 gives -0.04 × 400/800 + 0.05465 = 0.03465.
        mScaleSize = (-0.04f * (sr.sprite.rect.height + sr.sprite.rect.width) / 800f) + 0.05465f;
    }

    public void OnDisable()
    {
        mTargetObject.transform.localScale = mOrigScale;
    }

    public void Update()
    {
		float scale = mTargetObject.GetComponent<RectTransform>().localScale.x;

        SetNextScale(scale);

        // The scale is rebuilt around 1, not around the stored original. It crosses the full 1 ±
        // mScaleSize band in mPulseAnimLength seconds.
        scale += mScalingDirection * (mScaleSize / (mPulseAnimLength / 2)) * Time.smoothDeltaTime;
        scale = Mathf.Clamp(scale, 1 - mScaleSize, 1 + mScaleSize);
        var localScale = new Vector3(scale, scale, 1);

		mTargetObject.GetComponent<RectTransform>().localScale = localScale;
	}

    private void OnHintTargetChanged(HiddenObject ho, bool targetEnabled)
    {
        enabled = targetEnabled;
    }

    /// <summary>
    /// On reaching the top, the scale turns downward. On reaching the bottom, direction 0 freezes
    /// the scale until the coroutine sets it back to growing.
    /// </summary>
    private void SetNextScale(float currentScale)
    {
        // Determine if pulse border is reached
        if (mScalingDirection > 0 && currentScale >= 1 + mScaleSize - 0.0001f)
        {
            mScalingDirection = -1;
        }
        else if (mScalingDirection < 0 && currentScale <= 1 - mScaleSize + 0.0001f)
        {
            mScalingDirection = 0;
            StartCoroutine(WaitAndScaleAgain());
        }
    }

    private IEnumerator WaitAndScaleAgain()
    {
        // When no pause is due, the coroutine runs to its end inside StartCoroutine, so growth
        // resumes on the same frame. With the defaults, every second pulse waits 1.5 s at the
        // smallest scale. A count setting of 0 or less is never matched, so no pause ever happens.
        ++mNbPulseCount;

        if(mNbPulseCount == mNbPulseBeforeDelay)
        {
            yield return new WaitForSeconds(mPulseDelay);
            mNbPulseCount = 0;
        }

        mScalingDirection = 1;
    }
}
