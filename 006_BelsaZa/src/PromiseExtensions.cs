using Taldavex;
using Taldavex.Promise;
using System.Diagnostics;

/// <summary>
/// Shortcuts over the Taldavex promise API that fill in the shared context and a caller stack frame.
/// </summary>
public static class PromiseExtensions
{
		public static void Done(this IPromise promise) {
			// The caller's frame is captured only when promise tracing is on, so normal builds
			// skip the stack walk.
			promise.Done (TaldavexSingleton.Context, 0, null, Taldavex.Promise.PromiseExtensions.mPromiseTraceLevel > 0 ? new StackFrame (1, true) : null);
		}
		
		public static void Done(this IPromise promise, string executionName) {
			promise.Done (TaldavexSingleton.Context, 0, executionName, Taldavex.Promise.PromiseExtensions.mPromiseTraceLevel > 0 ? new StackFrame (1, true) : null);
		}

		public static IPromise<T> Generalize<T, U>(this IPromise<U> promise) where U : T
		{
				// Widens a promise of a derived type to one of its base type by re-resolving with
				// the same value.
				return promise.ThenAsync(val => Deferred<T>.Success(val));
		}
}
