using System.Collections;
using UnityEngine;

namespace CoreEngine.BundleManager {

	// Common base class for async asset requests. It makes it possible so requests
	// can be yielded as if they were coroutines.
	public abstract class AsyncResourceRequest : IEnumerator {

		#region Public properties

		/// <summary>
		/// Object here is UnityEngine.Object, because of the using UnityEngine directive.
		/// </summary>
		public abstract Object Asset { get; }
		public abstract bool IsDone { get; }
		public abstract float Progress { get; }
		public abstract int Priority { get; set; }
		#endregion

		#region IEnumerator

		public object Current { get { return Asset; } }

		/// <summary>
		/// Returns true while the request is not done, so a coroutine that yields it waits until
		/// IsDone becomes true.
		/// </summary>
		public bool MoveNext() { return !IsDone; }

		public void Reset() { }

		#endregion
	}
}
