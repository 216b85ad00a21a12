/*
 * Turns an IEnumerator coroutine into a promise: each MoveNext call steps the wrapped coroutine
 * once, keeps its latest yielded value, and settles the promise when the coroutine ends or throws.
 * The extension methods wrap a coroutine as an object-typed or a T-typed promise.
 */
using System.Collections;
using System.Threading;

namespace Taldavex.Promise
{
    public class PromisifyCoroutine<T> : Deferred<T>
    {
        private IEnumerator mCoroutine;
        private T mLastValue;

        public T CurrentValue { get { return mLastValue; } }

        public PromisifyCoroutine(IEnumerator coroutine) : base("Coroutine", null)
        {
            mCoroutine = coroutine;
        }

        public override bool MoveNext()
        {
            // Holding Lock means only one caller steps the coroutine at a time.
            lock (Lock)
            {
                // After settling, the coroutine is not stepped again and true is returned.
                if (Completed) return true;

                bool hasNext = false;
                bool hasException = false;
                try
                {
                    hasNext = mCoroutine.MoveNext();
                }
                catch (System.Exception e)
                {
                    Reject(e);
                    hasException = true;
                }
                if (!hasNext) // 終了
                {
                    // The promise resolves with the last value yielded, or default(T) if nothing
                    // was yielded.
                    Resolve(mLastValue);
                }
                else if (!hasException)
                {
                    mLastValue = (T)mCoroutine.Current;
                }
                if (Completed)
                {
                    // Queued callbacks are run in the same step that settles the promise.
                    DequeueCallbacks();
                }
                return hasNext;
            }
        }

        public override void Reset()
        {
            mCoroutine.Reset();
        }
    }

    public static class PromisifyCoroutineExtension
    {
        public static IPromise Promisify(this IEnumerator coroutine)
        {
            return new PromisifyCoroutine<object>(coroutine);
        }

        public static IPromise<T> Promisify<T>(this IEnumerator coroutine)
        {
            return new PromisifyCoroutine<T>(coroutine);
        }
    }
}
