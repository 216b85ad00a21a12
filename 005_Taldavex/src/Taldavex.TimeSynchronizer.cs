/*
 * Tracks a clock offset against the server. Run repeatedly requests the server time, and
 * UpdateTime turns each reply into a delta (server time minus local UTC now) that is passed to
 * OnDeltaUpdated subscribers. Time and Ticks add whatever QueryDelta returns to the local UTC
 * clock. UpdateTime never changes QueryDelta, so a received delta affects Time only if the caller
 * feeds it back through QueryDelta.
 */
using System;
using System.Diagnostics;

using Taldavex.Promise;
using Taldavex.Functional;
using Taldavex.HardcodedNetworkServiceSample.Network;

namespace Taldavex
{
    public class TimeSynchronizer
    {
        internal bool IsTest { get; set; }
        public Func<TimeSpan> QueryDelta { get; set; }

        /// <summary>
        /// Starts as an empty lambda, so invoking it never hits a null delegate, even after every
        /// external handler is removed.
        /// </summary>
        Action<TimeSpan> mOnDeltaUpdated = (c) => {};

        public event Action<TimeSpan> OnDeltaUpdated
        {
            add
            {
                mOnDeltaUpdated += value;
            }

            remove
            {
                mOnDeltaUpdated -= value;
            }
        }

        public DateTime Time {
            get {
                return System.DateTime.UtcNow + QueryDelta();
            }
        }

        public long Ticks {
            get {
                return this.Time.Ticks;
            }
        }

        public TimeSynchronizer(Func<TimeSpan> queryDelta = null, Action<TimeSpan> onDeltaUpdated = null)
        {
            // Without a supplied function, reading Time or Ticks throws NotImplementedException.
            this.QueryDelta = queryDelta == null ? () => { throw new NotImplementedException(); } : queryDelta;
            if (onDeltaUpdated != null)
                this.OnDeltaUpdated += onDeltaUpdated;
        }

        public void Run(IContext ctx, TimeSpan iterDelay)
        {
            PromiseExtensions.LoopPromise(
                ctx,
                () => Taldavex.HardcodedNetworkServiceSample.Network.Test.SendTimeRequest(ctx, null)
                        .Then(this.UpdateTime)
                        .Catch((ex) => ctx.Logger.Debug(ex.ToString())),
                iterDelay,
                this.IsTest == true ? 1 : -1);
        }

        private void UpdateTime(Response<Taldavex.HardcodedNetworkServiceSample.Network.Test.TimeResponse> response)
        {
            // A failed response throws its stored exception here, so no delta is published from an
            // error.
            var result = response.Result.ThrowOrExtract();
            // Example: the server reports 12:00:05 while local UTC is 12:00:02, which gives a
            // delta of +3 seconds.
            var delta = result.Time - System.DateTime.UtcNow;
            this.mOnDeltaUpdated(delta);
        }

    }
}
