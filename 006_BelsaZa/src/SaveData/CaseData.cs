/*
 * Holds one case's saved state as named datums, most created with a fixed default when first read.
 * Two values are derived rather than stored: SpentStars subtracts the cheat bonus stars from the
 * stored spent count, and StarsLeft subtracts that result from CachedStarsTotal. Each derived
 * datum is built once, kept in mDatums, and refreshed through OnChanged handlers on its sources.
 * StarsTotal is the only value whose default comes from the caller.
 */
using Taldavex.Data;
using System;
using System.Collections.Generic;
using SaveData;

namespace SaveData
{
    public class CaseData : DataComponent
    {
        public CaseData(IDictionary<string, object> json = null)
            : base(json)
            {
            }

        public Datum<int> CheatBonusStars
        {
            get
            {
                return GetOrCreateCachedDatum<int>("CheatBonusStars", () => { return 0; });
            }
        }

        /// <summary>
        /// The initializer runs only while no StarsTotal datum exists. Later calls return the
        /// stored datum and ignore their argument.
        /// </summary>
        public Datum<int> StarsTotal(Func<Datum<int>> initializer)
        {
            if (!HasDatum("StarsTotal"))
            {
                mDatums["StarsTotal"] = initializer();
            }
            return GetDatum<Datum<int>>("StarsTotal");
        }


        public Datum<int> CachedStarsTotal
        {
            get
            {
                return GetOrCreateCachedDatum<int>("CachedStarsTotal", () => { return 0; });
            }
        }

        public Datum<string> Progression
        {
            get
            {
                return GetOrCreateCachedDatum<string>("Progression", () => { return String.Empty; });
            }
        }

        /// <summary>
        /// Raw spent count, kept under the key SpentStars. Outside callers reach it only through
        /// the derived SpentStars.
        /// </summary>
        protected Datum<int> InternalSpentStars
        {
            get
            {
                return GetOrCreateCachedDatum<int>("SpentStars", () => { return 0; });
            }
        }

        public Datum<int> SpentStars
        {
            get
            {
                if (!HasDatum("ComputedSpentStars"))
                {
                    // The getter returns the stored count minus the bonus, and the setter shifts
                    // the stored count by the difference. For example, stored 10 with bonus 3
                    // reads 7; setting 9 adds 2 and stores 12, which reads as 9.
                    var datum = new CachedDatum<int>(() => { return InternalSpentStars.Get() - CheatBonusStars.Get(); }, (val)=>{ InternalSpentStars.Value += val - SpentStars.Get(); });
                    // Handlers are attached only when the derived datum is first created, so each
                    // source gets one handler per CaseData.
                    InternalSpentStars.OnChanged += (oldValue, newValue) =>
                                                                        {
                                                                            datum.Update();
                                                                        };
                    CheatBonusStars.OnChanged += (oldValue, newValue) =>
                                                                        {
                                                                            datum.Update();
                                                                        };
                    // Uses a key distinct from the raw SpentStars so the two entries don't
                    // collide.
                    mDatums["ComputedSpentStars"] = datum;
                }
                return GetDatum<CachedDatum<int>>("ComputedSpentStars");
            }
        }

        public Datum<int> StarsLeft
        {
            get
            {
                if (!HasDatum("StarsLeft"))
                {
                    // For example, a cached total of 20 and a derived spent count of 9 give 11. It
                    // reads CachedStarsTotal, not StarsTotal.
                    var datum = new CachedDatum<int>(() => { return CachedStarsTotal.Get() - SpentStars.Get(); });
                    // Listens to the derived SpentStars rather than to its sources, and reading it
                    // here creates that datum if needed.
                    SpentStars.OnChanged += (oldValue, newValue) =>
                                                                        {
                                                                            datum.Update();
                                                                        };
                    CachedStarsTotal.OnChanged += (oldValue, newValue) =>
                                                                        {
                                                                            datum.Update();
                                                                        };
                    mDatums["StarsLeft"] = datum;
                }
                return GetDatum<CachedDatum<int>>("StarsLeft");
            }
        }

        public Datum<bool> LockedToNewCaseAnimationViewed
        {
	        get
	        {
		        return GetOrCreateCachedDatum<bool>("LockedToNewCaseAnimationViewed", () => { return false; });
	        }
        }

        public Datum<bool> UnlockCaseAnimationViewed
        {
            get
            {
                return GetOrCreateCachedDatum<bool>("UnlockCaseAnimationViewed", () => { return false; });
            }
        }

        public Datum<bool> IsNewCase
        {
            get
            {
                return GetOrCreateCachedDatum<bool>("IsNewCase", () => { return false; });
            }
        }

        public Datum<bool> IsUnlockedCase
        {
            get
            {
                return GetOrCreateCachedDatum<bool>("IsUnlockedCase", () => { return false; });
            }
        }

        public Datum<bool> IsCompleted
        {
            get
            {
                return GetOrCreateCachedDatum<bool>("IsCompleted", () => { return false; });
            }
        }

        public Datum<bool> IsMastered
        {
            get
            {
                return GetOrCreateCachedDatum<bool>("IsMastered", () => { return false; });
            }
        }

        public Datum<long> CaseWallStartTime
        {
            get
            {
                return GetOrCreateCachedDatum<long>("CaseWallStartTime", () => { return 0; });
            }
        }

        public Datum<int> IAPs
        {
            get
            {
                return GetOrCreateCachedDatum<int>("IAPs", () => { return 0; });
            }
        }

        public Datum<float> Revenus
        {
            get
            {
                return GetOrCreateCachedDatum<float>("Revenus", () => { return 0; });
            }
        }

        public Datum<int> Sessions
        {
            get
            {
                return GetOrCreateCachedDatum<int>("Sessions", () => { return 0; });
            }
        }

        public Datum<int> CurrentChapter
        {
            get
            {
                // Chapters start at 1, unlike the other counters here, which start at 0.
                return GetOrCreateCachedDatum<int>("CurrentChapter", () => { return 1; });
            }
        }
    }
}
