using System.Collections.Generic;
using BelsaZa;
using UnityEngine;

/// <summary>
/// The game's input locks. GUI input is the input of the open GUI views; gameplay input is read
/// through IsLocked; hidden objects can be locked all at once or all but one. A target filter lets
/// a press reach only the target (and what it holds): every root canvas gets a canvas group that
/// blocks raycasts, and the target one that ignores its parent groups. The flags callers pass with
/// GUI input and with the filter are taken but have no effect here.
/// </summary>
public static class LockInputManager
{
	private static bool mIsGameplayLocked;
	private static bool mIsBroadcastEnabled = true;
	private static bool mAreHiddenObjectsLocked;
	private static MonoBehaviour mFilteredHiddenObject;
	// The canvas groups the target filter set, with the values to give back (or added by it).
	private static readonly List<FilterGroup> mFilterGroups = new List<FilterGroup>();

	private struct FilterGroup
	{
		public CanvasGroup Group;
		public bool Added;
		public bool BlocksRaycasts;
		public bool IgnoreParentGroups;
	}

	public static bool IsLocked
	{
		get { return mIsGameplayLocked; }
	}

	public static bool IsBroadcastEnabled
	{
		get { return mIsBroadcastEnabled; }
	}

	public static void DisableGUIInput(bool flag = false)
	{
		GUIManager.DisableGUIInput();
	}

	public static void EnableGUIInput(bool flag = false)
	{
		GUIManager.EnableGUIInput();
	}

	public static void DisableGameplayInput()
	{
		mIsGameplayLocked = true;
	}

	public static void EnableGameplayInput()
	{
		mIsGameplayLocked = false;
	}

	public static void EnableBroadCast(bool enable)
	{
		mIsBroadcastEnabled = enable;
	}

	public static void FilterInputOnTarget(GameObject target, bool flag = false)
	{
		RemoveFilterInputOnTarget();
		foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
		{
			if (canvas.isRootCanvas)
			{
				SetFilterGroup(canvas.gameObject, false);
			}
		}
		SetFilterGroup(target, true);
	}

	private static void SetFilterGroup(GameObject holder, bool isTarget)
	{
		CanvasGroup group = holder.GetComponent<CanvasGroup>();
		bool added = group == null;
		if (added)
		{
			group = holder.AddComponent<CanvasGroup>();
		}
		mFilterGroups.Add(new FilterGroup { Group = group, Added = added, BlocksRaycasts = group.blocksRaycasts, IgnoreParentGroups = group.ignoreParentGroups });
		group.blocksRaycasts = isTarget;
		group.ignoreParentGroups |= isTarget;
	}

	public static void FilterInputOnTarget(Component target, bool flag = false)
	{
		FilterInputOnTarget(target.gameObject, flag);
	}

	public static void RemoveFilterInputOnTarget()
	{
		// Backwards, so a group set twice gets its first values back; added groups go at once, so a
		// filter set in the same frame doesn't reuse them.
		for (int i = mFilterGroups.Count - 1; i >= 0; i--)
		{
			FilterGroup saved = mFilterGroups[i];
			if (saved.Group == null)
			{
				continue;
			}
			saved.Group.blocksRaycasts = saved.BlocksRaycasts;
			saved.Group.ignoreParentGroups = saved.IgnoreParentGroups;
			if (saved.Added)
			{
				Object.DestroyImmediate(saved.Group);
			}
		}
		mFilterGroups.Clear();
	}

	public static void LockAllHiddenObjects()
	{
		mAreHiddenObjectsLocked = true;
		mFilteredHiddenObject = null;
	}

	/// <summary>
	/// Every hidden object but this one (a HiddenObject) is locked.
	/// </summary>
	public static void FilterInputOnHiddenObject(MonoBehaviour hiddenObject)
	{
		mAreHiddenObjectsLocked = false;
		mFilteredHiddenObject = hiddenObject;
	}

	public static void RemoveFilterOnHiddenObject()
	{
		mAreHiddenObjectsLocked = false;
		mFilteredHiddenObject = null;
	}

	public static bool IsHiddenObjectLocked(MonoBehaviour hiddenObject)
	{
		return mAreHiddenObjectsLocked || (mFilteredHiddenObject != null && mFilteredHiddenObject != hiddenObject);
	}

	public static bool EveryHiddenObjectAreLocked()
	{
		return mAreHiddenObjectsLocked;
	}
}
