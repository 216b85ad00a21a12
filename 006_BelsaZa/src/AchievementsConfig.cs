/*
 * Exposes integer achievement targets read from remote resources. Each private field is tagged
 * with a SwrveResourceAttribute string and read back through a get-only property of the same name.
 * Several achievements come in two or three difficulty variants stored as independent values. The
 * getters return the stored field with no default, clamping or cross-check, so an unset field
 * reads as the int default of 0.
 */
using UnityEngine;

/// <summary>
/// Unlike the family and boost configs, this class has no Init override, so values are available
/// exactly as the base class leaves them.
/// </summary>
public class AchievementsConfig : SwrveConfig
{
	/// <summary>
	/// Easy and Medium are separate values, and nothing here ensures that Medium is greater than
	/// Easy.
	/// </summary>
	[SerializeField][SwrveResourceAttribute("InviteXFriendsEasy")]  int	mInviteXFriendsEasy;
	public int InviteXFriendsEasy  { get { return mInviteXFriendsEasy;} }
	[SerializeField][SwrveResourceAttribute("InviteXFriendsMedium")]  int	mInviteXFriendsMedium;
	public int InviteXFriendsMedium  { get { return mInviteXFriendsMedium;} }
	/// <summary>
	/// This achievement uses Step1, a plain base name and Hard instead of Easy/Medium/Hard, so
	/// callers must use these exact property names.
	/// </summary>
	[SerializeField][SwrveResourceAttribute("EarnXPointsInHoStep1")]  int	mEarnXPointsInHoStep1;
	public int EarnXPointsInHoStep1  { get { return mEarnXPointsInHoStep1;} }
	[SerializeField][SwrveResourceAttribute("EarnXPointsInHo")]  int	mEarnXPointsInHo;
	public int EarnXPointsInHo  { get { return mEarnXPointsInHo;} }
	[SerializeField][SwrveResourceAttribute("EarnXPointsInHoHard")]  int	mEarnXPointsInHoHard;
	public int EarnXPointsInHoHard  { get { return mEarnXPointsInHoHard;} }
    /// <summary>
    /// This has three variants. As with the others, the code does not check that the values
    /// increase from Easy to Hard.
    /// </summary>
    [SerializeField][SwrveResourceAttribute("ReachLevelXEasy")]  int mReachLevelXEasy;
	public int ReachLevelXEasy  { get { return mReachLevelXEasy; } }
	[SerializeField][SwrveResourceAttribute("ReachLevelXMedium")]  int	mReachLevelXMedium;
	public int ReachLevelXMedium  { get { return mReachLevelXMedium;} }
	[SerializeField][SwrveResourceAttribute("ReachLevelXHard")]  int	mReachLevelXHard;
	public int ReachLevelXHard  { get { return mReachLevelXHard;} }
	/// <summary>
	/// Only Easy and Medium exist for this and the following paired targets. A Hard lookup would
	/// need both a new field and a new attribute.
	/// </summary>
	[SerializeField][SwrveResourceAttribute("UseXHelpersEasy")]  int	mUseXHelpersEasy;
	public int UseXHelpersEasy  { get { return mUseXHelpersEasy ;} }
	[SerializeField][SwrveResourceAttribute("UseXHelpersMedium")]  int	mUseXHelpersMedium;
	public int UseXHelpersMedium  { get { return mUseXHelpersMedium;} }
	/// <summary>
	/// The field and property names keep this capitalisation, and the attribute string matches it
	/// exactly.
	/// </summary>
	[SerializeField][SwrveResourceAttribute("MasterXHOsEasy")]  int	mMasterXHOsEasy;
	public int MasterXHOsEasy  { get { return mMasterXHOsEasy;} }
	[SerializeField][SwrveResourceAttribute("MasterXHOsMedium")]  int	mMasterXHOsMedium;
	public int MasterXHOsMedium  { get { return mMasterXHOsMedium;} }
	[SerializeField][SwrveResourceAttribute("FindXCluesEasy")]  int	mFindXCluesEasy;
	public int FindXCluesEasy  { get { return mFindXCluesEasy;} }
	[SerializeField][SwrveResourceAttribute("FindXCluesMedium")]  int	mFindXCluesMedium;
	public int FindXCluesMedium  { get { return mFindXCluesMedium;} }
	/// <summary>
	/// The property name keeps the same spelling as its attribute string.
	/// </summary>
	[SerializeField][SwrveResourceAttribute("MakeXSharesOnFBEasy")]  int	mMakeXSharesOnFBEasy;
	public int MakeXSharesOnFBEasy  { get { return mMakeXSharesOnFBEasy;} }
	[SerializeField][SwrveResourceAttribute("MakeXSharesOnFBMedium")]  int	mMakeXSharesOnFBMedium;
	public int MakeXSharesOnFBMedium  { get { return mMakeXSharesOnFBMedium;} }
	[SerializeField][SwrveResourceAttribute("CompleteXMinigamesEasy")]  int	mCompleteXMinigamesEasy;
	public int CompleteXMinigamesEasy  { get { return mCompleteXMinigamesEasy;} }
	[SerializeField][SwrveResourceAttribute("CompleteXMinigamesMedium")]  int	mCompleteXMinigamesMedium;
	public int CompleteXMinigamesMedium  { get { return mCompleteXMinigamesMedium;} }
	/// <summary>
	/// This has three variants, in the same Easy/Medium/Hard pattern as ReachLevelX.
	/// </summary>
	[SerializeField][SwrveResourceAttribute("CompleteXHOsEasy")]  int	mCompleteXHOsEasy;
	public int CompleteXHOsEasy  { get { return mCompleteXHOsEasy;} }
	[SerializeField][SwrveResourceAttribute("CompleteXHOsMedium")]  int	mCompleteXHOsMedium;
	public int CompleteXHOsMedium  { get { return mCompleteXHOsMedium;} }
	[SerializeField][SwrveResourceAttribute("CompleteXHOsHard")]  int	mCompleteXHOsHard;
	public int CompleteXHOsHard  { get { return mCompleteXHOsHard;} }
	[SerializeField][SwrveResourceAttribute("UseXEnergyItemsEasy")]  int	mUseXEnergyItemsEasy;
	public int UseXEnergyItemsEasy  { get { return mUseXEnergyItemsEasy;} }
	[SerializeField][SwrveResourceAttribute("UseXEnergyItemsMedium")]  int	mUseXEnergyItemsMedium;
	public int UseXEnergyItemsMedium  { get { return mUseXEnergyItemsMedium;} }
	/// <summary>
	/// The case-completion targets have three variants, while the case-mastery targets below have
	/// only two.
	/// </summary>
	[SerializeField][SwrveResourceAttribute("CompleteXCasesEasy")]  int	mCompleteXCasesEasy;
	public int CompleteXCasesEasy  { get { return mCompleteXCasesEasy;} }
	[SerializeField][SwrveResourceAttribute("CompleteXCasesMedium")]  int	mCompleteXCasesMedium;
	public int CompleteXCasesMedium  { get { return mCompleteXCasesMedium;} }
	[SerializeField][SwrveResourceAttribute("CompleteXCasesHard")]  int	mCompleteXCasesHard;
	public int CompleteXCasesHard  { get { return mCompleteXCasesHard;} }
	[SerializeField][SwrveResourceAttribute("MasterXCasesEasy")]  int	mMasterXCasesEasy;
	public int MasterXCasesEasy  { get { return mMasterXCasesEasy;} }
	[SerializeField][SwrveResourceAttribute("MasterXCasesMedium")]  int	mMasterXCasesMedium;
	public int MasterXCasesMedium  { get { return mMasterXCasesMedium;} }
    /// <summary>
    /// This value is read as an int like all the others, so a point target above 2147483647 cannot
    /// be stored.
    /// </summary>
    [SerializeField][SwrveResourceAttribute("ReachXPointsFromHighscoreEasy")]  int mReachXPointsFromHighscoreEasy;
	public int ReachXPointsFromHighscoreEasy  { get { return mReachXPointsFromHighscoreEasy;} }
	[SerializeField][SwrveResourceAttribute("ReachXPointsFromHighscoreMedium")]  int	mReachXPointsFromHighscoreMedium;
	public int ReachXPointsFromHighscoreMedium  { get { return mReachXPointsFromHighscoreMedium;} }
	/// <summary>
	/// Tactic and strategic boosters are configured separately, each with its own Easy and Medium
	/// values.
	/// </summary>
	[SerializeField][SwrveResourceAttribute("UseXTacticBoostersEasy")]  int	mUseXTacticBoostersEasy;
	public int UseXTacticBoostersEasy  { get { return mUseXTacticBoostersEasy;} }
	[SerializeField][SwrveResourceAttribute("UseXTacticBoostersMedium")]  int	mUseXTacticBoostersMedium;
	public int UseXTacticBoostersMedium  { get { return mUseXTacticBoostersMedium;} }
	[SerializeField][SwrveResourceAttribute("UseXStrategicBoostersEasy")]  int	mUseXStrategicBoostersEasy;
	public int UseXStrategicBoostersEasy  { get { return mUseXStrategicBoostersEasy;} }
	[SerializeField][SwrveResourceAttribute("UseXStrategicBoostersMedium")]  int	mUseXStrategicBoostersMedium;
	public int UseXStrategicBoostersMedium  { get { return mUseXStrategicBoostersMedium;} }
    /// <summary>
    /// This is a single value with no difficulty variants. The level number is part of its name and
    /// of its attribute string.
    /// </summary>
    [SerializeField][SwrveResourceAttribute("GetXDailyGiftsLvl5")]  int mGetXDailyGiftsLvl5;
	public int GetXDailyGiftsLvl5  { get { return mGetXDailyGiftsLvl5;} }
    /// <summary>
    /// The base name, Step2 and Hard form three separate thresholds for consecutive-day
    /// connections.
    /// </summary>
    [SerializeField][SwrveResourceAttribute("ConnectXDaysInARow")]  int mConnectXDaysInARow;
	public int ConnectXDaysInARow  { get { return mConnectXDaysInARow;} }
    [SerializeField][SwrveResourceAttribute("ConnectXDaysInARowStep2")]  int mConnectXDaysInARowStep2;
	public int ConnectXDaysInARowStep2  { get { return mConnectXDaysInARowStep2;} }
    [SerializeField][SwrveResourceAttribute("ConnectXDaysInARowHard")]  int mConnectXDaysInARowHard;
	public int ConnectXDaysInARowHard  { get { return mConnectXDaysInARowHard;} }
	/// <summary>
	/// This is a single value, independent of the in-a-row streak values above.
	/// </summary>
	[SerializeField][SwrveResourceAttribute("ConnectXDaysAfterFirstConnection")]  int	mConnectXDaysAfterFirstConnection;
	public int ConnectXDaysAfterFirstConnection  { get { return mConnectXDaysAfterFirstConnection;} }
	/// <summary>
	/// This follows the same Step1/base/Hard naming as the EarnXPointsInHo set.
	/// </summary>
	[SerializeField][SwrveResourceAttribute("SpendXHours")]  int	mSpendXHours;
	public int SpendXHours  { get { return mSpendXHours;} }
	[SerializeField][SwrveResourceAttribute("SpendXHoursStep1")]  int	mSpendXHoursStep1;
	public int SpendXHoursStep1  { get { return mSpendXHoursStep1;} }
	[SerializeField][SwrveResourceAttribute("SpendXHoursHard")]  int	mSpendXHoursHard;
	public int SpendXHoursHard  { get { return mSpendXHoursHard;} }
	/// <summary>
	/// This is the only entry whose name carries no X count. It is still read and returned as a
	/// plain int.
	/// </summary>
	[SerializeField][SwrveResourceAttribute("ShareBeatFriend")]  int	mShareBeatFriend;
	public int ShareBeatFriend  { get { return mShareBeatFriend;} }
	[SerializeField][SwrveResourceAttribute("SendGiftToXFriendsEasy")]  int	mSendGiftToXFriendsEasy;
	public int SendGiftToXFriendsEasy  { get { return mSendGiftToXFriendsEasy;} }
	[SerializeField][SwrveResourceAttribute("SendGiftToXFriendsMedium")]  int	mSendGiftToXFriendsMedium;
	public int SendGiftToXFriendsMedium  { get { return mSendGiftToXFriendsMedium;} }
	/// <summary>
	/// The last pair follows the Easy/Medium pattern and ends the class.
	/// </summary>
	[SerializeField][SwrveResourceAttribute("CompleteXPayingDialogsEasy")]  int	mCompleteXPayingDialogsEasy;
	public int CompleteXPayingDialogsEasy  { get { return mCompleteXPayingDialogsEasy;} }
	[SerializeField][SwrveResourceAttribute("CompleteXPayingDialogsMedium")]  int	mCompleteXPayingDialogsMedium;
	public int CompleteXPayingDialogsMedium  { get { return mCompleteXPayingDialogsMedium;} }
}
