using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lets a swap element be dragged. The drag only counts once the pointer has moved DragThreshold
/// pixels from where it was pressed; from then on the element follows the pointer.
/// </summary>
public class DragSwapElement : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// Shared by every element, so the cheat menu can tune it.
	/// </summary>
	public static float DragThreshold = 20f;

	public event Action<SwapElement> OnDragStart;
	public event Action<SwapElement> OnDragActive;
	public event Action<SwapElement> OnDragEnd;

	private SwapElement mElement;
	private bool mIsDragging;

	private void Awake()
	{
		mElement = GetComponent<SwapElement>();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		mIsDragging = false;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (!mIsDragging)
		{
			if (Vector2.Distance(eventData.position, eventData.pressPosition) < DragThreshold)
			{
				return;
			}

			mIsDragging = true;
			if (OnDragStart != null)
			{
				OnDragStart(mElement);
			}
		}

		transform.position += (Vector3)eventData.delta;
		if (OnDragActive != null)
		{
			OnDragActive(mElement);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (!mIsDragging)
		{
			return;
		}

		mIsDragging = false;
		if (OnDragEnd != null)
		{
			OnDragEnd(mElement);
		}
	}
}
