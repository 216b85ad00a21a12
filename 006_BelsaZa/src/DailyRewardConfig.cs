/*
 * Keeps an ordered list of daily reward entries under the "DailyRewardConfig" Swrve class, one per
 * consecutive day. Each entry reports its sprite, type and subtype. It also reports a quantity
 * that is passed through the HappyHoursConfig resource modifier on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

[SwrveClass("DailyRewardConfig")]
public class DailyRewardConfig : SwrveConfig
{
	[Serializable]
	public class DailyRewardData : SwrveClassItem, IComparable
	{
		[SerializeField]
		[SwrveResource("RewardResourceType")]
		private string mRewardType;

		[SerializeField]
		[SwrveResource("RewardResourceSubType")]
		private string mRewardSubtype;

		[SerializeField]
		[SwrveResource("RewardImageName")]
		private string mRewardImageName;

		[SerializeField]
		[SwrveResource("RewardQuantity")]
		private int mQuantity;

		public Sprite RewardImage
		{
			get { return GetImage(); }
		}

		public string RewardType
		{
			get { return this.mRewardType; }
		}

		public int RewardQuantity
		{
			get
			{
				return SwrveConfig.Get<HappyHoursConfig>().ApplyResourceModifier(mQuantity, this.RewardType, false, false);
			}
		}

		public string RewardSubtype
		{
			get { return this.mRewardSubtype; }
		}

		private Sprite GetImage()
		{
			// Both sides are lower-cased before comparing, so "CASH" and "cash" match. Only Energy
			// and Cash have image mappings; any other type logs a message and returns null.
			if (mRewardType.ToLower().Equals(ResourceType.Energy.ToString().ToLower()))
			{
				return SwrveConfig.Get<EnergyImageMapping>().GetImage(mRewardImageName.ToLower());
			}

			if (mRewardType.ToLower().Equals(ResourceType.Cash.ToString().ToLower()))
			{
				return SwrveConfig.Get<CashImageMapping>().GetImage(mRewardImageName.ToLower());
			}

			Debug.Log("Resource type '" + mRewardType.ToString() + "' not implemented yet");
			return null;
		}

		/// <summary>
		/// Orders by raw quantity, before any modifier, and equal quantities return 1, never 0. A
		/// non-DailyRewardData argument makes rew null, and the field access then throws.
		/// </summary>
		public int CompareTo(object obj)
		{
			DailyRewardData rew = obj as DailyRewardData;

			if (this.mQuantity < rew.mQuantity)
			{
				return -1;
			}

			return 1;
		}
	}

	[SerializeField]
	private List<DailyRewardData> mItems = new List<DailyRewardData>();

	/// <summary>
	/// Days are counted from 1, so day 1 returns mItems[0]. A day of 0, a negative day or a day
	/// past the list length returns null.
	/// </summary>
	public DailyRewardData GetDailyGiftData(int consecutiveDay)
	{
		if (consecutiveDay < 1 || consecutiveDay > this.mItems.Count)
		{
			return null;
		}

		return this.mItems[consecutiveDay - 1];
	}

    /// <summary>
    /// Same lookup as ConversionDeal: a miss appends a new default entry and returns it.
    /// </summary>
    public override object GetInstance(string uid)
    {
        foreach (DailyRewardData dailyRewardData in this.mItems)
        {
            if (dailyRewardData.mUID == uid) return dailyRewardData;
        }

        DailyRewardData newContainer = new DailyRewardData();
        mItems.Add(newContainer);
        return newContainer;
    }

    public override System.Collections.Generic.List<object> GetAllInstance()
    {
        return mItems.ConvertAll<object>(o => o);
    }
}
