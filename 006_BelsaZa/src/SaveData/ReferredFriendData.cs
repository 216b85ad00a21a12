/*
 * Save record for a referred friend with a level, a long id and a reward-given flag, which default
 * to 0, an empty string and false.
 */
using System.Collections.Generic;
using Taldavex.Data;

namespace SaveData
{
	public class ReferredFriendData : DataComponent
	{
		public ReferredFriendData(IDictionary<string, object> data = null) : base(data) {}

		public Datum<int> Level {
			get {
				return GetOrCreateCachedDatum(1, "Level", () => 0);
			}
		}

		public Datum<string> LongSwrveId {
			get {
				return GetOrCreateCachedDatum(1, "LongSwrveId", () => string.Empty);
			}
		}

		public Datum<bool> RewardGiven {
			get {
				return GetOrCreateCachedDatum(1, "RewardGiven", () => false);
			}
		}
	}
}
