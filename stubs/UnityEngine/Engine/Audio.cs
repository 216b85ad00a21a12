// Stand-in for UnityEngine's AudioSource, AudioListener and AudioClip: no sound is played; the play position follows scaled time while "playing".
namespace UnityEngine
{
	public sealed partial class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed partial class AudioListener : Behaviour { }

	public sealed partial class AudioSource : Behaviour
	{
		bool mPlaying;
		float mTime, mStamp;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }

		// The position moves on with scaled time while playing and stops at the clip's end unless looping.
		public float time
		{
			get
			{
				if (!mPlaying) return mTime;
				float t = mTime + (Time.time - mStamp);
				float len = clip != null ? clip.length : 0f;
				if (len > 0f && t >= len) t = loop ? t % len : len;
				return t;
			}
			set { mTime = value; mStamp = Time.time; }
		}
		public void Play() { mTime = 0f; mStamp = Time.time; mPlaying = true; }
		public void Stop() { mPlaying = false; mTime = 0f; }
	}
}
