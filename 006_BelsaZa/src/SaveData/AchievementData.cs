/*
 * Holds one achievement's saved state as cached datums, each created with a default when first
 * read: false for the flags and 0 for progress.
 */
using Taldavex.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using SaveData;

namespace SaveData
{
    public class AchievementData : DataComponent
    {
        public AchievementData(IDictionary<string, object> data = null)
            : base(data)
        {
        }

        public Datum<bool> ShouldSync
        {
            get
            {
                // Stored under the key SyncNeeded, not under the property's name.
                return GetOrCreateCachedDatum<bool>("SyncNeeded", () => { return false; });
            }
        }

        public Datum<bool> Completed
        {
            get
            {
                return GetOrCreateCachedDatum<bool>("Completed", () => { return false; });
            }
        }

        public Datum<bool> Shown
        {
            get
            {
                return GetOrCreateCachedDatum<bool>("Shown", () => { return false; });
            }
        }

        public Datum<int> Progress
        {
            get
            {
                return GetOrCreateCachedDatum<int>("Progress", () => { return 0; });
            }
        }
    }
}
