using System;
using System.Collections;

namespace Taldavex.Promise
{
    public static class PromiseExtensions
    {
        /// <summary>
        /// Above 0, callers attach stack frames to promises and the context warns about promises
        /// that run past its threshold.
        /// </summary>
        public static int mPromiseTraceLevel = 0;

        /// <summary>
        /// Runs the promise made by promiseFactory, waits delay after it settles, and repeats;
        /// iterations -1 repeats for ever. The loop runs on the context.
        /// </summary>
        public static IPromise LoopPromise(IContext ctx, Func<IPromise> promiseFactory, TimeSpan delay, int iterations)
        {
            var loop = new PromisifyCoroutine<object>(Loop(promiseFactory, delay, iterations));
            // A loop is meant to run long.
            loop.IgnoreDurationThreshold = true;
            loop.Done(ctx);
            return loop;
        }

        private static IEnumerator Loop(Func<IPromise> promiseFactory, TimeSpan delay, int iterations)
        {
            for (int i = 0; iterations < 0 || i < iterations; i++)
            {
                if (i > 0)
                {
                    var next = DateTime.UtcNow + delay;
                    while (DateTime.UtcNow < next)
                        yield return null;
                }
                var promise = promiseFactory();
                while (promise.MoveNext())
                    yield return null;
            }
        }
    }
}
