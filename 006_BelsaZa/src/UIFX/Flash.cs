using UnityEngine;

namespace UIFX
{
	/// <summary>
	/// Plays one flash each time it is enabled, then disables itself. The flash lasts as long as
	/// mAnimation, played on this object's Animation, or mDuration when there is no clip. The
	/// material given is not kept: nothing here draws.
	/// </summary>
	public class Flash : MonoBehaviour
	{
		private const string FlashClipName = "Flash";

		public AnimationClip mAnimation;
		[SerializeField] private float mDuration = 0.5f;

		private float mTime;

		public void SetMaterial(Material material)
		{
		}

		private void OnEnable()
		{
			mTime = 0f;
			if (mAnimation != null)
			{
				Animation anim = gameObject.GetOrAddComponent<Animation>();
				anim.AddClip(mAnimation, FlashClipName);
				anim.Play(FlashClipName);
			}
		}

		private void Update()
		{
			mTime += Time.deltaTime;
			float length = mAnimation != null ? mAnimation.length : mDuration;
			if (mTime >= length)
			{
				enabled = false;
			}
		}
	}
}
