using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the effects that follow the contour of a sprite. The contour is the polygon collider
/// of the effect's object.
/// </summary>
public abstract class BaseContourFX : MonoBehaviour
{
	/// <summary>
	/// Makes a host object under parentCanvas, at the sprite's place, showing the sprite of
	/// spriteObject's SpriteRenderer in an Image, with a polygon collider around the sprite's rect
	/// and the effect T.
	/// </summary>
	public static T CreateFromSprite<T>(GameObject spriteObject, GameObject parentCanvas, out GameObject host) where T : Component
	{
		host = new GameObject(spriteObject.name + "_Contour");
		host.transform.SetParent(parentCanvas != null ? parentCanvas.transform : null, false);
		host.transform.position = spriteObject.transform.position;

		SpriteRenderer renderer = spriteObject.GetComponent<SpriteRenderer>();
		Sprite sprite = renderer != null ? renderer.sprite : null;
		host.AddComponent<Image>().sprite = sprite;

		// The sprite's rect, in world units, around its pivot, brought into the host's space.
		Vector2 min = new Vector2(-0.5f, -0.5f);
		Vector2 max = new Vector2(0.5f, 0.5f);
		if (sprite != null)
		{
			min = -sprite.pivot / sprite.pixelsPerUnit;
			max = min + new Vector2(sprite.rect.width, sprite.rect.height) / sprite.pixelsPerUnit;
		}
		Vector2[] corners = { min, new Vector2(max.x, min.y), max, new Vector2(min.x, max.y) };
		for (int i = 0; i < corners.Length; i++)
		{
			corners[i] = host.transform.InverseTransformPoint(spriteObject.transform.TransformPoint(corners[i]));
		}
		host.AddComponent<PolygonCollider2D>().points = corners;

		return host.AddComponent<T>();
	}

	/// <summary>
	/// The closed contour in world space, empty without a polygon collider.
	/// </summary>
	protected internal List<Vector3> GetContour()
	{
		List<Vector3> contour = new List<Vector3>();
		PolygonCollider2D collider = GetComponent<PolygonCollider2D>();
		if (collider == null)
		{
			return contour;
		}

		foreach (Vector2 point in collider.points)
		{
			contour.Add(transform.TransformPoint(point));
		}
		return contour;
	}
}
