/*
 * Holds the claimed and seen step counters of an achievement family as cached datums, each created
 * at 0 when first read.
 */
using Taldavex.Data;
using System.Collections.Generic;
using UnityEngine;
using SaveData;

namespace SaveData
{
    public class AchievementFamilyData : DataComponent
    {
        public AchievementFamilyData(IDictionary<string, object> data = null)
            : base(data)
        {
        }

        public Datum<int> StepClaimed
        {
            get
            {
                return GetOrCreateCachedDatum<int>("StepClaimed", () => { return 0; });
            }
        }

        public Datum<int> StepSeen
        {
            get
            {
                return GetOrCreateCachedDatum<int>("StepSeen", () => { return 0; });
            }
        }
    }
}
