using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A chat-like list: each pushed item goes at the bottom and pushes the older ones up. The oldest
/// item, once pushed out of the top of the list's rect, leaves the list and is handed back.
/// </summary>
public class VisualScrollingList : MonoBehaviour
{
	[SerializeField] private float mSpacing = 10f;

	private readonly List<RectTransform> mItems = new List<RectTransform>();

	/// <summary>
	/// Returns the item pushed out of the list, or null.
	/// </summary>
	public RectTransform PushItem(RectTransform item)
	{
		item.SetParent(transform, false);
		item.SetAsLastSibling();
		mItems.Add(item);

		// The newest item sits at the bottom; each older one stands on top of the one after it.
		float y = 0f;
		for (int i = mItems.Count - 1; i >= 0; i--)
		{
			mItems[i].anchoredPosition = new Vector2(mItems[i].anchoredPosition.x, y);
			y += mItems[i].rect.height + mSpacing;
		}

		RectTransform list = transform as RectTransform;
		float listHeight = list != null ? list.rect.height : float.MaxValue;
		RectTransform oldest = mItems[0];
		if (mItems.Count > 1 && oldest.anchoredPosition.y + oldest.rect.height > listHeight)
		{
			mItems.RemoveAt(0);
			return oldest;
		}
		return null;
	}

	public void Clear()
	{
		mItems.Clear();
	}
}
