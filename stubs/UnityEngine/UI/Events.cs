// Stand-in for UnityEngine.Events: UnityEvent and UnityAction; listeners are kept and invoked in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract partial class UnityEventBase
	{
		internal readonly List<Delegate> mListeners = new List<Delegate>();

		public void RemoveAllListeners() { mListeners.Clear(); }
		internal void Add(Delegate d) { if (d != null) mListeners.Add(d); }
		internal void Remove(Delegate d) { mListeners.RemoveAll(x => x.Equals(d)); }
		// Listeners added while the event runs wait for the next invocation, as in the engine.
		internal Delegate[] Snapshot() { return mListeners.ToArray(); }
	}

	[Serializable]
	public partial class UnityEvent : UnityEventBase
	{
		public UnityEvent() { }
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
	}

	[Serializable]
	public abstract partial class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
	}
}
