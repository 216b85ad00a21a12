/*
 * Holds message reward entries loaded from config, each with a resource type, subtype, quantity
 * and image name, looked up by uid through GetResourcesData or GetInstance. For config-loaded
 * entries, the image is resolved from the type through one of several image mappings, and the
 * quantity is adjusted by the happy-hours modifier. SetupForMarketing switches an entry into a
 * marketing mode that returns a fixed sprite and the raw parsed quantity instead.
 */
using UnityEngine;
using System.Collections.Generic;

[SwrveClass("MessageResourcesConfig")]
public sealed class MessageResourcesConfig : SwrveConfig
{
    [System.Serializable]
    public class MessageResourcesData : SwrveClassItem
    {

        #region members

        #region Excelized

        [SerializeField]
        [SwrveResource("Type")]
        public string mType = string.Empty;
        [SwrveResource("SubType")]
        [SerializeField]
        public string mSubType = "none";
        [SwrveResource("Quantity")]
        [SerializeField]
        public int mQuantity;
        [SwrveResource("ImageName")]
        [SerializeField]
        public string mImageName = string.Empty;
        #endregion

        #region custom
        /// <summary>
        /// This runtime-only state is set by SetupForMarketing. It is not serialized, so a loaded
        /// entry starts in the normal mode.
        /// </summary>
        bool mIsMarketing = false;
        Sprite mMarketingSprite;
        #endregion

        #endregion

        #region getters/ setters
        public string MessageResourceType
        {
            get { return mType; }
        }

        public Sprite MessageResourceImage
        {
            get
            {
                if (mIsMarketing) {
					return mMarketingSprite;
				}
                else {
					// The image is resolved on every access, so a type with no mapping logs a
					// warning each time and yields null.
					return GetImage();
				}
            }
        }

        public int MessageResourcesQuantity
        {
            // In marketing mode the parsed quantity is returned as is; otherwise the configured
            // quantity goes through the happy-hours modifier for this type.
            get { return (mIsMarketing) ? mQuantity : SwrveConfig.Get<HappyHoursConfig>().ApplyResourceModifier(mQuantity, this.mType, false, false); }
        }

        public string MessageResourceSubtype
        {
            get { return mSubType; }
        }

        #endregion

        #region methods

        Sprite GetImage()
        {
            // Type names are compared with enum names case-insensitively. Social coins share the
            // cash mapping, and a type equal to the small energy pack name uses the fortune wheel
            // mapping.
            if (mType.ToLower().Equals(ResourceType.Energy.ToString().ToLower()))
                return SwrveConfig.Get<EnergyImageMapping>().GetImage(mImageName.ToLower());
            if (mType.ToLower().Equals(ResourceType.Cash.ToString().ToLower()))
                return SwrveConfig.Get<CashImageMapping>().GetImage(mImageName.ToLower());
            if (mType.ToLower().Equals(ResourceType.SocialCoins.ToString().ToLower()))
                return SwrveConfig.Get<CashImageMapping>().GetImage(mImageName.ToLower());
            if (mType.ToLower().Equals(EconomyConfig.EnergyPackType.Small.ToString().ToLower()))
                return SwrveConfig.Get<FortuneWheelImageMapping>().GetImage(mImageName.ToLower());

            // Any other type logs a warning and leaves the caller with a null sprite.
            Debug.LogWarning("Resource type '" + mType.ToString() + "' not implemented yet");
            return null;
        }

        public void SetupForMarketing(string type1, string type2)
        {
            mIsMarketing = true;

            // An unrecognized type1 leaves the type, subtype and sprite untouched, though the
            // entry is still marked as marketing.
            switch (type1)
            {
                case "SocialCoins":
                    mType = "socialcoins";
                    mMarketingSprite = SwrveConfig.Get<CashImageMapping>().GetImage("socialCoins");
                    break;
                case "Cash":
                    mType = "cash";
                    mMarketingSprite = SwrveConfig.Get<CashImageMapping>().GetImage("tinyCash");
                    break;
                case "Energy":
                    mType = "energy";
                    mMarketingSprite = SwrveConfig.Get<EnergyImageMapping>().GetImage("tinyEnergy");
                    break;
                case "EnergyItem_Small":
                    mType = "energy";
                    mSubType = "small";
                    mMarketingSprite = SwrveConfig.Get<EnergyImageMapping>().GetConsommableImage(EconomyConfig.EnergyPackType.Small);
                    break;
                case "EnergyItem_Medium":
                    mType = "energy";
                    mSubType = "medium";
                    mMarketingSprite = SwrveConfig.Get<EnergyImageMapping>().GetConsommableImage(EconomyConfig.EnergyPackType.Medium);
                    break;
                case "EnergyItem_Large":
                    mType = "energy";
                    mSubType = "large";
                    mMarketingSprite = SwrveConfig.Get<EnergyImageMapping>().GetConsommableImage(EconomyConfig.EnergyPackType.Large);
                    break;
            }

            // TryParse sets mQuantity to 0 when type2 is not a whole number; for example, "25"
            // gives 25 and "abc" gives 0.
            int.TryParse(type2, out mQuantity);
        }
        #endregion
    }

    #region member

    [SerializeField]
    List<MessageResourcesData> mItems = new List<MessageResourcesData>();

    #endregion


    #region methods
    public MessageResourcesData GetResourcesData(string type)
    {
        // Matches by uid only. List.Find returns null when no entry has that uid, unlike
        // GetInstance, which would create one.
        return mItems.Find(x => x.mUID == type);
    }

    public override object GetInstance(string uid)
    {
        foreach (MessageResourcesData item in mItems)
        {
            if (item.mUID == uid)
                return item;
        }

        // No entry had this uid, so a new one is appended and returned, and repeated misses each
        // add another.
        MessageResourcesData outItem = new MessageResourcesData();
        mItems.Add(outItem);
        return outItem;
    }

    public override List<object> GetAllInstance()
    {
        return mItems.ConvertAll<object>(o => o);
    }

    #endregion

}
