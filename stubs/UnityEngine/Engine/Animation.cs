// Stand-in for UnityEngine's legacy Animation (clips by name, play/queue/stop timed in scaled time; poses are not applied), AnimationCurve, Keyframe and the Animator (parameters and the state last played are kept).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

	public partial struct Keyframe
	{
		float mTime, mValue, mInTangent, mOutTangent;
		public Keyframe(float time, float value) { mTime = time; mValue = value; mInTangent = 0f; mOutTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { mTime = time; mValue = value; mInTangent = inTangent; mOutTangent = outTangent; }
		public float time { get { return mTime; } set { mTime = value; } }
		public float value { get { return mValue; } set { mValue = value; } }
		public float inTangent { get { return mInTangent; } set { mInTangent = value; } }
		public float outTangent { get { return mOutTangent; } set { mOutTangent = value; } }
	}

	// Keys are kept sorted by time; between keys the curve is a cubic Hermite spline over the keys'
	// tangents, and before the first or after the last key it holds the end value.
	[Serializable]
	public partial class AnimationCurve
	{
		Keyframe[] mKeys;
		public AnimationCurve() { mKeys = new Keyframe[0]; }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return (Keyframe[])mKeys.Clone(); }
			set { mKeys = value != null ? (Keyframe[])value.Clone() : new Keyframe[0]; Array.Sort(mKeys, (a, b) => a.time.CompareTo(b.time)); }
		}
		public int length { get { return mKeys.Length; } }
		public Keyframe this[int index] { get { return mKeys[index]; } }

		public float Evaluate(float time)
		{
			int n = mKeys.Length;
			if (n == 0) return 0f;
			if (n == 1 || time <= mKeys[0].time) return mKeys[0].value;
			if (time >= mKeys[n - 1].time) return mKeys[n - 1].value;
			int i = 1;
			while (mKeys[i].time < time) i++;
			Keyframe k0 = mKeys[i - 1], k1 = mKeys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt
				+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
		}
	}

	public sealed partial class AnimationClip : Object
	{
		float mLength;
		public AnimationClip() { }

		// The engine measures a clip from its curves; a host that builds a clip may also set it.
		public float length { get { return mLength; } set { mLength = value; } }
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; }

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			// The curve here only stretches the clip's length to the time of its last key and is
			// not kept. Unity stores the curve so that playing the clip drives that property.
			if (curve != null && curve.length > 0) mLength = Mathf.Max(mLength, curve[curve.length - 1].time);
		}
		/// <summary>
		/// The body is empty here, so nothing changes. Unity sets the properties the clip animates
		/// on the GameObject to their values at that time.
		/// </summary>
		public void SampleAnimation(GameObject go, float time) { }
	}

	// Serializable so that Instantiate gives a cloned Animation its own states.
	[Serializable]
	public sealed partial class AnimationState
	{
		internal Animation mOwner;
		internal bool mPlaying;
		internal float mEndedAt = float.MinValue, mQueuedAt;
		float mTime, mSpeed = 1f, mStamp;

		internal AnimationState(Animation owner, AnimationClip clip, string name) { mOwner = owner; this.clip = clip; this.name = name; }

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float speed { get { return mSpeed; } set { Advance(); mSpeed = value; } }
		public float time { get { Advance(); return mTime; } set { Advance(); mTime = value; } }
		public float normalizedTime { get { float l = length; return l > 0f ? time / l : 0f; } set { time = value * length; } }
		public bool enabled { get { Advance(); return mPlaying; } set { Advance(); mPlaying = value; } }

		WrapMode EffectiveWrap
		{
			get
			{
				WrapMode w = wrapMode;
				if (w == WrapMode.Default && clip != null) w = clip.wrapMode;
				if (w == WrapMode.Default && mOwner != null) w = mOwner.wrapMode;
				return w;
			}
		}

		internal void Start(float at) { mPlaying = true; mStamp = at; Advance(); }
		internal void Halt() { mPlaying = false; mTime = 0f; }

		// Moves the time on by the scaled time passed since it was last looked at; a clip that
		// neither loops nor clamps forever stops at its end (or at its start when played backwards)
		// and goes back to the start.
		internal void Advance()
		{
			float now = Time.time;
			if (!mPlaying) { mStamp = now; return; }
			float dt = now - mStamp;
			if (dt <= 0f) return;
			mStamp = now;
			mTime += dt * mSpeed;
			WrapMode w = EffectiveWrap;
			if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return;
			float len = length;
			if (mSpeed > 0f && mTime >= len) { mEndedAt = now - (mTime - len) / mSpeed; Halt(); }
			else if (mSpeed < 0f && mTime <= 0f) { mEndedAt = now + mTime / mSpeed; Halt(); }
		}
	}

	public sealed partial class Animation : Behaviour
	{
		List<AnimationState> mStates = new List<AnimationState>();
		readonly List<AnimationState> mQueue = new List<AnimationState>();
		AnimationClip mClip;

		public WrapMode wrapMode { get; set; }
		public AnimationClip clip
		{
			get { return mClip; }
			set { mClip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
		}

		public AnimationState this[string name]
		{
			get { foreach (AnimationState s in mStates) if (s.name == name) return s; return null; }
		}

		// Starts queued clips once every other clip has finished, from the moment the last one ended.
		void Advance()
		{
			float lastEnd = float.MinValue;
			foreach (AnimationState s in mStates)
			{
				s.Advance();
				if (s.mPlaying && !mQueue.Contains(s)) return;
				lastEnd = Mathf.Max(lastEnd, s.mEndedAt);
			}
			if (mQueue.Count == 0) return;
			AnimationState next = mQueue[0];
			mQueue.RemoveAt(0);
			next.Start(Mathf.Clamp(lastEnd, next.mQueuedAt, Time.time));
			Advance();
		}

		public bool isPlaying
		{
			get { Advance(); if (mQueue.Count > 0) return true; foreach (AnimationState s in mStates) if (s.mPlaying) return true; return false; }
		}
		public bool IsPlaying(string name) { Advance(); AnimationState s = this[name]; return s != null && (s.mPlaying || mQueue.Contains(s)); }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			RemoveClip(newName);
			mStates.Add(new AnimationState(this, clip, newName));
		}
		public void RemoveClip(string clipName) { mStates.RemoveAll(s => s.name == clipName); mQueue.RemoveAll(s => s.name == clipName); }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }

		public bool Play() { return mClip != null && Play(mClip.name); }
		public bool Play(PlayMode mode) { return mClip != null && Play(mClip.name, mode); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			Advance();
			AnimationState state = this[animation];
			if (state == null) { Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			mQueue.Clear();
			foreach (AnimationState s in mStates) if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) s.Halt();
			if (!state.mPlaying) state.Start(Time.time);
			return true;
		}

		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers); }
		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			Advance();
			AnimationState state = this[animation];
			if (state == null) return null;
			mQueue.Remove(state);
			if (queue == QueueMode.PlayNow || !isPlaying) { state.Halt(); state.Start(Time.time); }
			else { state.mQueuedAt = Time.time; mQueue.Add(state); }
			return state;
		}

		public void Stop() { mQueue.Clear(); foreach (AnimationState s in mStates) s.Halt(); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { mQueue.Remove(s); s.Halt(); } }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
		/// <summary>
		/// No pose is written here; the call only brings the states' times and the queue up to
		/// date. Unity's Sample applies the current animation state to the animated objects.
		/// </summary>
		public void Sample() { Advance(); }
	}

	public partial class Avatar : Object { }

	public partial struct AnimatorStateInfo
	{
		internal string mName;
		public bool IsName(string name)
		{
			if (mName == null) return false;
			return name == mName || name == "Base Layer." + mName;
		}
	}

	public partial class Animator : Behaviour
	{
		readonly Dictionary<int, bool> mBools = new Dictionary<int, bool>();
		readonly Dictionary<int, string> mStates = new Dictionary<int, string>();

		public AnimatorCullingMode cullingMode { get; set; }

		// A stable hash of the name (FNV-1a), so string and hash forms reach the same parameter.
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
				return (int)h;
			}
		}

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { mBools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { bool v; return mBools.TryGetValue(id, out v) && v; }

		// No state machine runs, so a trigger stays set until it is reset.
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { mBools[id] = true; }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { mBools[id] = false; }

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		/// <summary>
		/// This stub ignores normalizedTime and only records the state name for the layer, with -1
		/// stored as layer 0. Unity moves the state machine into that state, starting at the given
		/// normalized time.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime) { mStates[layer < 0 ? 0 : layer] = stateName; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			string n;
			// The info carries only the name last given to Play for that layer, so IsName is false
			// until Play is called. Unity reports the state the machine is in, including the
			// default state, along with its timing.
			if (mStates.TryGetValue(layerIndex, out n)) info.mName = n;
			return info;
		}
	}
}
