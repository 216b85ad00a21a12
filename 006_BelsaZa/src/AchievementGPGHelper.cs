/*
 * Builds a fixed two-way table between local achievement IDs and Google Play Games achievement
 * IDs, each paired with a divisor. Initialize fills both dictionaries through CreateConfig. The
 * lookups return null or false for unknown IDs, so Initialize must run before any lookup. The
 * Google Play backend in AchievementManager multiplies Google step counts by the divisor and
 * divides local progress by it, so one Google step stands for DivideBy local units.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementGPGHelper
{
	#region Subclasses
	/// <summary>
	/// Immutable mapping entry; its properties are set only by the constructor.
	/// </summary>
	public class AchievementGPGConfig
	{
		public AchievementGPGConfig(string localId, string googleId, int divideBy)
		{
			LocalId = localId;
			GoogleId = googleId;
			DivideBy = divideBy;
		}

		public string LocalId { get; private set; }
		public string GoogleId { get; private set; }
		/// <summary>
		/// Local progress units per Google step; with 1000, a local total of 2500 corresponds to 2
		/// whole Google steps after integer division.
		/// </summary>
		public int DivideBy { get; private set; }
	}
	#endregion
	
	#region Members
	/// <summary>
	/// Both dictionaries hold the same config objects, so a lookup by either ID yields the same
	/// entry.
	/// </summary>
	private readonly Dictionary<string, AchievementGPGConfig> mConfigFromLocalId = new Dictionary<string, AchievementGPGConfig>();
	private readonly Dictionary<string, AchievementGPGConfig> mConfigFromGoogleId = new Dictionary<string, AchievementGPGConfig>();
	#endregion
	
	#region Public
	/// <summary>
	/// Registers every known mapping. Calling it a second time throws, because Dictionary.Add
	/// rejects keys that are already present.
	/// </summary>
	public void Initialize()
	{
		CreateConfig("invitexfriendseasy", "GPG_ACHIEVEMENT_ID_01", 1);
		CreateConfig("invitexfriendsmedium", "GPG_ACHIEVEMENT_ID_02", 1);
		CreateConfig("earnxpointsinho", "GPG_ACHIEVEMENT_ID_03", 1);
		CreateConfig("reachlevelxeasy", "GPG_ACHIEVEMENT_ID_04", 1);
		CreateConfig("reachlevelxmedium", "GPG_ACHIEVEMENT_ID_05", 1);
		CreateConfig("reachlevelxhard", "GPG_ACHIEVEMENT_ID_06", 1);
		CreateConfig("usexhelperseasy", "GPG_ACHIEVEMENT_ID_07", 1);
		CreateConfig("usexhelpersmedium", "GPG_ACHIEVEMENT_ID_08", 1);
		CreateConfig("masterxcaseseasy", "GPG_ACHIEVEMENT_ID_09", 1);
		CreateConfig("masterxcasesmedium", "GPG_ACHIEVEMENT_ID_10", 1);
		CreateConfig("findxclueseasy", "GPG_ACHIEVEMENT_ID_11", 1);
		CreateConfig("findxcluesmedium", "GPG_ACHIEVEMENT_ID_12", 1);
		CreateConfig("makexsharesonfbeasy", "GPG_ACHIEVEMENT_ID_13", 1);
		CreateConfig("makexsharesonfbmedium", "GPG_ACHIEVEMENT_ID_14", 1);
		CreateConfig("completexminigameseasy", "GPG_ACHIEVEMENT_ID_15", 1);
		CreateConfig("completexminigamesmedium", "GPG_ACHIEVEMENT_ID_16", 1);
		CreateConfig("completexhoseasy", "GPG_ACHIEVEMENT_ID_17", 1);
		CreateConfig("completexhosmedium", "GPG_ACHIEVEMENT_ID_18", 1);
		CreateConfig("completexhoshard", "GPG_ACHIEVEMENT_ID_19", 1);
		CreateConfig("usexenergyitemseasy", "GPG_ACHIEVEMENT_ID_20", 1);
		CreateConfig("usexenergyitemsmedium", "GPG_ACHIEVEMENT_ID_21", 1);
		CreateConfig("completexcaseseasy", "GPG_ACHIEVEMENT_ID_22", 1);
		CreateConfig("completexcasesmedium", "GPG_ACHIEVEMENT_ID_23", 1);
		CreateConfig("completexcaseshard", "GPG_ACHIEVEMENT_ID_24", 1);
		CreateConfig("masterxhoseasy", "GPG_ACHIEVEMENT_ID_25", 1);
		CreateConfig("masterxhosmedium", "GPG_ACHIEVEMENT_ID_26", 1);
		// Here each Google step stands for 1000 local units, and on the next line for 100000; all
		// other entries count one to one.
		CreateConfig("reachxpointsfromhighscoreeasy", "GPG_ACHIEVEMENT_ID_27", 1000);
		CreateConfig("reachxpointsfromhighscoremedium", "GPG_ACHIEVEMENT_ID_28", 100000);
		CreateConfig("usextacticboosterseasy", "GPG_ACHIEVEMENT_ID_29", 1);
		CreateConfig("usextacticboostersmedium", "GPG_ACHIEVEMENT_ID_30", 1);
		CreateConfig("usexstrategicboosterseasy", "GPG_ACHIEVEMENT_ID_31", 1);
		CreateConfig("usexstrategicboostersmedium", "GPG_ACHIEVEMENT_ID_32", 1);
		CreateConfig("getxdailygiftslvl5", "GPG_ACHIEVEMENT_ID_33", 1);
		CreateConfig("connectxdaysinarow", "GPG_ACHIEVEMENT_ID_34", 1);
		CreateConfig("connectxdaysafterfirstconnection", "GPG_ACHIEVEMENT_ID_35", 1);
		CreateConfig("spendxhours", "GPG_ACHIEVEMENT_ID_36", 1);
		CreateConfig("sharebeatfriend", "GPG_ACHIEVEMENT_ID_37", 1);
		CreateConfig("sendgifttoxfriendseasy", "GPG_ACHIEVEMENT_ID_38", 1);
		CreateConfig("sendgifttoxfriendsmedium", "GPG_ACHIEVEMENT_ID_39", 1);
		CreateConfig("completexpayingdialogseasy", "GPG_ACHIEVEMENT_ID_40", 1);
		CreateConfig("completexpayingdialogsmedium", "GPG_ACHIEVEMENT_ID_41", 1);
		CreateConfig("findxclueshard", "GPG_ACHIEVEMENT_ID_42", 1);
		CreateConfig("masterxhoshard", "GPG_ACHIEVEMENT_ID_43", 1);
		CreateConfig("masterxcaseshard", "GPG_ACHIEVEMENT_ID_44", 1);
		CreateConfig("earnxpointsinhohard", "GPG_ACHIEVEMENT_ID_45", 1000);
		CreateConfig("invitexfriendshard", "GPG_ACHIEVEMENT_ID_46", 1);
		CreateConfig("connectxdaysinrowhard", "GPG_ACHIEVEMENT_ID_47", 1);
		CreateConfig("spendxhourshard", "GPG_ACHIEVEMENT_ID_48", 1);
	}
	
	/// <summary>
	/// Adds the entry under both keys. A duplicate local or Google ID throws ArgumentException, and
	/// when only the Google ID is the duplicate, the local entry has already been added by then.
	/// </summary>
	private void CreateConfig(string localId, string googleId, int divideBy)
	{
		var config = new AchievementGPGConfig(localId, googleId, divideBy);
		mConfigFromLocalId.Add(config.LocalId, config);
		mConfigFromGoogleId.Add(config.GoogleId, config);
	}
	
	/// <summary>
	/// Returns null for an unknown ID instead of throwing; a null id throws ArgumentNullException
	/// from ContainsKey.
	/// </summary>
	public AchievementGPGConfig GetConfigFromLocalId(string id)
	{
		if(mConfigFromLocalId.ContainsKey(id))
		{
			return mConfigFromLocalId[id];	
		}
		return null;
	}
	
	/// <summary>
	/// Reverse lookup, with the same null result for an unknown ID.
	/// </summary>
	public AchievementGPGConfig GetConfigFromGoogleId(string id)
	{
		if(mConfigFromGoogleId.ContainsKey(id))
		{
			return mConfigFromGoogleId[id];	
		}
		return null;
	}
	
	public bool ContainsGoogleId(string id)
	{
		return mConfigFromGoogleId.ContainsKey(id);
	}
		
	public bool ContainsLocalId(string id)
	{
		return mConfigFromLocalId.ContainsKey(id);
	}
	#endregion
}
