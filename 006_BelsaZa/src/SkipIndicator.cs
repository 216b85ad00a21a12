/*
 * Shows the mobile or the desktop skip cursor, matching the platform; either automatically in
 * Start or when another script calls Initialize.
 */
using UnityEngine;

public class SkipIndicator : MonoBehaviour
{
	[SerializeField]
	private GameObject mMobileCursor;
	[SerializeField]
	private GameObject mDesktopCursor;
	[SerializeField]
	private bool AutoInitialize;

	
	private void Start()
	{
		if (AutoInitialize)
		{
			Initialize();
		}
	}

	public void Initialize()
	{
		mMobileCursor.SetActive(PlatformConfig.IsMobile);
		mDesktopCursor.SetActive(!PlatformConfig.IsMobile);
	}
}
