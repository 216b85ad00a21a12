/*
 * On enable, tweens this RectTransform's anchored position and local rotation toward
 * targetPosition and targetAngle over animationTime, starting both inside the DelayActionNextFrame
 * callback. It enables activateOnComplete through DelayedAction after animationTime.
 */
using UnityEngine;
using DG.Tweening;

public class RotateAndMove : NamedMonoBehaviour
{
	public float 			animationTime;
	public Vector3 			targetAngle;
	public Vector3 			targetPosition;
	public Ease 			translationEase;
	public MonoBehaviour 	activateOnComplete;

	private RectTransform 	cachedTransform;

	void OnEnable()
	{
		cachedTransform = GetComponent<RectTransform>();

		this.DelayActionNextFrame(() => 
		{
			// Only the x and y of targetPosition apply, and only this move uses translationEase.
			DOTween.To(()=> (Vector2)cachedTransform.anchoredPosition, x => cachedTransform.anchoredPosition = x, (Vector2)targetPosition, animationTime).SetEase(translationEase);
			DOTween.To(()=> cachedTransform.localRotation, x => cachedTransform.localRotation = x, targetAngle, animationTime);
		});

		this.DelayedAction(() => 
		{
			if (activateOnComplete != null) activateOnComplete.enabled = true;
		}, animationTime);
	}
}
