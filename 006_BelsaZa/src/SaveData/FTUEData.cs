/*
 * Save-data component for the tutorial flags. Each flag is a cached datum created on first access,
 * stored with SaveToStreaming under a string key. Most learned flags default to true, so a user
 * with no saved value counts as having learned them. Completion, seen and given flags default to
 * false. Initialize and InitializeFTUE2 set chosen flags to false, and ResourceToBeLearned and
 * IsLearningCompleted read flags back.
 */
using System.Collections.Generic;
using Taldavex.Data;

namespace SaveData
{
    public class FTUEData : DataComponent
    {
        public FTUEData( IDictionary<string, object> json = null ) : base( json ) { }

        /// <summary>
        /// Lists unlearned resources in a fixed order: Experience, Energy, Star, SocialCoins, Cash.
        /// For example, with only Energy and Cash false, it returns [Energy, Cash]. Each read
        /// builds a new list.
        /// </summary>
        public List<ResourceType> ResourceToBeLearned
        {
            get
            {
                var learningList = new List<ResourceType>();

                if(!ResourceExperienceLearned.Get()){
                    learningList.Add(ResourceType.Experience);
                }

                if(!ResourceEnergyLearned.Get()){
                    learningList.Add(ResourceType.Energy);
                }

                if(!ResourceStarsLearned.Get()){
                    learningList.Add(ResourceType.Star);
                }

                if(!ResourceSocialCoinLearned.Get()){
                    learningList.Add(ResourceType.SocialCoins);
                }

                if(!ResourceCashLearned.Get()){
                    learningList.Add(ResourceType.Cash);
                }

                return learningList;
            }
        }

        /// <summary>
        /// Sets energy, experience, stars and main menu to false, then calls InitializeFTUE2.
        /// WorldMapLearned, TimeWallLearned and FTUECompleted are left unchanged.
        /// </summary>
        public void Initialize()
        {
            ResourceEnergyLearned.Set(false);
            ResourceExperienceLearned.Set(false);
            ResourceStarsLearned.Set(false);
            MainMenuLearned.Set(false);
            InitializeFTUE2();
        }

        /// <summary>
        /// Clears the second set of flags, plus FreeSecondWheelSpinGiven, which is not a learned
        /// flag. ResourceStarsLearned, ResourceExperienceLearned and ResourceEnergyLearned are not
        /// touched here.
        /// </summary>
        public void InitializeFTUE2()
        {
            ResourceCashLearned.Set(false);
            ResourceSocialCoinLearned.Set(false);
            TacticalBoosterLearned.Set(false);
            StrategicBoosterLearned.Set(false);
            MarketInventoryLearned.Set(false);
            TimeAttackLearned.Set(false);
            FreeSecondWheelSpinGiven.Set(false);
        }

        public Datum<bool> FTUECompleted
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "FTUECompleted", () => false); }
        }

        /// <summary>
        /// Defaults to true, unlike WorldMapLearned. A user with no stored value sees false only
        /// after an explicit Set, such as the one in Initialize.
        /// </summary>
        public Datum<bool> MainMenuLearned
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "MainMenuLearned", () => true); }
        }

        public Datum<bool> WorldMapLearned
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "WorldMapLearned", () => false); }
        }

        /// <summary>
        /// Defaults to true. FTUEDataFixer sets it to false when its task ID is in the progression.
        /// </summary>
        public Datum<bool> SkipScoreScreen
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "SkipScoreScreen", () => true); }
        }

        public Datum<bool> TimeWallLearned
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "TimeWallLearned", () => false); }
        }

        public Datum<bool> ResourceStarsLearned
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "ResourceStarsLearned", () => true); }
        }

        public Datum<bool> ResourceExperienceLearned
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "ResourceExperienceLearned", () => true); }
        }

        public Datum<bool> ResourceEnergyLearned
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "ResourceEnergyLearned", () => true); }
        }

        public Datum<bool> ResourceSocialCoinLearned
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "ResourceSocialCoinLearned", () => true); }
        }

        public Datum<bool> ResourceCashLearned
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "ResourceCashLearned", () => true); }
        }

        public Datum<bool> StrategicBoosterLearned
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "StrategicBoosterLearned", () => true); }
        }

        public Datum<bool> TacticalBoosterLearned
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "TacticalBoosterLearned", () => true); }
        }

        public Datum<bool> TimeAttackLearned
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "TimeAttackLearned", () => true); }
        }

        /// <summary>
        /// The property name and the stored key differ: this flag reads and writes
        /// "StrategicBoosterActivationSeen".
        /// </summary>
        public Datum<bool> RandomPickBoosterLearned
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "StrategicBoosterActivationSeen", () => false); }
        }

        public Datum<bool> GameSystemSeen
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "GameSystemSeen", () => false); }
        }

        public Datum<bool> FreeSecondWheelSpinGiven
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "FreeSecondWheelSpinGiven", () => false); }
        }

        /// <summary>
        /// Stored under "HackedWheelPrizeGiven_2", not under the property name, so values saved
        /// under any other key are not read here.
        /// </summary>
        public Datum<bool> HackedWheelPrizeGiven
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "HackedWheelPrizeGiven_2", () => false); }
        }

        public Datum<bool> VideoAdsLearned
        {
            get { return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "VideoAdsLearned", () => true); }
        }

        public Datum<bool> MarketInventoryLearned
        {
            get
            {
                return GetOrCreateCachedDatum(DatumOption.SaveToStreaming, "MarketInventoryLearned", () => true);
            }
        }

        public Datum<bool> DidUseMarketInventory
        {
            get {
                return GetOrCreateCachedDatum( DatumOption.SaveToStreaming, "DidUseMarketInventory", () => false);
            }
        }

        /// <summary>
        /// Builds the datum without GetOrCreateCachedDatum. If the key is absent, it stores a new
        /// CachedDatum in mDatums, then returns it through GetDatum as CachedDatum&lt;bool&gt;. The
        /// flag is saved with SaveToStreaming and defaults to false.
        /// </summary>
        public Datum<bool> KillSyringeLearned {
            get {
                if( HasDatum("KillSyringeLearned") == false )
                    mDatums["KillSyringeLearned"] = new CachedDatum<bool>(DatumOption.SaveToStreaming, "KillSyringeLearned", () => false, this);
                return GetDatum<CachedDatum<bool>>("KillSyringeLearned");
            }
        }

        /// <summary>
        /// True only when stars, experience, energy, cash and tactical booster are all learned.
        /// Social coins and strategic booster are not checked, so this can return true while
        /// ResourceToBeLearned still lists SocialCoins.
        /// </summary>
        public bool IsLearningCompleted()
        {
            return ResourceStarsLearned.Get() &&
                   ResourceExperienceLearned.Get() &&
                   ResourceEnergyLearned.Get() &&
                   ResourceCashLearned.Get() &&
                   TacticalBoosterLearned.Get();
        }
    }
}
