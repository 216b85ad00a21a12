/*
 * Fades a full-screen RawImage and its child graphics to or from black or white with DOTween. The
 * mask's tween carries the caller's callback, which runs only after LoadingController's delay and
 * only if the dialog scene is current by then; child graphics keep their own colour and change
 * only alpha. The instant and complete variants instead store one callback in mOnComplete, run a
 * frame later or when loading hides, so a new call before that replaces the pending one.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class FadeController : MonoSingletonPrefab<FadeController>
{
	private RawImage mask;
	Action mOnComplete;

	static Color blackColor;
	static Color transparentBlackColor;

	static Color whiteColor;
	static Color transparentWhiteColor;

	/// <summary>
	/// The colours are static but set here, so they stay at their default values until the first
	/// instance wakes.
	/// </summary>
	protected override void OnAwake()
	{
		mask = GetComponent<RawImage> ();
		blackColor = new Color (0.0f, 0.0f, 0.0f, 1.0f);
		transparentBlackColor = new Color (0.0f, 0.0f, 0.0f, 0.0f);
		whiteColor = new Color (1.0f, 1.0f, 1.0f, 1.0f);
		transparentWhiteColor = new Color (1.0f, 1.0f, 1.0f, 0.0f);
	}

	private void FadeTween(Graphic target, Color fadeColor, float fadeTime, System.Action onComplete = null)
	{
		DOTween.To(()  =>  {return target.color;}, x => target.color = x, fadeColor, fadeTime)
		.OnComplete(() => {
			if(onComplete != null)
			{
				System.Action prodDiag = () => {
					
					if (Scenes.CurrentScene == Scenes.DialogScene) {
						onComplete();
					}
				};
				LoadingController.DelayCallbackAfterLoading(prodDiag);
			}
		});
	}

	public void FadeToBlack(float fadeTime, System.Action onComplete = null)
	{
		FadeTween(mask, blackColor, fadeTime, onComplete);
		foreach (var item in GetComponentsInChildren<Graphic>())
		{
			if (item == mask)
				continue;
			Color color = item.color;
			color.a = 1.0f;
			FadeTween(item, color, fadeTime);
		}
	}

	public void FadeFromBlack(float fadeTime, System.Action onComplete = null)
	{
		FadeTween(mask, transparentBlackColor, fadeTime, onComplete);
		foreach (var item in GetComponentsInChildren<Graphic>())
		{
			if (item == mask)
				continue;
			Color color = item.color;
			color.a = 0.0f;
			FadeTween(item, color, fadeTime);
		}
	}

	public void CompleteAndFadeToBlack(float fadeTime, System.Action onComplete)
	{
		// The callback runs one frame later, not when the fade finishes.
		mOnComplete = onComplete;
		StartCoroutine(CallOnComplete());
		FadeToBlack(fadeTime);
	}

	public void FadeFromBlackInstant(System.Action onComplete)
	{
		mOnComplete = onComplete;
		ManageOnCompleteCall();
		FadeFromBlack(0.0f);
	}

	/// <summary>
	/// While loading, the handler removes itself on its first call, so it fires once; otherwise the
	/// callback runs on the next frame.
	/// </summary>
	private void ManageOnCompleteCall()
    {
		if (LoadingController.IsLoading)
		{
			System.Action OnLoadingDone = null;

			OnLoadingDone = () =>
			{
				LoadingController.HideLoadEvent -= OnLoadingDone;
				if (mOnComplete != null)
				{
					mOnComplete();
					mOnComplete = null;
				}
			};

			LoadingController.HideLoadEvent += OnLoadingDone;
		}
		else {
			StartCoroutine(CallOnComplete());
		}
	}

	private System.Collections.IEnumerator CallOnComplete()
	{
		yield return null;
		if (mOnComplete != null)
		{
			mOnComplete();
			mOnComplete = null;
		}
	}

	public void FadeToWhite(float fadeTime, System.Action onComplete = null)
	{
		FadeTween(mask, whiteColor, fadeTime, onComplete);
		foreach (var item in GetComponentsInChildren<Graphic>())
		{
			if (item == mask)
				continue;
			Color color = item.color;
			color.a = 1.0f;
			FadeTween(item, color, fadeTime);
		}
	}

	public void FadeFromWhite(float fadeTime, System.Action onComplete)
	{
		FadeTween(mask, transparentWhiteColor, fadeTime, onComplete);
		foreach (var item in GetComponentsInChildren<Graphic>())
		{
			if (item == mask)
				continue;
			Color color = item.color;
			color.a = 0.0f;
			FadeTween(item, color, fadeTime);
		}
	}
}
