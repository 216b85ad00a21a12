using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a popup's graphics together: the popup's animation drives mAlpha, which each frame goes to
/// the popup's own graphics and to those added to it.
/// </summary>
public class PopupFadeEffect : MonoBehaviour
{
	[SerializeField]
	private float mAlpha = 1f;

	private readonly List<Graphic> mGraphics = new List<Graphic>();
	private float mAppliedAlpha = -1f;

	void Awake()
	{
		mGraphics.AddRange(GetComponentsInChildren<Graphic>(true));
	}

	public void AddChildren(Graphic[] graphics)
	{
		mGraphics.AddRange(graphics);
		Apply(graphics);
	}

	public void ForceInitalization(float alpha)
	{
		mAlpha = alpha;
		Apply(mGraphics);
		mAppliedAlpha = alpha;
	}

	void LateUpdate()
	{
		if (mAlpha != mAppliedAlpha)
		{
			Apply(mGraphics);
			mAppliedAlpha = mAlpha;
		}
	}

	private void Apply(IEnumerable<Graphic> graphics)
	{
		foreach (Graphic graphic in graphics)
		{
			if (graphic == null)
				continue;
			Color color = graphic.color;
			color.a = mAlpha;
			graphic.color = color;
		}
	}
}
