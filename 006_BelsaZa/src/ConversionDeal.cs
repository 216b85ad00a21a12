/*
 * Holds a list of conversion deal items bound to the "ConversionDeal" Swrve class. GetInstance
 * finds an item by UID or appends a new one, and GetAllInstance hands the items out as objects.
 * Each DealItem adds a value tier, a discount, a bonus flag and six language pairs of title and
 * description to MarketItem.Item. The pair for the current UI language is chosen each time it is
 * read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[SwrveClass("ConversionDeal")]
public sealed class ConversionDeal : SwrveConfig
{
	[Serializable]
	public class DealItem : MarketItem.Item
	{
		[SerializeField]
		[SwrveResource("ValueTier")]
		private int mValueTier;

		[SerializeField]
		[SwrveResource("PercentOff")]
		private int mPercentOff = 0;

		/// <summary>
		/// Range(0, 1) only limits the Inspector slider; HasBonusItem treats any value other than 1
		/// as false.
		/// </summary>
		[SerializeField]
		[SwrveResource("HasBonusItem")]
		[Range(0, 1)]
		private int mHasBonusItem;

		[SerializeField]
		[SwrveResource("Title_FR")]
		private String mTitle_FR = String.Empty;

		[SerializeField]
		[SwrveResource("Description_FR")]
		private String mDescription_FR = String.Empty;

		[SerializeField]
		[SwrveResource("Title_EN")]
		private String mTitle_EN = String.Empty;

		[SerializeField]
		[SwrveResource("Description_EN")]
		private String mDescription_EN = String.Empty;

		[SerializeField]
		[SwrveResource("Title_IT")]
		private String mTitle_IT = String.Empty;

		[SerializeField]
		[SwrveResource("Description_IT")]
		private String mDescription_IT = String.Empty;

		[SerializeField]
		[SwrveResource("Title_ES")]
		private String mTitle_ES = String.Empty;

		[SerializeField]
		[SwrveResource("Description_ES")]
		private String mDescription_ES = String.Empty;

		[SerializeField]
		[SwrveResource("Title_DE")]
		private String mTitle_DE = String.Empty;

		[SerializeField]
		[SwrveResource("Description_DE")]
		private String mDescription_DE = String.Empty;

		[SerializeField]
		[SwrveResource("Title_PT")]
		private String mTitle_PT = String.Empty;

		[SerializeField]
		[SwrveResource("Description_PT")]
		private String mDescription_PT = String.Empty;

		[SerializeField]
		[SwrveResource("OldPictureName")]
		public String mOldPictureName = String.Empty;

		public int ValueTier
		{
			get { return this.mValueTier; }
		}

		public int PercentOff
		{
			get { return this.mPercentOff; }
		}

		public bool HasBonusItem
		{
			get { return mHasBonusItem == 1 ? true : false; }
		}

		public String OldPictureName
		{
			get
			{
				return mOldPictureName;
			}
		}

		/// <summary>
		/// Has no SwrveResource key and, as an auto-property, is not serialized by Unity; it is set
		/// in code, as GetTestingDeal does.
		/// </summary>
		public TimeSpan Duration { get; set; }

		public String Title
		{
			get
			{
				// Any language outside the six cases falls back to the English title, and
				// Description below does the same.
				switch (LocalizationManager.CurrentUILanguage)
				{
					case LanguageManager.LanguageList.fr:
						return this.mTitle_FR;
					case LanguageManager.LanguageList.en:
						return this.mTitle_EN;
					case LanguageManager.LanguageList.it:
						return this.mTitle_IT;
					case LanguageManager.LanguageList.es:
						return this.mTitle_ES;
					case LanguageManager.LanguageList.de:
						return this.mTitle_DE;
					case LanguageManager.LanguageList.pt:
						return this.mTitle_PT;
					default:
						return this.mTitle_EN;
				}
			}
		}

		public String Description
		{
			get
			{
				switch (LocalizationManager.CurrentUILanguage)
				{
					case LanguageManager.LanguageList.fr:
						return this.mDescription_FR;
					case LanguageManager.LanguageList.en:
						return this.mDescription_EN;
					case LanguageManager.LanguageList.it:
						return this.mDescription_IT;
					case LanguageManager.LanguageList.es:
						return this.mDescription_ES;
					case LanguageManager.LanguageList.de:
						return this.mDescription_DE;
					case LanguageManager.LanguageList.pt:
						return this.mDescription_PT;
					default:
						return this.mDescription_EN;
				}
			}
		}

		/// <summary>
		/// Builds a fixed cash deal in memory rather than taking one from the list. Its duration
		/// comes from StateMachine.DynamicConversionSystem.CurrentDealDuration at call time.
		/// </summary>
		public static DealItem GetTestingDeal()
		{
			return new DealItem()
			{
				mValueTier = 10,
				mTier = 5,
				mTitle_EN = "Limited Time Deal",
				mResource_1 = "cash",
				mQuantity_1 = 2000,
				mQuantity_1_original = 1600,
				mType = "cash",
				mOldPictureName = "hugeCash",
				mImageName = "rubypromo2",
				Duration = StateMachine.DynamicConversionSystem.CurrentDealDuration
			};
		}
	}

    [SerializeField]
	private List<DealItem> mDealItemData = new List<DealItem>();

    /// <summary>
    /// Linear scan by mUID. An unknown uid appends a fresh default DealItem and returns it without
    /// writing uid onto it here, so the list grows by one on each miss.
    /// </summary>
    public override object GetInstance(string uid)
    {
        foreach (DealItem dealItem in mDealItemData)
        {
            if (dealItem.mUID == uid) return dealItem;
        }

        DealItem newContainer = new DealItem();
        mDealItemData.Add(newContainer);
        return newContainer;
    }

    public override System.Collections.Generic.List<object> GetAllInstance()
    {
        // ConvertAll builds a new list, so changing that list leaves mDealItemData alone, but it
        // holds the same item references.
        return mDealItemData.ConvertAll<object>(o => o);
    }
}
