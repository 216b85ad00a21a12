// Stand-in for UnityEngine.AnimationEvent and the events of an AnimationClip: a playing Animation sends each event's function to its GameObject when its time passes.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed partial class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	public sealed partial class AnimationClip
	{
		internal readonly List<AnimationEvent> mEvents = new List<AnimationEvent>();

		public void AddEvent(AnimationEvent evt) { mEvents.Add(evt); mEvents.Sort((a, b) => a.time.CompareTo(b.time)); }
	}

	public sealed partial class AnimationState
	{
		// The clip time up to which events were sent, while this state plays forward.
		float mEventTime = -1f;

		internal List<AnimationEvent> DueEvents()
		{
			List<AnimationEvent> due = new List<AnimationEvent>();
			bool wasPlaying = mPlaying;
			float from = mEventTime;
			float endedBefore = mEndedAt;
			Advance();
			if (clip == null || mSpeed <= 0f) { mEventTime = -1f; return due; }
			float to;
			if (mPlaying) to = mTime;
			else if (wasPlaying && mEndedAt != endedBefore) to = length;
			else { mEventTime = -1f; return due; }
			if (!wasPlaying || from > to) from = -1f;
			foreach (AnimationEvent e in clip.mEvents)
				if (e.time > from && e.time <= to) due.Add(e);
			mEventTime = mPlaying ? to : -1f;
			return due;
		}
	}

	public sealed partial class Animation
	{

		// Called by the frame loop: sends the events the playing clips passed since the last frame.
		internal static void SendDueEvents()
		{
			foreach (Object o in Runtime.FindObjectsOfType(typeof(Animation)))
			{
				Animation a = (Animation)o;
				if (!a.isActiveAndEnabled) continue;
				foreach (AnimationState s in a.mStates.ToArray())
					foreach (AnimationEvent e in s.DueEvents())
						a.gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
