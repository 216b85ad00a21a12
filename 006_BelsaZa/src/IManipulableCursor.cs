using UnityEngine;

/// <summary>
/// Cursor that receives drag start, drag end and the positions in between.
/// </summary>
public interface IManipulableCursor
{
	void OnBeginDrag();

	void OnEndDrag();

	void OnDrag(Vector3 position);
}
