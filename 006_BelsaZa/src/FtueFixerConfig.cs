/*
 * Keeps an ordered list of case items, each carrying a set of string ids read through the Swrve
 * resource attributes, and picks which case counts as the user's FTUE2 case. GetInstance finds an
 * item by uid or appends a fresh one, GetAllInstance exposes the list, and GetFtue2CaseName walks
 * the list against the user's save data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[SwrveClass("FtueFixerConfig")]
public class FtueFixerConfig : SwrveConfig
{
	/// <summary>
	/// Field initializers supply each id until the Swrve loading assigns another value; the public
	/// getters below only read these fields.
	/// </summary>
	[Serializable]
	public class FtueFixerData : SwrveClassItem
	{
		[SerializeField]
		[SwrveResource("SkipScoreScreenId")]
		public string mSkipScoreScreenId = "743189293";

		[SerializeField]
		[SwrveResource("TimeWallLearnedId")]
		public string mTimeWallLearnedId = "1187316494";

		[SerializeField]
		[SwrveResource("ResourceStarsLearnedId")]
		public string mResourceStarsLearnedId = "2828103233";

		[SerializeField]
		[SwrveResource("ResourceExperienceLearnedId")]
		public string mResourceExperienceLearnedId = "2153388592";

		[SerializeField]
		[SwrveResource("ResourceEnergyLearnedId")]
		public string mResourceEnergyLearnedId = "3224765452";

		[SerializeField]
		[SwrveResource("ResourceSocialCoinLearnedId")]
		public string mResourceSocialCoinLearnedId = "3032516753";

		[SerializeField]
		[SwrveResource("ResourceCashLearnedId")]
		public string mResourceCashLearnedId = "2450256078";

		[SerializeField]
		[SwrveResource("StrategicBoosterLearnedId")]
		public string mStrategicBoosterLearnedId = "2450256078";

		[SerializeField]
		[SwrveResource("TacticalBoosterLearnedId")]
		public string mTacticalBoosterLearnedId = "3941733521";

		[SerializeField]
		[SwrveResource("RandomPickBoosterLearnedId")]
		public string mRandomPickBoosterLearnedId = "3170202877";

		public string SkipScoreScreenId { get { return this.mSkipScoreScreenId; } }
		public string TimeWallLearnedId { get { return this.mTimeWallLearnedId; } }
		public string ResourceStarsLearnedId { get { return this.mResourceStarsLearnedId; } }
		public string ResourceExperienceLearnedId { get { return this.mResourceExperienceLearnedId; } }
		public string ResourceEnergyLearnedId { get { return this.mResourceEnergyLearnedId; } }
		public string ResourceSocialCoinLearnedId { get { return this.mResourceSocialCoinLearnedId; } }
		public string ResourceCashLearnedId { get { return this.mResourceCashLearnedId; } }
		public string StrategicBoosterLearnedId { get { return this.mStrategicBoosterLearnedId; } }
		public string TacticalBoosterLearnedId { get { return this.mTacticalBoosterLearnedId; } }
		public string RandomPickBoosterLearnedId { get { return this.mRandomPickBoosterLearnedId; } }
	}

	/// <summary>
	/// Order matters here: GetFtue2CaseName returns the first item with progress and otherwise the
	/// last item.
	/// </summary>
	[SerializeField]
	private List<FtueFixerData> mCasesData = new List<FtueFixerData>();

	/// <summary>
	/// Returns the item whose UID matches, or appends and returns a new empty item of that uid, so
	/// an unknown uid grows the list instead of failing.
	/// </summary>
	public override object GetInstance(string uid)
	{
		foreach(FtueFixerData data in this.mCasesData)
		{
			if(data.mUID == uid)
			{
				return data;
			}
		}

		// The new item takes the requested uid, so a later call with the same uid finds it instead
		// of appending again.
		FtueFixerData newData = new FtueFixerData();
		newData.mUID = uid;
		this.mCasesData.Add(newData);
		return newData;
	}

	public override List<object> GetAllInstance()
	{
		// ConvertAll builds a new list, so adding or removing entries in the result leaves
		// mCasesData unchanged, though the items themselves are shared.
		return mCasesData.ConvertAll(o => (object) o);
	}

	public string GetFtue2CaseName(SaveData.UserData user)
	{
		// With no configured items, a fixed case name is returned instead.
		if(this.mCasesData.Count == 0)
		{
			return "Case_Monroe_Pharmacist_FTUE2";
		}

		foreach(FtueFixerData data in this.mCasesData)
		{
			// A non-empty progression string marks a case the user has already started; for items
			// A then B where only B has progress, B is returned.
			SaveData.CaseData caseData = user.GetCaseData(data.mUID);
			if(!string.IsNullOrEmpty(caseData.Progression.Get()))
			{
				return data.mUID;
			}
		}

		// No case has progress yet, so the last listed case is chosen; for A then B that is B.
		return this.mCasesData[this.mCasesData.Count - 1].mUID;
	}
}
