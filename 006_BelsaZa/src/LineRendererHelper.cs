using UnityEngine;

/// <summary>
/// Debug drawing of shapes as lines (seen in the editor's scene view only).
/// </summary>
public static class LineRendererHelper
{
	private const int CircleSegments = 32;

	/// <summary>
	/// A circle around center whose radius is given in the space that space maps to the world.
	/// </summary>
	public static void DrawCircle(Vector3 center, float radius, Matrix4x4 space, Color color)
	{
		Vector3 previous = center + Offset(space, radius, 0f);
		for (int i = 1; i <= CircleSegments; i++)
		{
			Vector3 next = center + Offset(space, radius, 2f * Mathf.PI * i / CircleSegments);
			Debug.DrawLine(previous, next, color);
			previous = next;
		}
	}

	public static void DrawPolygonCollider(PolygonCollider2D collider, Color color)
	{
		if (collider == null)
		{
			return;
		}

		Vector2[] points = collider.points;
		for (int i = 0; i < points.Length; i++)
		{
			Vector3 from = collider.transform.TransformPoint(points[i]);
			Vector3 to = collider.transform.TransformPoint(points[(i + 1) % points.Length]);
			Debug.DrawLine(from, to, color);
		}
	}

	private static Vector3 Offset(Matrix4x4 space, float radius, float angle)
	{
		return space * new Vector4(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f, 0f);
	}
}
