using UnityEngine;

/// <summary>
/// A cubic Bezier curve through four points, and the quadratic 2D curve as a static helper.
/// </summary>
public class Bezier
{
	private Vector2 mP0;
	private Vector2 mP1;
	private Vector2 mP2;
	private Vector2 mP3;

	public Bezier(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
	{
		mP0 = p0;
		mP1 = p1;
		mP2 = p2;
		mP3 = p3;
	}

	/// <summary>
	/// t runs from 0 (first point) to 1 (last point).
	/// </summary>
	public Vector2 GetPointAtTime(float t)
	{
		float u = 1f - t;
		return u * u * u * mP0 + 3f * u * u * t * mP1 + 3f * u * t * t * mP2 + t * t * t * mP3;
	}

	/// <summary>
	/// Quadratic curve from start to end, pulled toward control; t runs from 0 to 1.
	/// </summary>
	public static Vector2 Bezier2D(Vector2 start, Vector2 control, Vector2 end, float t)
	{
		float u = 1f - t;
		return u * u * start + 2f * u * t * control + t * t * end;
	}
}
