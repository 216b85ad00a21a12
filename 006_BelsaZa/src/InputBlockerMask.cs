using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen graphic that takes every touch while the block count is above zero. Callers add
/// 1 to block and -1 to release, from anywhere, with or without a mask in the scene.
/// </summary>
public class InputBlockerMask : MonoBehaviour
{
	private static int mBlockValue;
	private static InputBlockerMask mInstance;

	public static void AddBlockValue(int value)
	{
		mBlockValue += value;

		if (mInstance != null)
		{
			mInstance.Refresh();
		}
	}

	public void Awake()
	{
		mInstance = this;
		Refresh();
	}

	public void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	private void Refresh()
	{
		GetComponent<Graphic>().enabled = mBlockValue > 0;
	}
}
