using BelsaZa;
using UnityEngine;

/// <summary>
/// The game's input locks. GUI input is the input of the open GUI views; gameplay input is read
/// through IsLocked; hidden objects can be locked all at once or all but one. The flags callers
/// pass with GUI input, and the target filters, are taken but have no effect here.
/// </summary>
public static class LockInputManager
{
	private static bool mIsGameplayLocked;
	private static bool mIsBroadcastEnabled = true;
	private static bool mAreHiddenObjectsLocked;
	private static MonoBehaviour mFilteredHiddenObject;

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
	}

	public static void FilterInputOnTarget(Component target, bool flag = false)
	{
		FilterInputOnTarget(target.gameObject, flag);
	}

	public static void RemoveFilterInputOnTarget()
	{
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
