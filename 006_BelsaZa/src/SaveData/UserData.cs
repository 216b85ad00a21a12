/*
 * Each value of the save is a datum made on first access and then reused by its name, with a
 * default for a save that lacks the key. Some data are derived rather than stored: energy
 * regenerates from economy config numbers, and the star counts read and write the component of the
 * current case. Case star totals are cached in each case, so summing them across cases does not
 * revisit every scene. Component and Group turn plain json into wrapper objects the first time it
 * is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taldavex.Data;

namespace SaveData
{
	/// <summary>
	/// The user's save. What friends read of it (level, current case, played days) is kept in the
	/// Public section, the rest in Private. Components (cases, played hidden-object scenes, friends,
	/// tournaments…) are stored under their group by name and live in the save itself, so a change to
	/// a component is a change to the save.
	/// </summary>
	public class UserData : DataEntity
	{
		public UserData(string entityId, IDictionary<string, object> json = null) : base(entityId, json)
		{
			// Values made on first read (the install date, the analytics ID) are kept at once, so the
			// next load reads the same ones.
			FirstPlayedDate.Set(FirstPlayedDate.Get());
			LongSwrveID.Set(LongSwrveID.Get());
		}

		/// <summary>
		/// Negative when this save is further along than the other one (a higher level, then more
		/// experience within the level), so the better of two saves sorts first.
		/// </summary>
		public int CompareTo(UserData other)
		{
			// A missing save counts as worse, so this one sorts before it.
			if (other == null) {
				return -1;
			}
			// The operands are reversed (other against this) so a higher level gives a negative
			// result: this at level 5 and other at level 3 gives 3.CompareTo(5) = -1.
			int byLevel = other.Level.Get().CompareTo(Level.Get());
			// Only on equal levels does experience decide, compared the same reversed way; equal
			// level and equal experience return 0.
			return byLevel != 0 ? byLevel : other.Experience.Get().CompareTo(Experience.Get());
		}

		#region Resources

		/// <summary>
		/// Regenerates by the economy config's amount every loop length (in seconds) up to its cap.
		/// </summary>
		public RegeneratedInt Energy {
			get {
				// The three config values are wrapped in calculated data, so they are read from
				// the config on every use rather than fixed when the datum is made; only the last
				// update time and the stored count go into the save. The loop length is turned
				// from seconds into ticks: 300 seconds gives 3,000,000,000 ticks.
				return GetOrCreateDatum("RegeneratedEnergy", () => new RegeneratedInt(
					new CalculatedDatum<long>(() => TimeSpan.FromSeconds(SwrveConfig.Get<EconomyConfig>().EnergyGeneratorLoopLenght).Ticks),
					new CalculatedDatum<int>(() => SwrveConfig.Get<EconomyConfig>().EnergyGeneratorAmountByLoop),
					new CalculatedDatum<int>(() => SwrveConfig.Get<EconomyConfig>().GeneratedEnergyCap),
					GetOrCreateCachedDatum(1, "EnergyLastUpdate", () => 0L, Private),
					GetOrCreateCachedDatum(1, "Energy", () => 0, Private)));
			}
		}

		/// <summary>
		/// Like most properties below, the lambda is the value a save gets when it has no such key.
		/// </summary>
		public Datum<int> Cash {
			get { return GetOrCreateCachedDatum(1, "Cash", () => 0, Private); }
		}

		public Datum<int> OldCash {
			get { return GetOrCreateCachedDatum(1, "OldCash", () => 0, Private); }
		}

		public Datum<int> SocialCoins {
			get { return GetOrCreateCachedDatum(1, "SocialCoins", () => 0, Private); }
		}

		public Datum<int> OldCoins {
			get { return GetOrCreateCachedDatum(1, "OldCoins", () => 0, Private); }
		}

		public Datum<int> Experience {
			get { return GetOrCreateCachedDatum(1, "Experience", () => 0, Private); }
		}

		public Datum<int> Level {
			// Starts at 1 and lives in Public, where friends read it.
			get { return GetOrCreateCachedDatum(1, "Level", () => 1, Public); }
		}

		public Datum<int> LastLevelUpSeen {
			// Starts at 1 like Level, so a new save has LevelUpNeeded false.
			get { return GetOrCreateCachedDatum(1, "LastLevelUpSeen", () => 1, Private); }
		}

		public bool LevelUpNeeded {
			// True when the level has passed the last level-up shown: Level 4 with LastLevelUpSeen
			// 2 gives true, and it stays true until LastLevelUpSeen reaches Level.
			get { return LastLevelUpSeen.Get() < Level.Get(); }
		}

		/// <summary>
		/// The stars left to spend in the current case; giving stars takes them off the case's spent stars.
		/// </summary>
		public Datum<int> Stars {
			get {
				// Both getter and setter look up the case named by CurrentCase at the moment of
				// the call. Setting takes the difference off the case's spent stars: with 10 stars
				// left, setting 7 runs SpentStars -= 7 - 10, so spent stars rise by 3.
				return GetOrCreateDatum("Stars", () => new CalculatedDatum<int>(
					() => GetCaseData(CurrentCase.Get()).StarsLeft.Get(),
					value => GetCaseData(CurrentCase.Get()).SpentStars.Value -= value - Stars.Get()));
			}
		}

		/// <summary>
		/// The stars earned in every case.
		/// </summary>
		public Datum<int> TotalStars {
			// Sums each case's cached total rather than recounting scenes; those caches are kept
			// current by GetCaseDataStarsTotal.
			get { return GetOrCreateDatum("TotalStars", () => new CalculatedDatum<int>(() => Cases.Sum(caseData => caseData.CachedStarsTotal.Get()))); }
		}

		/// <summary>
		/// The stars spent in every case; setting it moves the difference onto the current case.
		/// </summary>
		public Datum<int> SpentStars {
			get {
				// The whole difference goes onto the current case and other cases keep their
				// counts: with 10 spent in all, setting 12 adds 2 to the current case's spent
				// stars.
				return GetOrCreateDatum("SpentStars", () => new CalculatedDatum<int>(
					() => Cases.Sum(caseData => caseData.SpentStars.Get()),
					value => GetCaseData(CurrentCase.Get()).SpentStars.Value += value - SpentStars.Get()));
			}
		}

		IEnumerable<CaseData> Cases {
			// Group wraps every entry first, so the Cast to CaseData meets no plain json.
			get { return Group("Cases", json => new CaseData(json)).Values.Cast<CaseData>(); }
		}

		#endregion

		#region Identity and progress

		public Datum<string> LongSwrveID {
			// A save without this key gets a new Guid, which the constructor stores at once so it
			// does not change on the next load.
			get { return GetOrCreateCachedDatum(1, "LongSwrveID", () => Guid.NewGuid().ToString(), Private); }
		}

		public Datum<string> ShortSwrveID {
			get { return GetOrCreateCachedDatum(1, "ShortSwrveID", () => string.Empty, Private); }
		}

		public Datum<string> CurrentCase {
			// Lives in Public so friends can see the current case; empty until one is set.
			get { return GetOrCreateCachedDatum(1, "CurrentCase", () => string.Empty, Public); }
		}

		public Datum<int> CurrentProgressionType {
			get { return GetOrCreateCachedDatum(1, "CurrentProgressionType", () => 0, Private); }
		}

		public Datum<bool> IsCaseProgressPanelLocked {
			get { return GetOrCreateCachedDatum(1, "IsCaseProgressPanelLocked", () => false, Private); }
		}

		public Datum<string> LastAvailableCaseName {
			get { return GetOrCreateCachedDatum(1, "LastAvailableCaseName", () => string.Empty, Private); }
		}

		public Datum<int> LastAvailableCaseNumber {
			get { return GetOrCreateCachedDatum(1, "LastAvailableCaseNumber", () => 0, Private); }
		}

		public Datum<bool> IsLastCase {
			get { return GetOrCreateCachedDatum(1, "IsLastCase", () => false, Private); }
		}

		public Datum<string> LastAchievementCompleted {
			get { return GetOrCreateCachedDatum(1, "LastAchievementCompleted", () => string.Empty, Private); }
		}

		public Datum<bool> UserHadAchievementCompleted {
			// Derived, not stored: true once LastAchievementCompleted holds any id.
			get { return GetOrCreateDatum("UserHadAchievementCompleted", () => new CalculatedDatum<bool>(() => !string.IsNullOrEmpty(LastAchievementCompleted.Get()))); }
		}

		public Datum<bool> HasClaimedRetroAchievementRewards {
			get { return GetOrCreateCachedDatum(1, "HasClaimedRetroAchievementRewards", () => false, Private); }
		}

		public Datum<string> FallbackAchievementToSetClaimed {
			get { return GetOrCreateCachedDatum(1, "FallbackAchievementToSetClaimed", () => string.Empty, Private); }
		}

		#endregion

		#region Days and sessions

		public Datum<long> FirstPlayedDate {
			// The default is the local time of the first read, in ticks.
			get { return GetOrCreateCachedDatum(1, "FirstPlayedDate", () => DateTime.Now.Ticks, Private); }
		}

		public Datum<bool> LoggedFirstPlayedMetric {
			get { return GetOrCreateCachedDatum(1, "LoggedFirstPlayedMetric", () => false, Private); }
		}

		public Datum<long> LastPlayedDate {
			// 0 ticks stands for no recorded play.
			get { return GetOrCreateCachedDatum(1, "LastPlayedDate", () => 0L, Private); }
		}

		public Datum<int> ConsecutivePlayedDays {
			get { return GetOrCreateCachedDatum(1, "ConsecutivePlayedDays", () => 0, Public); }
		}

		public Datum<int> ConsecutiveDaysPlayedAfterLastReward {
			get { return GetOrCreateCachedDatum(1, "ConsecutiveDaysPlayedAfterLastReward", () => 0, Private); }
		}

		public Datum<int> TotalPlayedDays {
			get { return GetOrCreateCachedDatum(1, "TotalPlayedDays", () => 0, Private); }
		}

		public Datum<int> Sessions {
			get { return GetOrCreateCachedDatum(1, "Sessions", () => 0, Private); }
		}

		public Datum<bool> IsActivePlayer {
			get { return GetOrCreateCachedDatum(1, "IsActivePlayer", () => false, Private); }
		}

		public Datum<long> LastPlayedDateTournament {
			get { return GetOrCreateCachedDatum(1, "LastPlayedDateTournament", () => 0L, Private); }
		}

		public Datum<long> WorldmapFortuneWheelLastUseTime {
			get { return GetOrCreateCachedDatum(1, "WorldmapFortuneWheelLastUseTime", () => 0L, Private); }
		}

		public Datum<long> LastFriendsGiftPopup {
			get { return GetOrCreateCachedDatum(1, "LastFriendsGiftPopup", () => 0L, Private); }
		}

		public Datum<long> LastInviteFriendDate {
			get { return GetOrCreateCachedDatum(1, "LastInviteFriendDate", () => 0L, Private); }
		}

		#endregion

		#region Shop, offers and ads

		public Datum<bool> StartingEnergyGiven {
			get { return GetOrCreateCachedDatum(1, "StartingEnergyGiven", () => false, Private); }
		}

		public Datum<bool> HasPlayerAlreadyBought {
			get { return GetOrCreateCachedDatum(1, "HasPlayerAlreadyBought", () => false, Private); }
		}

		public Datum<bool> HasPlayerConsumeFreeDeal {
			get { return GetOrCreateCachedDatum(1, "HasPlayerConsumeFreeDeal", () => false, Private); }
		}

		public Datum<bool> HasBoughtBoostEnergyBar {
			get { return GetOrCreateCachedDatum(1, "HasBoughtBoostEnergyBar", () => false, Private); }
		}

		public Datum<int> EnergyBoostsBought {
			get { return GetOrCreateCachedDatum(1, "EnergyBoostsBought", () => 0, Private); }
		}

		public Datum<bool> OneTimeDealBeenOffered {
			get { return GetOrCreateCachedDatum(1, "OneTimeDealBeenOffered", () => false, Private); }
		}

		public Datum<bool> FacebookConnectRewardBeenGranted {
			get { return GetOrCreateCachedDatum(1, "FacebookConnectRewardBeenGranted", () => false, Private); }
		}

		/// <summary>
		/// Kept as ticks in the save.
		/// </summary>
		public Datum<DateTime> StarterPackInitTime {
			get {
				// The raw ticks are stored under "StarterPackInitTime"; the default
				// DateTime.MinValue.Ticks is 0.
				var ticks = GetOrCreateCachedDatum(1, "StarterPackInitTime", () => DateTime.MinValue.Ticks, Private);
				// The DateTime view is kept under a different name so it does not take the stored
				// key's place; each Get builds the date from the current ticks, and each Set
				// writes the new ticks back.
				return GetOrCreateDatum("StarterPackInitDateTime", () => new CalculatedDatum<DateTime>(() => new DateTime(ticks.Get()), value => ticks.Set(value.Ticks)));
			}
		}

		public Datum<Dictionary<string, int>> IAPTypeBought {
			get { return GetOrCreateCachedDatum(1, "IAPTypeBought", () => new Dictionary<string, int>(), Private); }
		}

		public Datum<Dictionary<string, string>> AmazonPurchasePayload {
			get { return GetOrCreateCachedDatum(1, "AmazonPurchasePayload", () => new Dictionary<string, string>(), Private); }
		}

		public Datum<int> HoPlayedSinceLastAd {
			get { return GetOrCreateCachedDatum(1, "HoPlayedSinceLastAd", () => 0, Private); }
		}

		public Datum<int> DailyMailboxAdSeen {
			get { return GetOrCreateCachedDatum(1, "DailyMailboxAdSeen", () => 0, Private); }
		}

		public Datum<long> LastMailboxAdViewedDate {
			get { return GetOrCreateCachedDatum(1, "LastMailboxAdViewedDate", () => 0L, Private); }
		}

		public Datum<int> TotalViewCount {
			get { return GetOrCreateCachedDatum(1, "TotalViewCount", () => 0, Private); }
		}

		#endregion

		#region Notifications

		/// <summary>
		/// Ids of the notifications of a sender (or channel) that this user has already handled.
		/// </summary>
		public List<string> GetNotificationsProcessed(string userId)
		{
			return NotificationsProcessed(userId).Get();
		}

		public void SetNotificationsProcessed(string userId, string[] notificationIds)
		{
			// Works on a copy and stores it through Set, and ids already stored are skipped:
			// stored [a, b] plus [b, c] gives [a, b, c].
			var ids = new List<string>(GetNotificationsProcessed(userId));
			ids.AddRange(notificationIds.Where(id => !ids.Contains(id)));
			NotificationsProcessed(userId).Set(ids);
		}

		public void RemoveNotificationsProcessed(string userId, string[] notificationIds)
		{
			// Drops every stored id that is in the given array; ids that were not stored are
			// ignored.
			NotificationsProcessed(userId).Set(GetNotificationsProcessed(userId).Where(id => !notificationIds.Contains(id)).ToList());
		}

		Datum<List<string>> NotificationsProcessed(string userId)
		{
			// One list per sender, under the key "NotificationsProcessed_" followed by the user
			// id.
			return GetOrCreateCachedDatum(1, "NotificationsProcessed_" + userId, () => new List<string>(), Private);
		}

		#endregion

		#region Components

		public CaseData GetCaseData(string caseName)
		{
			// A case with no saved data gets a new component, stored under its name.
			return Component("Cases", caseName, json => new CaseData(json));
		}

		/// <summary>
		/// The stars earned in a case's hidden-object scenes, kept in the case's CachedStarsTotal; it
		/// follows every change of those scenes' stars.
		/// </summary>
		public Datum<int> GetCaseDataStarsTotal(string caseName, Func<List<string>> hiddenObjectNames)
		{
			var caseData = GetCaseData(caseName);
			// The lambda sums the scenes' stars, copies the sum into CachedStarsTotal at once, and
			// hooks OnChanged so later changes keep the copy current; TotalStars reads that copy.
			// The names list is read when the lambda runs.
			return caseData.StarsTotal(() => {
				var total = StarsOf(hiddenObjectNames());
				caseData.CachedStarsTotal.Set(total.Get());
				total.OnChanged += (oldValue, newValue) => caseData.CachedStarsTotal.Set(newValue);
				return total;
			});
		}

		public Datum<int> countLKStars(string caseName, Func<List<string>> hiddenObjectNames)
		{
			// Builds a new sum on each call and leaves CachedStarsTotal untouched.
			return StarsOf(hiddenObjectNames());
		}

		CachedDatum<int> StarsOf(List<string> hiddenObjectNames)
		{
			// ToList looks each scene component up once; their TotalStars data are passed as the
			// sum's dependencies.
			var scenes = hiddenObjectNames.Select(name => GetHiddenObjectData(name)).ToList();
			return new CachedDatum<int>(() => (int)scenes.Sum(scene => scene.TotalStars.Get()), null, scenes.Select(scene => (IDatum)scene.TotalStars).ToArray());
		}

		public HiddenObjectData GetHiddenObjectData(string hiddenObjectName)
		{
			return Component("PlayedHOs", hiddenObjectName, json => new HiddenObjectData(json));
		}

		public IDictionary<string, object> PlayedHOs {
			get { return Group("PlayedHOs", json => new HiddenObjectData(json)); }
		}

		public FriendData GetFriendData(string userId)
		{
			return Component("Friends", userId, json => new FriendData(json));
		}

		public IDictionary<string, object> Friends {
			get { return Group("Friends", json => new FriendData(json)); }
		}

		public ReferredFriendData GetReferredFriendData(string userId)
		{
			return Component("ReferredFriends", userId, json => new ReferredFriendData(json));
		}

		public IDictionary<string, object> ReferredFriends {
			get { return Group("ReferredFriends", json => new ReferredFriendData(json)); }
		}

		public TournamentData GetTournamentData(string tournamentName)
		{
			return Component("Tournaments", tournamentName, json => new TournamentData(json));
		}

		public IDictionary<string, object> Tournaments {
			get { return Group("Tournaments", json => new TournamentData(json)); }
		}

		public AchievementData GetAchievementData(string achievementId)
		{
			return Component("Achievements", achievementId, json => new AchievementData(json));
		}

		public AchievementFamilyData GetAchievementFamilyData(string familyId)
		{
			return Component("AchievementFamilies", familyId, json => new AchievementFamilyData(json));
		}

		public MetricsData GetMetricsData()
		{
			// With no group the component sits directly in the Private section under its fixed
			// name.
			return Component(null, "Metrics", json => new MetricsData(json));
		}

		public FTUEData GetFTUEData()
		{
			return Component(null, "FTUE", json => new FTUEData(json));
		}

		public DynamicConversionData GetDynamicConversionData()
		{
			return Component(null, "DynamicConversion", json => new DynamicConversionData(json));
		}

		public FriendReferralData GetFriendReferralData()
		{
			return Component(null, "FriendReferral", json => new FriendReferralData(json));
		}

		public InventoryData GetInventoryData()
		{
			return Component(null, "Inventory", json => new InventoryData(json));
		}

		public BoosterInventory GetBoosterData()
		{
			return Component(null, "Boosters", json => new BoosterInventory(json));
		}

		public QuestData GetQuestData()
		{
			return Component(null, "Quests", json => new QuestData(json));
		}

		/// <summary>
		/// The component stored under name in a group of the Private section (or in the section itself
		/// for no group). A loaded save holds plain json there: it is wrapped once and the wrapper
		/// takes its place, so every later call returns the same object.
		/// </summary>
		T Component<T>(string group, string name, Func<IDictionary<string, object>, T> wrap) where T : DataComponent
		{
			var container = group == null ? Private : Private.InternalJson(group);
			object value;
			container.TryGetValue(name, out value);
			// A missing key leaves value null and plain json is not T, so either way component is
			// null here and the json (or null) is wrapped.
			var component = value as T;
			if (component == null) {
				component = wrap(value as IDictionary<string, object>);
				// Putting the wrapper in place of the json makes later calls find it by the
				// as-cast above and return the same object.
				container[name] = component;
			}
			return component;
		}

		IDictionary<string, object> Group<T>(string group, Func<IDictionary<string, object>, T> wrap) where T : DataComponent
		{
			var container = Private.InternalJson(group);
			// The keys are copied first because Component writes container[name] inside the loop,
			// which would break enumerating the live key collection.
			foreach (var name in container.Keys.ToList()) {
				Component(group, name, wrap);
			}
			// Every value of the returned container is now a wrapper, no longer plain json.
			return container;
		}

		#endregion
	}
}
