using System.Collections;

using UnityEngine;

namespace Taldavex.Promise {
  /// <summary>
  /// A collection of extension methods for unity.
  /// <summary>
  public static class UnityPromiseExtensions {

	/// <summary>
	/// Promisify an asynchronous operation, when it's done it runs the code within <paramref name="yieldInstr"/>.
	/// </summary>
	/// <param name="yieldInstr">The yield instruction to wait for.</param>
	public static IPromise Promisify(this YieldInstruction yieldInstr) {
	  // Wraps the instruction in a one-step coroutine so that it can be driven as a promise.
	  return YieldInstrWrapper(yieldInstr).Promisify();
	}

	/// <summary>
	/// A wrapper to allow yield instructions to be able to be resumed using promises.
	/// </summary>
	/// <returns>The <see cref="IEnumerator"/> to yield on.</returns>
	/// <param name="yieldInstr">The yield instruction to wait for and then resume on.</param>
	private static IEnumerator YieldInstrWrapper(YieldInstruction yieldInstr) {
	  // The single yield hands the instruction to Unity; the next step returns false, which
	  // completes the promise.
	  yield return yieldInstr;
	}
  }
}
