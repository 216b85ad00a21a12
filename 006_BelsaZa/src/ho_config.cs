using UnityEngine;

/// <summary>
/// Hidden-object scene tuning, read from the resource named like the class.
/// </summary>
public class ho_config : SwrveConfig
{
	[SerializeField, SwrveResource("HintInactiveDelay")]
	private float mHintInactiveDelay;
	public float HintInactiveDelay { get { return this.mHintInactiveDelay; } }

	[SerializeField, SwrveResource("ObjectInactiveDelay")]
	private float mObjectInactiveDelay;
	public float ObjectInactiveDelay { get { return this.mObjectInactiveDelay; } }

	[SerializeField, SwrveResource("BoosterInactiveDelay")]
	private float mBoosterInactiveDelay;
	public float BoosterInactiveDelay { get { return this.mBoosterInactiveDelay; } }

	[SerializeField, SwrveResource("HintInactiveDelayFTUE")]
	private float mHintInactiveDelayFTUE;
	public float HintInactiveDelayFTUE { get { return this.mHintInactiveDelayFTUE; } }

	[SerializeField, SwrveResource("ObjectInactiveDelayFTUE")]
	private float mObjectInactiveDelayFTUE;
	public float ObjectInactiveDelayFTUE { get { return this.mObjectInactiveDelayFTUE; } }

	[SerializeField, SwrveResource("BoosterInactiveDelayFTUE")]
	private float mBoosterInactiveDelayFTUE;
	public float BoosterInactiveDelayFTUE { get { return this.mBoosterInactiveDelayFTUE; } }

	[SerializeField, SwrveResource("HintRecurringInterval")]
	private float mHintRecurringInterval;
	public float HintRecurringInterval { get { return this.mHintRecurringInterval; } }

	[SerializeField, SwrveResource("HintPulseAnimLength")]
	private float mHintPulseAnimLength;
	public float HintPulseAnimLength { get { return this.mHintPulseAnimLength; } }

	[SerializeField, SwrveResource("ObjectPreviewLength")]
	private float mObjectPreviewLength;
	public float ObjectPreviewLength { get { return this.mObjectPreviewLength; } }

	[SerializeField, SwrveResource("HelperFTUEHint")]
	private int mHelperFTUEHint;
	public int HelperFTUEHint { get { return this.mHelperFTUEHint; } }

	[SerializeField, SwrveResource("HelperLoadAnimLength")]
	private float mHelperLoadAnimLength;
	public float HelperLoadAnimLength { get { return this.mHelperLoadAnimLength; } }

	[SerializeField, SwrveResource("HelperStepAnimLength")]
	private float mHelperStepAnimLength;
	public float HelperStepAnimLength { get { return this.mHelperStepAnimLength; } }

	[SerializeField, SwrveResource("HelperReloadAnimLength")]
	private float mHelperReloadAnimLength;
	public float HelperReloadAnimLength { get { return this.mHelperReloadAnimLength; } }

	[SerializeField, SwrveResource("DelayBeforeHelperReactivation")]
	private float mDelayBeforeHelperReactivation;
	public float DelayBeforeHelperReactivation { get { return this.mDelayBeforeHelperReactivation; } }

	[SerializeField, SwrveResource("ClickInterval")]
	private float mClickInterval;
	public float ClickInterval { get { return this.mClickInterval; } }

	[SerializeField, SwrveResource("MaxClickCount")]
	private int mMaxClickCount;
	public int MaxClickCount { get { return this.mMaxClickCount; } }

	[SerializeField, SwrveResource("ClickSpamDisplayLength")]
	private float mClickSpamDisplayLength;
	public float ClickSpamDisplayLength { get { return this.mClickSpamDisplayLength; } }

	[SerializeField, SwrveResource("MisclickThresholdInCM")]
	private float mMisclickThresholdInCM;
	public float MisclickThresholdInCM { get { return this.mMisclickThresholdInCM; } }

	[SerializeField, SwrveResource("ClickRadiusMinInCM")]
	private float mClickRadiusMinInCM;
	public float ClickRadiusMinInCM { get { return this.mClickRadiusMinInCM; } }

	[SerializeField, SwrveResource("ClickRadiusMaxInCM")]
	private float mClickRadiusMaxInCM;
	public float ClickRadiusMaxInCM { get { return this.mClickRadiusMaxInCM; } }

	[SerializeField, SwrveResource("MultiplicatorBarDecrease")]
	private float mMultiplicatorBarDecrease;
	public float MultiplicatorBarDecrease { get { return this.mMultiplicatorBarDecrease; } }

	[SerializeField, SwrveResource("HideHigherPoolObjects")]
	private bool mHideHigherPoolObjects;
	public bool HideHigherPoolObjects { get { return this.mHideHigherPoolObjects; } }
}
