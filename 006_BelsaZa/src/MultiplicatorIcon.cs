/*
 * Toggles which of three images is shown. mCurrentActive tracks the one enabled image: each method
 * disables it, enables its own image and records it. Calling a method while its image is already
 * current does nothing. Shine also plays the particle animation and this object's own Animation.
 */
using UnityEngine;

public class MultiplicatorIcon : MonoBehaviour
{

	[SerializeField]
	private UnityEngine.UI.Image mUnactiveIcon;
	[SerializeField]
	private UnityEngine.UI.Image mActiveIcon;
	[SerializeField]
	private UnityEngine.UI.Image mCurrentIcon;
	[SerializeField]
	private Animation mParticleAnimation;

	private UnityEngine.UI.Image mCurrentActive;

	private void Awake()
	{
		// Starts on the inactive icon; the images' enabled states are not changed here.
		mCurrentActive = mUnactiveIcon;
	}

	public void Activate()
	{
		if (mCurrentActive != mActiveIcon)
		{
			// Guards the first switch, in case nothing is recorded yet.
			if (mCurrentActive != null)
				mCurrentActive.enabled = false;

			mActiveIcon.enabled = true;
			mCurrentActive = mActiveIcon;
		}
	}

	public void Desactivate()
	{
		if (mCurrentActive != mUnactiveIcon)
		{
			if (mCurrentActive != null)
				mCurrentActive.enabled = false;
			
			mUnactiveIcon.enabled = true;
			mCurrentActive = mUnactiveIcon;
		}
	}

	public void Shine()
	{
		if(mCurrentActive != mCurrentIcon)
		{
			if (mCurrentActive != null)
				mCurrentActive.enabled = false;

			mCurrentIcon.enabled = true;
			mCurrentActive = mCurrentIcon;
			mParticleAnimation.Play();
			GetComponent<Animation>().Play();
		}
	}
}
