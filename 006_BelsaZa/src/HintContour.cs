/*
 * Outlines the parent hidden object with a contour while it is the hint target, and can pulse a
 * tutorial outline. Setup, run from HiddenObjectManipulation.Start, hands the parent's
 * SpriteRenderer to the contour and subscribes to the parent HiddenObject's hint and tutorial
 * events. Those events switch the contour on or off. After the tutorial event fires, mDoPulse
 * stays true and Update fades the outline alpha every frame.
 */
using UnityEngine;

[RequireComponent(typeof(ContourFX))]
public class HintContour : MonoBehaviour, IHiddenObjectManipulationBehaviour
{
	private GameObject mTargetObject;

	private ContourFX mContour;

	private bool mDoPulse = false;

	private float mContourAlphaIterator = 0.75f;

	//on peut caster le contourfx en contourflash si besoin

	public void Setup()
	{
		mTargetObject = gameObject.transform.parent.gameObject;

		mContour = GetComponent<ContourFX>();
		mContour.mSourceRenderer = mTargetObject.GetComponent<Renderer>() as SpriteRenderer;

		HiddenObject ho = mTargetObject.GetComponent<HiddenObject>();
		ho.HintTargetChangedEvent += OnHintTargetChanged;
		ho.StartTutorialContourEvent += OnTutorialContourChanged;
		// The contour starts disabled until the hint event turns it on.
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
		ho.StartTutorialContourEvent -= OnTutorialContourChanged;
	}

	private void OnHintTargetChanged(HiddenObject ho, bool targetEnabled)
	{
		mContour.enabled = targetEnabled;
	}

	void Update()
    {
        if(mDoPulse)
        {
			// The iterator advances in seconds, so one pulse lasts one second. The start value
			// 0.75 gives sin(1.5π) = -1, so alpha begins at 0 and reaches 1 half a second later.
			float alphaValue = ((Mathf.Sin(mContourAlphaIterator * Mathf.PI * 2f) + 1f) * 0.5f);
			Color tempTutoColor = Tutorial.OutlineColor;
			tempTutoColor.a = alphaValue;
			(mContour as ContourFXWithFlash).mColor = tempTutoColor;

			mContourAlphaIterator += Time.deltaTime;
		}
    }

	private void OnTutorialContourChanged(bool targetEnabled)
    {
		(mContour as ContourFXWithFlash).mColor = Tutorial.OutlineColor;
		mContour.enabled = targetEnabled;
		mDoPulse = true;
	}
}
