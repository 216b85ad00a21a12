using UnityEngine;

namespace UIFX
{
	/// <summary>
	/// Moves its object on an arc from where it stands to m_Destination in mDuration seconds, then
	/// leaves it there. The arc bows to the left of the straight path by a quarter of its length.
	/// </summary>
	public class SplineTranslation : MonoBehaviour
	{
		public Vector3 m_Destination;
		[SerializeField] private float mDuration = 1f;

		private bool mStarted;
		private Vector3 mStart;
		private Vector3 mControl;
		private float mTime;

		/// <summary>
		/// Starts a new trip from the current position.
		/// </summary>
		public void Init(Vector3 destination)
		{
			m_Destination = destination;
			mStarted = false;
		}

		private void Update()
		{
			if (!mStarted)
			{
				mStarted = true;
				mTime = 0f;
				mStart = transform.position;
				Vector3 path = m_Destination - mStart;
				mControl = Vector3.Lerp(mStart, m_Destination, 0.5f) + new Vector3(-path.y, path.x, 0f) * 0.25f;
			}

			if (mTime >= mDuration)
			{
				return;
			}

			mTime += Time.deltaTime;
			float t = mDuration > 0f ? Mathf.Clamp01(mTime / mDuration) : 1f;
			float u = 1f - t;
			transform.position = u * u * mStart + 2f * u * t * mControl + t * t * m_Destination;
		}
	}
}
