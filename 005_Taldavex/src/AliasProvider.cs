/*
 * Maps the aliases of one group to the ids they name on the server and keeps that map current.
 * Register resolves only aliases it has not seen before. Run starts a loop that resolves the whole
 * registered set again each period. Both paths go through Resolve, which splits the list into
 * batches and updates Aliases as each batch answers. OnChanged is raised once, after every batch
 * has resolved.
 */
using System;
using System.Collections.Generic;
using Taldavex.Promise;
using Taldavex.Requests.Entity;

namespace Taldavex
{
    /// <summary>
    /// Keeps the aliases of one group resolved: registered aliases are looked up on the server in
    /// batches, and looked up again every refresh period when that is above 0. An alias the server
    /// doesn't know maps to null. OnChanged gets the ids that aliases newly point to.
    /// </summary>
    public class AliasProvider
    {
        private readonly IContext mContext;
        private readonly string mGroup;
        private readonly int mBatchSize;
        private readonly float mRefreshSeconds;
        private readonly HashSet<string> mRegistered = new HashSet<string>();

        public readonly Dictionary<string, string> Aliases = new Dictionary<string, string>();

        public event Action<ICollection<string>> OnChanged;

        public AliasProvider(IContext ctx, string group, int batchSize, float refreshSeconds)
        {
            mContext = ctx;
            mGroup = group;
            mBatchSize = batchSize;
            mRefreshSeconds = refreshSeconds;
        }

        /// <summary>
        /// Aliases that are already registered are skipped, so registering the same list twice
        /// sends no second request. For an empty list the promise resolves at once.
        /// </summary>
        public IPromise Register(IContext ctx, IEnumerable<string> aliases)
        {
            var added = new List<string>();
            foreach (var alias in aliases)
            {
                if (mRegistered.Add(alias))
                    added.Add(alias);
            }
            return Resolve(ctx, added);
        }

        public void Run(IContext ctx)
        {
            // With a period of 0 or less, aliases are resolved only when they are registered. Each
            // pass copies mRegistered, so aliases registered later are included.
            if (mRefreshSeconds > 0f)
                PromiseExtensions.LoopPromise(ctx, () => Resolve(ctx, new List<string>(mRegistered)), TimeSpan.FromSeconds(mRefreshSeconds), -1);
        }

        private IPromise Resolve(IContext ctx, List<string> aliases)
        {
            var changed = new List<string>();
            var batches = new List<IPromise>();
            // Example: 5 aliases with a batch size of 2 give the ranges 0–1, 2–3 and 4, which
            // makes three requests.
            for (int start = 0; start < aliases.Count; start += mBatchSize)
            {
                var batch = aliases.GetRange(start, Math.Min(mBatchSize, aliases.Count - start));
                batches.Add(Alias.SendGetAliasesRequest(ctx, mGroup, batch).Then(res =>
                {
                    var found = res.Result.ThrowOrExtract().Aliases;
                    foreach (var alias in batch)
                    {
                        object value;
                        // A missing key and a non-string value both map to null.
                        var aliasOf = found.TryGetValue(alias, out value) ? value as string : null;
                        string known;
                        // An unchanged mapping, including one that stays null, is not reported.
                        if (Aliases.TryGetValue(alias, out known) && known == aliasOf)
                            continue;
                        Aliases[alias] = aliasOf;
                        // An alias that stops resolving is set to null in Aliases but is not
                        // passed to OnChanged.
                        if (aliasOf != null)
                            changed.Add(aliasOf);
                    }
                }));
            }
            // When rejects with the first batch failure, so the log line and OnChanged are
            // skipped. Batches that succeeded have already updated Aliases.
            return Deferred<object>.When(batches.ToArray()).Then(() =>
            {
                mContext.Logger.Silly("Aliases of " + mGroup + ": " + changed.Count + " changed of " + aliases.Count);
                if (changed.Count > 0 && OnChanged != null)
                    OnChanged(changed);
            });
        }
    }
}
