/*
 * Runs a hint sequence on a UI sprite in two phases. In the first, a spawned object flies along an
 * animation clip to the start of a particle trail traced from the sprite's outline. In the second,
 * it rides that trail while the sprite pulses in scale. Init starts the sequence, and Update polls
 * the clip and switches phases once the clip stops. The trail host lives under the GUI canvas and
 * is destroyed when this component is disabled.
 */
using System;
using System.Collections.Generic;
using UIFX;
using UnityEngine;
using UnityEngine.UI;

public class HintObject : MonoBehaviour
{
	private const string TranslationClipName = "TranslationClip";
	private const string PulseAnimName = "pulse";
	private GameObject mHostGameObject;
	private TrailParticle.Traveler mTraveler;
	private TrailParticle mTrail;

	private AnimationClip mTranslationAnimClip;
	private Animation mTranslateAnim;
	private GameObject mTravelerObject;
	private SplineTranslation mTranslation;

    private float mScaleSize = 1;
    private float mPulseAnimLength = 0.8f;

    private bool mIsTranslating = false;
    private bool mIsPulsing = false;
	private float mScalingDirection = 1;

	public void start()
    {
		mPulseAnimLength = SwrveConfig.Get<ho_config>().HintPulseAnimLength;
    }

	public void Init(Vector3 translateFrom, GameObject travelerObject, AnimationClip translationAnim)
	{
        mTranslationAnimClip = translationAnim;

		SetTraveler();

		mTravelerObject = GameObject.Instantiate(travelerObject);
		StartTranslate(translateFrom);

		SpriteRenderer sr = GetComponent<SpriteRenderer>();

		// Bigger sprites pulse less. A rect sum of 800 gives -0.04 + 0.05465 = 0.01465, so the
		// scale swings between about 0.985 and 1.015.
		mScaleSize = (-0.04f * (sr.sprite.rect.height + sr.sprite.rect.width) / 800f) + 0.05465f;
	}

	public void Update()
	{
		if (mIsTranslating)
		{
			if (!mTranslateAnim.isPlaying)
			{
				StartTraveling();
			}
		}

		if (mIsPulsing)
		{
			Pulse();
		}
	}

    public void OnDisable()
	{
		UnityEngine.Object.Destroy(mHostGameObject);
	}

	private void SetTraveler()
	{
		// The trail host's Image and PolygonCollider2D are switched off, so only the trail
		// particles remain active on it.
		BaseContourFX.CreateFromSprite<TrailParticleDelayed>(gameObject, GameObject.FindGameObjectWithTag("GUICanvas"), out mHostGameObject);
		mTrail = mHostGameObject.GetComponent<TrailParticleDelayed>();
		mHostGameObject.GetComponent<Image>().enabled = false;
		mHostGameObject.GetComponent<PolygonCollider2D>().enabled = false;

		var traveler = new GameObject();
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		// Travel speed grows with sprite size. A 200×200 rect gives 0.375 × 400 + 258 = 408.
		float speed = 0.375f * (sr.sprite.rect.height + sr.sprite.rect.width) + 258;

		mTraveler = new TrailParticle.Traveler
		{
			mTraveler = traveler,
			mSpeed = speed
		};
		mTraveler.mIsUnitLapPerSecond = false;
		mTrail.Travelers = new List<TrailParticle.Traveler>
		{
			mTraveler
		};
	}

	private void StartTranslate(Vector3 translateFrom)
    {
		mTravelerObject.gameObject.transform.position = translateFrom;
		mTranslation = mTravelerObject.gameObject.AddComponent<SplineTranslation>();
		// The fly-in ends at the trail position for parameter 0, which is where travelling along
		// the trail begins.
		var endPos = mTraveler.InterpolatePosition(mTrail, 0f);
		mTranslation.m_Destination = endPos;

		mTranslateAnim = mTranslation.gameObject.AddComponent<Animation>();
		mTranslateAnim.AddClip(mTranslationAnimClip, TranslationClipName);
		mTranslateAnim.Play(TranslationClipName);

		mIsTranslating = true;
	}

	private void StartTraveling()
    {
		mIsTranslating = false;
		mTranslateAnim.Stop();
		mTranslateAnim.enabled = false;
		mTranslation.enabled = false;

		// From here on, the spawned object follows the trail's traveller instance at its local
		// origin.
		mTravelerObject.transform.parent = mTraveler.TravelerInstance.transform;
		mTravelerObject.transform.localPosition = Vector3.zero;

		mHostGameObject.AddComponent<UpdateTrailParticleOverTime>();
		mTraveler.TravelerInstance.SetActive(true);

		mIsPulsing = true;
	}

	private void Pulse()
	{
		float scale = GetComponent<RectTransform>().localScale.x;

		SetNextScale(scale);

		// At this rate, one swing between the bounds (2 × mScaleSize) takes mPulseAnimLength
		// seconds. The clamp keeps the scale within 1 ± mScaleSize.
		scale += mScalingDirection * (mScaleSize / (mPulseAnimLength / 2)) * Time.smoothDeltaTime;
		scale = Mathf.Clamp(scale, 1 - mScaleSize, 1 + mScaleSize);
		var localScale = new Vector3(scale, scale, 1);

		GetComponent<RectTransform>().localScale = localScale;
	}

	/// <summary>
	/// The 0.0001 tolerance lets a scale that was clamped exactly onto a bound still reverse
	/// direction.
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
			mScalingDirection = 1;
		}
	}
}
