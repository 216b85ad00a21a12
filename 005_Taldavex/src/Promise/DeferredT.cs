using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Taldavex.Functional;

namespace Taldavex.Promise
{
    /// <summary>
    /// A promise settled by hand with Resolve, Reject or Complete, from any thread. Callbacks run
    /// only when the promise is stepped (MoveNext) after it settled, even those added once it
    /// settled, so with a context they run on the thread that steps it. A promise made by a chain
    /// method steps the promise it waits on, so stepping the end of a chain drives all of it.
    /// </summary>
    public class Deferred<T> : IPromise<T>
    {
        protected readonly object Lock = new object();

        private readonly string mName;
        private readonly StackFrame mTrace;
        private readonly List<Action<Exceptional<T>>> mCallbacks = new List<Action<Exceptional<T>>>();
        private Exceptional<T> mResult;
        private IEnumerator mWaitOn;
        private bool mRethrow;

        public Deferred() : this("Deferred", null)
        {
        }

        public Deferred(string name, StackFrame trace)
        {
            mName = name;
            mTrace = trace;
        }

        public static IPromise<T> Success(T value)
        {
            var deferred = new Deferred<T>("Success", null);
            deferred.Resolve(value);
            return deferred;
        }

        public static IPromise<T> Failure(Exception ex)
        {
            var deferred = new Deferred<T>("Failure", null);
            deferred.Reject(ex);
            return deferred;
        }

        /// <summary>
        /// Resolves once delay has passed, as it is stepped (Done runs it on the context).
        /// </summary>
        public static IPromise<T> Delayed(TimeSpan delay)
        {
            return new PromisifyCoroutine<T>(WaitFor(delay));
        }

        private static IEnumerator WaitFor(TimeSpan delay)
        {
            var end = DateTime.UtcNow + delay;
            while (DateTime.UtcNow < end)
                yield return null;
        }

        /// <summary>
        /// Settles once every promise has settled: rejected with the first failure seen, else
        /// resolved.
        /// </summary>
        public static IPromise When(params IPromise[] promises)
        {
            var all = new Deferred<object>("When", null);
            int pending = promises.Length;
            Exception failure = null;
            if (pending == 0)
            {
                all.Resolve(null);
                return all;
            }

            var steps = new IEnumerator[promises.Length];
            for (int i = 0; i < promises.Length; i++)
            {
                steps[i] = promises[i]
                    .Catch(ex => Interlocked.CompareExchange(ref failure, ex, null))
                    .Then(() =>
                    {
                        if (Interlocked.Decrement(ref pending) > 0)
                            return;
                        if (failure != null)
                            all.Reject(failure);
                        else
                            all.Resolve(null);
                    });
            }
            all.mWaitOn = StepAll(steps);
            return all;
        }

        private static IEnumerator StepAll(IEnumerator[] steps)
        {
            while (true)
            {
                foreach (var step in steps)
                    step.MoveNext();
                yield return null;
            }
        }

        public bool Completed
        {
            get
            {
                lock (Lock)
                    return mResult != null;
            }
        }

        public bool IgnoreDurationThreshold { get; set; }

        public string Trace()
        {
            if (mTrace == null)
                return mName;
            return string.Format("{0} ({1}:{2} {3})", mName, mTrace.GetFileName(), mTrace.GetFileLineNumber(), mTrace.GetMethod());
        }

        public void Resolve(T value = default(T))
        {
            Complete(Exceptional<T>.Value(value));
        }

        public void Reject(Exception ex)
        {
            Complete(Exceptional<T>.Exception(ex));
        }

        /// <summary>
        /// Settles the promise; only the first outcome counts.
        /// </summary>
        public IPromise<T> Complete(Exceptional<T> result)
        {
            lock (Lock)
            {
                if (mResult == null)
                    mResult = result;
            }
            return this;
        }

        protected void DequeueCallbacks()
        {
            Action<Exceptional<T>>[] callbacks;
            Exceptional<T> result;
            lock (Lock)
            {
                if (mResult == null || mCallbacks.Count == 0)
                    return;
                callbacks = mCallbacks.ToArray();
                mCallbacks.Clear();
                result = mResult;
            }
            foreach (var callback in callbacks)
                callback(result);
        }

        private void AddCallback(Action<Exceptional<T>> callback)
        {
            lock (Lock)
                mCallbacks.Add(callback);
        }

        private Deferred<U> Chain<U>(string name, StackFrame trace)
        {
            var next = new Deferred<U>(name, trace);
            next.mWaitOn = this;
            return next;
        }

        /// <summary>
        /// Settles this promise as the inner one settles, stepping it meanwhile.
        /// </summary>
        private void Follow(IPromise<T> inner)
        {
            var forward = inner.Finally<T>(result =>
            {
                Complete(result);
                return result;
            });
            lock (Lock)
                mWaitOn = forward;
        }

        private void Follow(IPromise inner)
        {
            var forward = inner
                .Then(() => Resolve())
                .Catch(Reject);
            lock (Lock)
                mWaitOn = forward;
        }

        /// <summary>
        /// A promise settled with what map makes of this one's outcome; a throw in map rejects it.
        /// </summary>
        private Deferred<U> Map<U>(string name, StackFrame trace, Func<Exceptional<T>, Exceptional<U>> map)
        {
            var next = Chain<U>(name, trace);
            AddCallback(r =>
            {
                var mapped = FunctionalExtensions.TryRun(() => map(r));
                next.Complete(mapped.IsLeft ? Exceptional<U>.Exception(mapped.LeftValue) : mapped.RightValue);
            });
            return next;
        }

        /// <summary>
        /// A promise that, once this one resolves, follow makes track the promise it starts from the value; a rejection or a throw rejects it.
        /// </summary>
        private Deferred<U> Await<U>(Action<Deferred<U>, T> follow)
        {
            var outer = Chain<U>("ThenAsync", null);
            AddCallback(r =>
            {
                if (r.IsLeft)
                {
                    outer.Reject(r.LeftValue);
                    return;
                }
                try
                {
                    follow(outer, r.RightValue);
                }
                catch (Exception ex)
                {
                    outer.Reject(ex);
                }
            });
            return outer;
        }

        public IPromise<T> Then(Action onResolved)
        {
            return Then((T value) => onResolved());
        }

        IPromise IPromise.Then(Action onResolved)
        {
            return Then(onResolved);
        }

        public IPromise<T> Then(Action<T> onResolved)
        {
            return Then<T>(value =>
            {
                onResolved(value);
                return value;
            });
        }

        /// <summary>
        /// Runs each action in turn on the value.
        /// </summary>
        public IPromise<T> Then(Action<T>[] onResolved)
        {
            return Then((T value) =>
            {
                foreach (var action in onResolved)
                {
                    action(value);
                }
            });
        }

        public IPromise<U> Then<U>(Func<T, U> onResolved, StackFrame trace = null)
        {
            return Map<U>("Then", trace, r => r.ApplyRight(onResolved));
        }

        public IPromise ThenAsync(Func<IPromise> next)
        {
            return ThenAsync(value => next());
        }

        public IPromise<U> ThenAsync<U>(Func<IPromise<U>> next)
        {
            return ThenAsync(value => next());
        }

        public IPromise ThenAsync(Func<T, IPromise> next)
        {
            return Await<object>((outer, value) => outer.Follow(next(value)));
        }

        public IPromise<U> ThenAsync<U>(Func<T, IPromise<U>> next)
        {
            return Await<U>((outer, value) => outer.Follow(next(value)));
        }

        public IPromise<T> Catch(Action<Exception> onRejected = null)
        {
            return Map<T>("Catch", null, r =>
            {
                if (!r.IsLeft)
                    return r;
                if (onRejected != null)
                    onRejected(r.LeftValue);
                return Exceptional<T>.Value(default(T));
            });
        }

        IPromise IPromise.Catch(Action<Exception> onRejected)
        {
            return Catch(onRejected);
        }

        public IPromise<T> Finally(Action onSettled)
        {
            return Map<T>("Finally", null, r =>
            {
                onSettled();
                return r;
            });
        }

        IPromise IPromise.Finally(Action onSettled)
        {
            return Finally(onSettled);
        }

        public IPromise<U> Finally<U>(Func<Exceptional<T>, Exceptional<U>> onSettled)
        {
            return Map("Finally", null, onSettled);
        }

        public void Done(IContext ctx, float waitForSeconds = 0, string executionName = null, StackFrame trace = null)
        {
            var done = Chain<T>(executionName ?? mName, trace ?? mTrace);
            done.mRethrow = true;
            done.IgnoreDurationThreshold = IgnoreDurationThreshold;
            AddCallback(r => done.Complete(r));
            ctx.Run(done, waitForSeconds, executionName);
        }

        /// <summary>
        /// Steps what this promise waits on; once settled, runs the callbacks and returns false.
        /// </summary>
        public virtual bool MoveNext()
        {
            IEnumerator waitOn;
            lock (Lock)
                waitOn = mResult == null ? mWaitOn : null;
            if (waitOn != null)
                waitOn.MoveNext();

            Exceptional<T> result;
            lock (Lock)
                result = mResult;
            if (result == null)
                return true;

            DequeueCallbacks();
            // The end of a chain run by Done reports its failure once, through the runner.
            if (mRethrow && result.IsLeft)
            {
                mRethrow = false;
                throw result.LeftValue;
            }
            return false;
        }

        public virtual void Reset()
        {
            throw new NotSupportedException();
        }

        public object Current
        {
            get { return null; }
        }
    }
}
