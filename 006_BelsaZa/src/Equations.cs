using UnityEngine;

/// <summary>
/// Easing equations: each returns the value at time t of a change of c from b over duration d.
/// </summary>
public static class Equations
{
	/// <summary>
	/// The easing curves ChangeFloat knows. Nested so that it does not hide DG.Tweening.Ease.
	/// </summary>
	public enum Ease
	{
		EaseOutQuad,
		EaseInOutQuad,
		EaseInSine,
		EaseOutSine,
		EaseInOutSine
	}

	/// <summary>
	/// A duration of zero or less gives the end value.
	/// </summary>
	public static float ChangeFloat(float t, float b, float c, float d, Ease ease)
	{
		if (d <= 0f)
		{
			return b + c;
		}

		switch (ease)
		{
			case Ease.EaseOutQuad:
				t /= d;
				return -c * t * (t - 2f) + b;
			case Ease.EaseInOutQuad:
				t /= d / 2f;
				if (t < 1f)
				{
					return c / 2f * t * t + b;
				}
				t -= 1f;
				return -c / 2f * (t * (t - 2f) - 1f) + b;
			case Ease.EaseInSine:
				return -c * Mathf.Cos(t / d * (Mathf.PI / 2f)) + c + b;
			case Ease.EaseOutSine:
				return c * Mathf.Sin(t / d * (Mathf.PI / 2f)) + b;
			default:
				return -c / 2f * (Mathf.Cos(Mathf.PI * t / d) - 1f) + b;
		}
	}
}
