/*
 * Holds buy-animation tuning values, the animation time (default 0.6), the star delay before the
 * animation ends (default 0) and the maximum sprites per sequence (default 20), each exposed
 * read-only.
 */
using UnityEngine;

public sealed class ResourceTranslationConfig : SwrveConfig
{

	[SerializeField]
	[SwrveResourceAttribute("BuyAnimationTime")]
	private float mBuyAnimationTime = 0.6f;

	public float BuyAnimationTime { get { return mBuyAnimationTime; } }

	[SwrveResourceAttribute("StarDelayBeforeAnimationFinish")]
	[SerializeField]
	private float mStarDelayBeforeAnimationFinish = 0;

	public float StarDelayBeforeAnimationFinish { get { return mStarDelayBeforeAnimationFinish; } }

	[SwrveResourceAttribute("MaxSpritePerSequence")]
	[SerializeField]
	private int mMaxSpritePerSequence = 20;

	public int MaxSpritePerSequence { get { return mMaxSpritePerSequence; } }
}
