using System;
using System.Collections;
using System.Diagnostics;
using Taldavex.Functional;

namespace Taldavex.Promise
{
    /// <summary>
    /// A result that arrives later. A promise is an IEnumerator: each MoveNext advances whatever it
    /// waits on and runs its callbacks once settled, so a context steps it through IContext.Run
    /// (Done does that for the end of a chain).
    /// </summary>
    public interface IPromise : IEnumerator
    {
        bool Completed { get; }

        /// <summary>
        /// True for promises expected to run long, so the context does not warn about them.
        /// </summary>
        bool IgnoreDurationThreshold { get; }

        string Trace();

        IPromise Then(Action onResolved);

        IPromise ThenAsync(Func<IPromise> next);

        IPromise<U> ThenAsync<U>(Func<IPromise<U>> next);

        /// <summary>
        /// Runs the handler on a rejection and resolves the returned promise after it, so the chain
        /// goes on. Without a handler the failure is simply dropped.
        /// </summary>
        IPromise Catch(Action<Exception> onRejected = null);

        /// <summary>
        /// Runs the action on either outcome and passes the outcome on unchanged.
        /// </summary>
        IPromise Finally(Action onSettled);

        /// <summary>
        /// Ends a chain: the context steps it until it settles, and a rejection goes to ctx.Throw.
        /// </summary>
        void Done(IContext ctx, float waitForSeconds = 0, string executionName = null, StackFrame trace = null);
    }

    public interface IPromise<T> : IPromise
    {
        new IPromise<T> Then(Action onResolved);

        IPromise<T> Then(Action<T> onResolved);

        IPromise<T> Then(Action<T>[] onResolved);

        IPromise<U> Then<U>(Func<T, U> onResolved, StackFrame trace = null);

        IPromise ThenAsync(Func<T, IPromise> next);

        IPromise<U> ThenAsync<U>(Func<T, IPromise<U>> next);

        /// <summary>
        /// A handled rejection resolves to default(T).
        /// </summary>
        new IPromise<T> Catch(Action<Exception> onRejected = null);

        new IPromise<T> Finally(Action onSettled);

        /// <summary>
        /// Maps the outcome, success or failure, to the outcome of the returned promise.
        /// </summary>
        IPromise<U> Finally<U>(Func<Exceptional<T>, Exceptional<U>> onSettled);
    }
}
