// Stand-in for Unity's yield instructions: Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class YieldInstruction { }

	public sealed partial class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal IEnumerator mRoutine;
		internal string mMethodName;
		internal object mWait;
		internal float mWaitUntil;
		internal bool mDone, mKilled;
		internal int mYieldFrame, mYieldStamp;
		internal Coroutine() { }
	}

	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed partial class WaitForEndOfFrame : YieldInstruction { }
	public sealed partial class WaitForFixedUpdate : YieldInstruction { }

	public abstract partial class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public partial class AsyncOperation : YieldInstruction
	{
		internal bool mIsDone;
		internal float mProgress;
		internal Action mOnActivate;
		internal int mReadyFrame = -1;
		public AsyncOperation() { }
		public virtual bool isDone { get { return mIsDone; } }
		public virtual float progress { get { return mIsDone ? 1f : mProgress; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;

		// Completes on the first frame step after the one where it was made, running its action then.
		internal void CompleteNextFrame(Action onActivate)
		{
			mOnActivate = onActivate;
			mReadyFrame = Runtime.sInFrame ? Time.frameCount : Time.frameCount - 1;
			Runtime.AddPendingOperation(this);
		}
		internal bool TryFinish()
		{
			if (mIsDone) return true;
			if (Time.frameCount <= mReadyFrame) return false;
			if (!allowSceneActivation) { mProgress = 0.9f; return false; }
			mIsDone = true;
			mProgress = 1f;
			if (mOnActivate != null) mOnActivate();
			return true;
		}
	}
}
