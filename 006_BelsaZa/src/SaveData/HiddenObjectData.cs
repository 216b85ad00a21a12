/*
 * Holds the save record for one hidden-object scene: stars, scores and unlock, mastery and share
 * flags. Each value is a named datum created on first read with a default of zero or false.
 */
using System;
using System.Collections.Generic;
using Taldavex.Data;

namespace SaveData
{
	public class HiddenObjectData : DataComponent
	{
		public HiddenObjectData(IDictionary<string, object> json = null) : base(json) { }

		public Datum<double> TotalStars {
			get {
				return GetOrCreateCachedDatum(1, "TotalStars", () => 0.0);
			}
		}

		public Datum<int> TotalScore {
			get {
				return GetOrCreateCachedDatum(1, "TotalScore", () => 0);
			}
		}

		public Datum<int> HighScore {
			get {
				return GetOrCreateCachedDatum(1, "HighScore", () => 0);
			}
		}
		public Datum<bool> UnlockAnimationViewed {
			get {
				return GetOrCreateCachedDatum(1, "UnlockAnimationViewed", () => false);
			}
		}
		
		public Datum<int> FlooredStars {
			get
			{
				if (!HasDatum("FlooredStars"))
				{
					// FlooredStars is computed rather than stored, so TotalStars 2.7 gives 2.
					CachedDatum<int> datum = new CachedDatum<int>(() => (int)Math.Floor(TotalStars.Get()));

					// The value is recomputed whenever TotalStars changes. The handler is attached
					// once, because later reads find the datum through HasDatum and skip this
					// block.
					TotalStars.OnChanged += (oldValue, newValue) => datum.Update();

					mDatums["FlooredStars"] = datum;
				}

				return GetDatum<CachedDatum<int>>("FlooredStars");
			}
		}
		
		public Datum<bool> IsMasterized {
			get {
				return GetOrCreateCachedDatum(1, "IsMasterized", () => false);
			}
		}

		public Datum<bool> IsShared {
			get {
				return GetOrCreateCachedDatum(1, "IsShared", () => false);
			}
		}
	}
}
