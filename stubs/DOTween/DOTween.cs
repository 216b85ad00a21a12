// Stand-in for the DOTween tweening library (DG.Tweening): a small tweener stepped each frame by a hidden runner MonoBehaviour.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		Linear,
		InCubic,
		OutCubic,
		OutQuad,
		OutCirc
	}

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public enum LogBehaviour
	{
		Default,
		Verbose,
		ErrorsOnly
	}

	/// <summary>
	/// What DOTween.Init returns; capacities only size the internal lists.
	/// </summary>
	public interface IDOTweenInit
	{
		IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
	}

	/// <summary>
	/// One running tween. Time runs in scaled seconds (Time.deltaTime).
	/// </summary>
	public abstract class Tween
	{
		internal float mDelay;
		internal float mDuration;
		internal int mLoops = 1;
		internal LoopType mLoopType = LoopType.Restart;
		internal Ease mEase = Ease.OutQuad;
		internal TweenCallback mOnComplete;
		internal TweenCallback mOnUpdate;
		internal TweenCallback mOnKill;

		float mDelayElapsed;
		float mElapsed;
		bool mStarted;
		internal bool mKilled;

		/// <summary>
		/// Stops the tween; with complete it first jumps to the end value and runs OnComplete.
		/// OnKill runs in both cases. A tween already killed is left alone.
		/// </summary>
		public void Kill(bool complete = false)
		{
			if (mKilled)
			{
				return;
			}
			if (complete && !IsInfinite)
			{
				Complete();
				return;
			}
			Finish(false);
		}

		bool IsInfinite { get { return mLoops < 0 || mLoops == int.MaxValue; } }

		internal void Complete()
		{
			if (mKilled || IsInfinite)
			{
				return;
			}
			if (!mStarted)
			{
				CaptureStart();
				mStarted = true;
			}
			// The last loop of a yoyo ends back at the start value when the loop count is even.
			bool backwards = mLoopType == LoopType.Yoyo && mLoops % 2 == 0;
			Apply(backwards ? 0f : 1f);
			if (mOnUpdate != null)
			{
				mOnUpdate();
			}
			Finish(true);
		}

		void Finish(bool completed)
		{
			mKilled = true;
			DOTween.Remove(this);
			if (completed && mOnComplete != null)
			{
				mOnComplete();
			}
			if (mOnKill != null)
			{
				mOnKill();
			}
		}

		/// <summary>
		/// Advances the tween by dt seconds: the delay first, then the eased value, loops and
		/// callbacks.
		/// </summary>
		internal void Step(float dt)
		{
			if (mKilled)
			{
				return;
			}
			if (mDelayElapsed < mDelay)
			{
				mDelayElapsed += dt;
				if (mDelayElapsed < mDelay)
				{
					return;
				}
				dt = mDelayElapsed - mDelay;
			}
			if (!mStarted)
			{
				CaptureStart();
				mStarted = true;
			}
			mElapsed += dt;

			int loop;
			float position;
			bool done;
			if (mDuration <= 0f)
			{
				loop = IsInfinite ? 0 : mLoops - 1;
				position = 1f;
				done = !IsInfinite;
			}
			else
			{
				loop = (int)(mElapsed / mDuration);
				position = (mElapsed - loop * mDuration) / mDuration;
				done = !IsInfinite && loop >= mLoops;
				if (done)
				{
					loop = mLoops - 1;
					position = 1f;
				}
			}

			bool backwards = mLoopType == LoopType.Yoyo && loop % 2 == 1;
			Apply(backwards ? 1f - position : position);
			if (mOnUpdate != null)
			{
				mOnUpdate();
			}
			if (done && !mKilled)
			{
				Finish(true);
			}
		}

		void Apply(float position)
		{
			SetValue(Evaluate(mEase, position));
		}

		internal abstract void CaptureStart();
		internal abstract void SetValue(float t);

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.InCubic:
					return t * t * t;
				case Ease.OutCubic:
					t -= 1f;
					return t * t * t + 1f;
				case Ease.OutQuad:
					return t * (2f - t);
				case Ease.OutCirc:
					t -= 1f;
					return (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
				default:
					return t;
			}
		}
	}

	public class Tweener : Tween
	{
		readonly Action mCapture;
		readonly Action<float> mApply;

		internal Tweener(Action capture, Action<float> apply, float duration)
		{
			mCapture = capture;
			mApply = apply;
			mDuration = duration;
		}

		internal override void CaptureStart() { mCapture(); }
		internal override void SetValue(float t) { mApply(t); }
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.mOnComplete = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.mOnUpdate = action; return t; }
		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.mOnKill = action; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.mDelay = delay; return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.mEase = ease; return t; }

		/// <summary>
		/// loops -1 (or int.MaxValue) repeats forever; a yoyo loop runs back to the start value.
		/// </summary>
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.mLoops = loops == 0 ? 1 : loops;
			t.mLoopType = loopType;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(() => target.position, x => target.position = x, endValue, duration);
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> sTweens = new List<Tween>();
		static DOTweenRunner sRunner;
		static bool sHadRunner;

		sealed class Init_ : IDOTweenInit
		{
			public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity)
			{
				if (sTweens.Capacity < tweenersCapacity)
				{
					sTweens.Capacity = tweenersCapacity;
				}
				return this;
			}
		}

		public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
		{
			EnsureRunner();
			return new Init_();
		}

		public static void Clear(bool destroy = false)
		{
			foreach (Tween t in sTweens)
			{
				t.mKilled = true;
			}
			sTweens.Clear();
		}

		/// <summary>
		/// Sends every finite tween to its end value and runs its OnComplete and OnKill.
		/// </summary>
		public static int CompleteAll()
		{
			int count = 0;
			foreach (Tween t in sTweens.ToArray())
			{
				if (!t.mKilled)
				{
					t.Complete();
					if (t.mKilled)
					{
						count++;
					}
				}
			}
			return count;
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			float start = 0f;
			return Add(new Tweener(() => start = getter(), t => setter(start + (endValue - start) * t), duration));
		}

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			int start = 0;
			return Add(new Tweener(() => start = getter(), t => setter((int)Math.Round(start + (endValue - start) * (double)t)), duration));
		}

		public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			Vector2 start = Vector2.zero;
			return Add(new Tweener(() => start = getter(), t => setter(Vector2.LerpUnclamped(start, endValue, t)), duration));
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			Vector3 start = Vector3.zero;
			return Add(new Tweener(() => start = getter(), t => setter(Vector3.LerpUnclamped(start, endValue, t)), duration));
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			Color start = new Color(0f, 0f, 0f, 0f);
			return Add(new Tweener(() => start = getter(), t => setter(Color.LerpUnclamped(start, endValue, t)), duration));
		}

		/// <summary>
		/// Rotation tween towards Euler angles: the angles are interpolated from the start
		/// rotation's Euler angles.
		/// </summary>
		public static Tweener To(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration)
		{
			Vector3 start = Vector3.zero;
			return Add(new Tweener(() => start = getter().eulerAngles, t => setter(Quaternion.Euler(Vector3.LerpUnclamped(start, endValue, t))), duration));
		}

		public static Tweener To(DOGetter<Vector2Wrapper> getter, DOSetter<Vector2Wrapper> setter, Vector2 endValue, float duration)
		{
			Vector2 start = Vector2.zero;
			return Add(new Tweener(() => start = getter(), t => setter(Vector2.LerpUnclamped(start, endValue, t)), duration));
		}

		public static Tweener To(DOGetter<Vector3Wrapper> getter, DOSetter<Vector3Wrapper> setter, Vector3 endValue, float duration)
		{
			Vector3 start = Vector3.zero;
			return Add(new Tweener(() => start = getter(), t => setter(Vector3.LerpUnclamped(start, endValue, t)), duration));
		}

		static Tweener Add(Tweener tween)
		{
			EnsureRunner();
			sTweens.Add(tween);
			return tween;
		}

		internal static void Remove(Tween tween)
		{
			sTweens.Remove(tween);
		}

		/// <summary>
		/// Creates the hidden runner on first use, and again after the engine was reset (the old
		/// runner then reads as destroyed); the tweens of the old world are dropped with it.
		/// </summary>
		static void EnsureRunner()
		{
			if (sRunner != null)
			{
				return;
			}
			if (sHadRunner)
			{
				Clear();
			}
			GameObject go = new GameObject("[DOTween]");
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			sRunner = go.AddComponent<DOTweenRunner>();
			sHadRunner = true;
		}

		/// <summary>
		/// Steps the tweens alive at the start of the frame; a tween whose getter, setter or
		/// callback throws is logged and dropped.
		/// </summary>
		internal static void Step(float dt)
		{
			foreach (Tween t in sTweens.ToArray())
			{
				try
				{
					t.Step(dt);
				}
				catch (Exception e)
				{
					Debug.LogError("DOTween: tween dropped after an exception: " + e);
					t.mKilled = true;
					sTweens.Remove(t);
				}
			}
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>
	/// The hidden runner: its Update steps every tween by the frame's scaled delta time.
	/// </summary>
	public class DOTweenRunner : MonoBehaviour
	{
		void Update()
		{
			DOTween.Step(Time.deltaTime);
		}
	}
}

namespace DG.Tweening.Core.Surrogates
{
	public struct Vector2Wrapper
	{
		public Vector2 value;
		public Vector2Wrapper(Vector2 value) { this.value = value; }
		public static implicit operator Vector2(Vector2Wrapper v) { return v.value; }
		public static implicit operator Vector2Wrapper(Vector2 v) { return new Vector2Wrapper(v); }
	}

	public struct Vector3Wrapper
	{
		public Vector3 value;
		public Vector3Wrapper(Vector3 value) { this.value = value; }
		public static implicit operator Vector3(Vector3Wrapper v) { return v.value; }
		public static implicit operator Vector3Wrapper(Vector3 v) { return new Vector3Wrapper(v); }
	}
}

namespace DG.Tweening.Plugins.Options
{
	// Imported by the game (TournamentLeaderboardView); no option type is used.
	internal static class OptionsNamespace { }
}

namespace DOTweenFast
{
	// Imported by the game (SwapElementHelper); nothing in it is used.
	internal static class DOTweenFastNamespace { }
}
