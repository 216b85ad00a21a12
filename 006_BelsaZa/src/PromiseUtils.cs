using System;
using Taldavex.Promise;

/// <summary>
/// A flag as a lock at the head of a promise chain: Lock fails while the flag is set, so a second
/// chain started meanwhile is dropped, not queued; Unlock at the end clears the flag.
/// </summary>
public static class PromiseUtils
{
	public static IPromise Lock(ref bool locked)
	{
		if (locked)
		{
			return Deferred<object>.Failure(new InvalidOperationException("Already locked"));
		}

		locked = true;
		return Deferred<object>.Success(null);
	}

	public static IPromise Unlock(ref bool locked)
	{
		locked = false;
		return Deferred<object>.Success(null);
	}
}
