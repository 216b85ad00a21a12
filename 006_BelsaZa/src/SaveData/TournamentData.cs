/*
 * Save record of tournament state: player count, progress toward a target, rank, reward type and
 * amount, and completion and reward flags. Each value is created on first read with a default.
 */
using System;
using System.Collections.Generic;
using Taldavex.Data;

namespace SaveData
{
	public class TournamentData : DataComponent
	{
		public TournamentData(IDictionary<string, object> data = null) : base(data) {}
		
		public Datum<int> PlayersCount {
			get {
				return GetOrCreateCachedDatum(1, "PlayersCount", () => 0);
			}
		}
		
		public Datum<bool> RewardsGiven {
			get {
				return GetOrCreateCachedDatum(1, "RewardsGiven", () => false);
			}
		}
		
		public Datum<bool> IsCompleted {
			get {
				return GetOrCreateCachedDatum(1, "IsCompleted", () => false);
			}
		}
		
		public Datum<int> LastCompletedID {
			get {
				// The default is int.MinValue, below every other int, rather than 0, which could
				// clash with a real id.
				return GetOrCreateCachedDatum(1, "LastCompletedID", () => int.MinValue);
			}
		}
		
		/// <summary>
		/// Uses the same int.MinValue default as LastCompletedID.
		/// </summary>
		public Datum<int> LastIDRewarded {
			get {
				return GetOrCreateCachedDatum(1, "LastIDRewarded", () => int.MinValue);
			}
		}
		
		public Datum<int> Progress {
			get {
				return GetOrCreateCachedDatum(1, "Progress", () => 0);
			}
		}
		
		public Datum<int> Target {
			get {
				return GetOrCreateCachedDatum(1, "Target", () => 0);
			}
		}
		
		public Datum<int> PlayerRank {
			get {
				return GetOrCreateCachedDatum(1, "PlayerRank", () => 0);
			}
		}
		
		public Datum<string> RewardType {
			get {
				return GetOrCreateCachedDatum(1, "RewardType", () => string.Empty);
			}
		}
		
		public Datum<int> RewardAmmount {
			get {
				return GetOrCreateCachedDatum(1, "RewardAmmount", () => 0);
			}
		}
	}
}
