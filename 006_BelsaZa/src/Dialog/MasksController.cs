using ArticyEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dialog
{
	public class MasksController : MonoBehaviour
	{
		[SerializeField]
		private Vector3 baseScale = new Vector3(205.0f, 6.0f, 1.0f);
		[SerializeField]
		private Vector3 targetScale = new Vector3(0.0f, 6.0f, 1.0f);

		private bool hasFocus = false;

		[SerializeField]
		private List<Transform> masks;

		private Tween currentTween = null;

		public bool isRevealing { get; private set; }

		/// <summary>
		/// Reset Masks to base position
		/// </summary>
		public void Reset()
		{
			StopAllCoroutines();
			if (currentTween != null)
				currentTween.Kill();
			foreach (Transform mask in masks)
				mask.localScale = baseScale;
		}

		/// <summary>
		/// Reveal text, line by line
		/// </summary>
		/// <param name="linesCount">The number of line to reveal</param>
		public void Reveal(int linesCount)
		{
			hasFocus = true;
			isRevealing = true;
			StartCoroutine(RevealEnum(linesCount));
		}

		/// <summary>
		/// Lines are revealed one after another; each waits for its tween to finish, and masks
		/// beyond masks.Count are ignored, so a count of zero or less reveals nothing.
		/// </summary>
		private IEnumerator RevealEnum(int linesCount)
		{
			for (int i = 0; i < linesCount && i < masks.Count; i++)
			{
				bool isComplete = false;
				// The lambdas capture the loop variable i; this works because the next iteration
				// starts only after the tween completes.
				currentTween = DOTween.To(() => { return masks[i].localScale; }, x => masks[i].localScale = x, targetScale, MonoSingletonPrefab<DialogSettings>.Instance.singleLineRevealTime)
				.SetEase(Ease.Linear).OnComplete(() => { isComplete = true; });

				while (!isComplete)
					yield return null;
			}
			isRevealing = false;
		}

		/// <summary>
		/// This needs to be called when click occurs
		/// If text is revealing, skip it
		/// If text is complete, call ShowNextDialog()
		/// </summary>
		public void OnNext()
		{
			if (!hasFocus)
				return;

			// A first click during a reveal jumps every mask to the end scale; only a later click
			// moves the dialog on.
			if (isRevealing)
			{
				StopAllCoroutines();

				if (currentTween != null)
					currentTween.Kill();
				foreach (Transform mask in masks)
					mask.localScale = targetScale;
				isRevealing = false;
			}
			else if (MonoSingletonPrefab<DialogStateMachine>.Instance.leftVignettesController.canSkip &&
					 MonoSingletonPrefab<DialogStateMachine>.Instance.rightVignettesController.canSkip)
			{
				MonoSingletonPrefab<DialogController>.Instance.ShowNextDialog();
				hasFocus = false;
			}
		}
	}
}
