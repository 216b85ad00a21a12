/*
 * Sends a particle trail from the helper position to the parent hidden object when a hint starts,
 * then reports its arrival to the HiddenObject. Setup spawns the effect under the target and hooks
 * the start-hint event, which enables this component. OnEnable records the start point and time,
 * and Update moves the effect along a curve each frame. After mTravelTime, Update turns off the
 * target's animated children, invokes OnHintReachTarget with true and disables the component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HintTrail : MonoBehaviour, IHiddenObjectManipulationBehaviour
{
	[SerializeField]
	private GameObject mFXTemplate;

	[SerializeField]
	private Vector3 mFXPosition = Vector3.zero;

	[SerializeField]
	private float mTravelTime = 1.0f;

	private float mStartTime;

	private GameObject mTargetObject;
	private GameObject mFX;

	private Vector3 mSource;

	/// <summary>
	/// The delegate starts as a no-op, so Invoke works even before Setup adds the HiddenObject
	/// callback.
	/// </summary>
	private Action<bool> mOnTrailReachTarget = _ => { };

	public void Setup()
	{
		mTargetObject = gameObject.transform.parent.gameObject;
		mFX = GameObject.Instantiate(mFXTemplate);
		mFX.transform.parent = mTargetObject.transform;
		mFX.transform.localPosition = mFXPosition;

		HiddenObject ho = mTargetObject.GetComponent<HiddenObject>();
		ho.StarthintEvent += OnHintTargetChanged;
		mOnTrailReachTarget += ho.OnHintReachTarget;
		OnHintTargetChanged(ho, false);
	}

	public void OnDestroy()
	{
		Destroy(mFX);
		if (mTargetObject == null)
		{
			return;
		}
		HiddenObject ho = mTargetObject.GetComponent<HiddenObject>();
		ho.StarthintEvent -= OnHintTargetChanged;
	}

	public void OnEnable()
	{
		var source = HiddenObjectSceneController.GetHelperPosition();

		// The source is kept in screen space so Update can blend it with the target's screen
		// position.
		mSource = HiddenObjectSceneController.UICamera.WorldToScreenPoint(source);
		mStartTime = Time.time;

		StartCoroutine(DelayedEnable());
	}

	public void OnDisable()
	{
		mFX.GetComponent<ParticleSystem>().Stop();

		mFX.SetActive(false);
	}

	public void Update()
	{
		float timePast = Time.time - mStartTime;
		if (timePast > mTravelTime)
		{
			DisableAnimationsOnHint();
			mOnTrailReachTarget.Invoke(true);
			enabled = false;
			return;
		}

		timePast /= mTravelTime;

		// Source, Control, Target Points
		Vector3 target = HiddenObjectSceneController.HOCamera.WorldToScreenPoint(mTargetObject.transform.position);
		// The target is projected again every frame, so the curve follows it if it moves. With
		// source (100, 900), target (700, 300) and a 1080-high screen, the control point is (400,
		// 540), and t = 0.5 lands at (400, 570).
		Vector2 control = new Vector2((mSource.x + target.x) / 2, Screen.height / 2);

		Vector2 ctrlPoint = Bezier(mSource, control, target, timePast);

		Vector3 point = HiddenObjectSceneController.HOCamera.ScreenToWorldPoint(ctrlPoint);
        point.z = mTargetObject.transform.position.z;
		mFX.transform.position = point + mFXPosition;
	}

	private void DisableAnimationsOnHint()
	{
		// Deactivates every child object that has an Animator or an Animation. It keeps the target
		// object itself, and for Animation it also keeps children that hold a
		// HiddenObjectManipulation.
		Animator[] animatorComponents = mTargetObject.gameObject.GetComponentsInChildren<Animator>();
		if (animatorComponents != null && animatorComponents.Length != 0)
		{
			foreach (Animator tmpAnimatorComponents in animatorComponents)
			{
				if (tmpAnimatorComponents.gameObject != mTargetObject.gameObject)
				{
					tmpAnimatorComponents.gameObject.SetActive(false);
				}
			}
		}
		UnityEngine.Animation[] animationComponents = mTargetObject.gameObject.GetComponentsInChildren<Animation>();
		if (animationComponents != null && animationComponents.Length != 0)
		{
			foreach (UnityEngine.Animation tmpAnimationComponents in animationComponents)
			{
				if (tmpAnimationComponents.gameObject != mTargetObject.gameObject && tmpAnimationComponents.GetComponent<HiddenObjectManipulation>() == null)
				{
					tmpAnimationComponents.gameObject.SetActive(false);
				}
			}
		}
	}

	private void OnHintTargetChanged(HiddenObject ho, bool targetEnabled)
	{
		enabled = targetEnabled;
	}

	private IEnumerator DelayedEnable()
	{
		yield return null;
		yield return null;

		mFX.SetActive(true);

		mFX.GetComponent<ParticleSystem>().Play();
	}

	private static Vector2 Bezier(Vector2 p0, Vector2 p1, Vector2 p2, float t)
	{
		return ((1f - t) * (1f - t)) * p0 + (2 * (1f - t) * t) * p1 + (t * t) * p2;
	}

}
