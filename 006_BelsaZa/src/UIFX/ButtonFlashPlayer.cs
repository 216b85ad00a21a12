using UnityEngine;

namespace UIFX
{
	/// <summary>
	/// Sweeps one flash over its button each time it is enabled, for mDuration seconds, then
	/// disables itself. Nothing is drawn here.
	/// </summary>
	public class ButtonFlashPlayer : MonoBehaviour
	{
		[SerializeField] private float mDuration = 0.5f;

		private float mTime;

		private void OnEnable()
		{
			mTime = 0f;
		}

		private void Update()
		{
			mTime += Time.deltaTime;
			if (mTime >= mDuration)
			{
				enabled = false;
			}
		}
	}
}
