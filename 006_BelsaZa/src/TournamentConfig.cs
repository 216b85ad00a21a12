/*
 * Holds the remotely configured tournaments and derives each one's schedule and leaderboard names.
 * InitAllTournament must run first: it sorts by OrderInLoop, renumbers the looped tournaments
 * 0..n-1 and records their list indices, then has each tournament compute its UniqueID and its
 * start and end dates. GetCurrentTournament and IsAvailable compare those dates with the current
 * time. Score methods fetch leaderboards asynchronously and keep a per-tournament cached
 * cumulative total. GetInstance and GetAllInstance let the base config find, create or list
 * tournaments by uid.
 */
using UnityEngine;
using System.Collections.Generic;
using Swrve;
using SaveData;
using Taldavex.Promise;
using BelsaZa;
using Taldavex;
using System.Linq;
using System;

[SwrveClass("TournamentConfig")]
public class TournamentConfig : SwrveConfig
{
	[SerializeField]
	List<Tournament> mTournaments = new List<Tournament> ();

	/// <summary>
	/// List indices of looped tournaments in loop order; valid only after InitAllTournament and
	/// only while mTournaments is not sorted again.
	/// </summary>
	List<int> mOrderedTournaments = new List<int>();

	public class RewardData
	{
		public string RewardType;
		public int[] Rewards;
	}

	[System.Serializable]
	public class Tournament : SwrveClassItem {

		[SwrveResourceAttribute("OrderInLoop")]
		[SerializeField]
		public int mOrderInLoop;
		[SerializeField]
		[SwrveResourceAttribute("StartDate_D-M-Y")]
		public string mStartDateStr = "31-08-2015";

		[SerializeField]
		[SwrveResourceAttribute("EndDate_D-M-Y")]
		public string mEndDateStr = "4-09-2015";

        [SerializeField]
        [SwrveResourceAttribute("PostTop3AsCommentID")]
        string mPostTop3AsCommentID = "";

		[SwrveResourceAttribute("TournamentName")]
		public string mTournamentName = "Tournament_1";
		[SwrveResourceAttribute("FreeCooldown")]
		[SerializeField]
		public int mFreeCooldown = 22;
		[SerializeField]
		[SwrveResourceAttribute("RewardPool")]
		public int mRewardPool = 1;
		[SerializeField]
		[SwrveResourceAttribute("Target1To5Players")]
		public int mTarget1To5Players = 60000000;
		[SerializeField]
		[SwrveResourceAttribute("Target6To10Players")]
		public int mTarget6To10Players = 150000000;
		[SwrveResourceAttribute("Target11To20Players")]
		[SerializeField]
		public int mTarget11To20Players = 280000000;
		[SwrveResourceAttribute("Target21To35Players")]
		[SerializeField]
		public int mTarget21To35Players = 500000000;
		[SerializeField]
		[SwrveResourceAttribute("Target36PlayersOrMore")]
		public int mTarget36PlayersOrMore = 800000000;

		private DateTime mStartDate;
		private DateTime mEndDate;
		private int mUniqueID = -1;

        public string PostTop3AsCommentID { get { return mPostTop3AsCommentID; } }
        /// <summary>
        /// Accepts only a string of at least 15 characters that parses as a double and is not "",
        /// "false" or "0"; a 15-digit number passes, while "12345" fails on length.
        /// </summary>
        public bool PostTop3AsCommentIDIsValid
        {
            get
            {
                if (mPostTop3AsCommentID == "" || mPostTop3AsCommentID == "false" || mPostTop3AsCommentID == "0")
                    return false;
                if (mPostTop3AsCommentID.Length < 15)
                    return false;
                double lValue;
                if (!double.TryParse(mPostTop3AsCommentID, out lValue))
                    return false;

                return true;
            }
        }

        public DateTime StartDate { get { return mStartDate; } }
		public DateTime EndDate { get { return mEndDate; } }

		public string HoName { get { return "ho_" + mTournamentName.ToLower(); } }

        /// <summary>
        /// The name "Tournament_1" gives "ho_tournament_1", plus "_7" for UniqueID 7; a UniqueID
        /// below zero keeps the bare name.
        /// </summary>
        public string LeaderboardName {
            get
            {
                if (IsFromOldSystem)
                    return HoName;

                return HoName + "_"+UniqueID;
            }
        }
        /// <summary>
        /// Same scheme with "_cummulated" inserted, e.g. "ho_tournament_1_cummulated_7".
        /// </summary>
        public string CummulatedLeaderboardName
        {
            get
            {
                if (IsFromOldSystem)
                    return "ho_" + mTournamentName.ToLower() + "_cummulated";

                return "ho_" + mTournamentName.ToLower() + "_cummulated_"+UniqueID;
            }
        }

		/// <summary>
		/// The start is inclusive and the end exclusive.
		/// </summary>
		public bool IsAvailable { get { var currentDate = TaldavexSingleton.CurrentTime; return mStartDate <= currentDate && mEndDate > currentDate; } }

		public int UniqueID { get{ return mUniqueID; } set { mUniqueID = value; } }
        /// <summary>
        /// A negative UniqueID marks a tournament dated from its D-M-Y strings instead of from the
        /// loop.
        /// </summary>
        public bool IsFromOldSystem { get { return UniqueID < 0; } }
        [HideInInspector]
        public int mCumulatedScore;

        public BelsaZa.LeaderboardEntry[] mLeaderboardEntries;


        /// <summary>
        /// tournamentCount is the number of looped tournaments, used to wrap orders into the
        /// previous cycle.
        /// </summary>
        public void InitDateTime(int tournamentCount)
        {
            var globalConfig = SwrveConfig.Get<TournamentGlobalConfig>();
            int tournamentDuration = globalConfig.TournamentEndTime;

            if (mOrderInLoop >= 0)
            {
                // Distance back from the current tournament, wrapping for later orders: with 3
                // looped, current order 1 and current id 10, order 2 gets offset 1 - 2 + 3 = 2 and
                // id 8, order 0 gets id 9, and order 1 gets id 10.
                int offset = mOrderInLoop > TournamentUtils.CurrentTournamentOrder ? (TournamentUtils.CurrentTournamentOrder - mOrderInLoop + tournamentCount) : (TournamentUtils.CurrentTournamentOrder - mOrderInLoop);
                UniqueID = TournamentUtils.CurrentTournamentUniqueId - offset;
            }
            else
            {
                UniqueID = -1;
            }

            // An id that comes out negative also falls back to the D-M-Y strings.
            if (UniqueID >= 0)
            {
                var currentTime = TaldavexSingleton.CurrentTime;
                var autonom = globalConfig.AutonomyBeginning;
                int tournamentLength = globalConfig.TournamentLengthInDays;

                // Each id gets its own block of days: length 7, id 8 and TournamentEndTime 20 give
                // start = AutonomyBeginning + 56 days and end = start + 6 days + 20 hours.
                mStartDate = autonom + TimeSpan.FromDays((int)(tournamentLength * UniqueID));
                mEndDate = mStartDate + TimeSpan.FromDays(tournamentLength - 1) + TimeSpan.FromHours(tournamentDuration);

            }
            else
            {
                mStartDate = TournamentUtils.ParseToUtc(mStartDateStr);
                mEndDate = TournamentUtils.ParseToUtc(mEndDateStr, tournamentDuration);
            }
            // Both branches end with conversion to local time before any comparison.
            mStartDate = mStartDate.ToLocalTime();
            mEndDate = mEndDate.ToLocalTime();

            CompleteIfNeeded();
        }

        /// <summary>
        /// Once the end date has passed, a player with a positive rank gets this id stored as last
        /// completed and the completed flag set; this runs on every init and rewrites the same
        /// values.
        /// </summary>
        public void CompleteIfNeeded()
        {
            if (mEndDate < TaldavexSingleton.CurrentTime)
            {
                var lUser = TaldavexSingleton.Context.CurrentUser.Get().GetTournamentData(mTournamentName);
                if (lUser.PlayerRank.Value > 0)
                {
                    lUser.LastCompletedID.Set(UniqueID);
                    lUser.IsCompleted.Set(true);
                    TaldavexSingleton.Context.Save();
                }
            }
        }

		public TimeSpan TimeLeft { get { return mEndDate - TaldavexSingleton.CurrentTime; } }
		
		/// <summary>
		/// Brackets are inclusive upper bounds: 12 players fall in the 11-20 bracket, and zero or
		/// negative counts in the first.
		/// </summary>
		public int Target(int playerCount)
		{
			if (playerCount <= 5)
				return mTarget1To5Players;
			if (playerCount <= 10)
				return mTarget6To10Players;
			if (playerCount <= 20)
				return mTarget11To20Players;
			if (playerCount <= 35)
				return mTarget21To35Players;
			return mTarget36PlayersOrMore;
		}
        
		/// <summary>
		/// Caches the fetched entries before calling back; resultReady runs only when the fetch
		/// resolves.
		/// </summary>
		public void Leaderboard(System.Action<LeaderboardEntry[]> resultReady)
		{
			Leaderboard_Highscore.GetChallengeLeaderboard (LeaderboardName).Then(
				res => {
                    mLeaderboardEntries = res;
					resultReady(res);
				}).Done();
		}

        public void CummulatedLeaderboard(System.Action<LeaderboardEntry[]> resultReady)
        {
            Leaderboard_Highscore.GetChallengeLeaderboard(CummulatedLeaderboardName).Then(
               res =>
               {
                   resultReady(res);
               }).Done();
        }

        /// <summary>
        /// Reports the larger of the cached total and the fetched sum, so a board summing 450
        /// against a cached 500 still reports 500.
        /// </summary>
        public void CumulatedScore(System.Action<int> resultReady)
        {
            Leaderboard_Highscore.GetChallengeLeaderboard(CummulatedLeaderboardName).Then(
                res =>
                {
                    int value = CalculateCumulatedScore(res);
                    if (value >= mCumulatedScore)
                        mCumulatedScore = value;
                    resultReady(mCumulatedScore);
                }).Done();
        }

        /// <summary>
        /// Sums every entry's score, not just the current user's, truncating each to int.
        /// </summary>
        int CalculateCumulatedScore(LeaderboardEntry[] entries)
        {
            var cumulatedScoreCalc = 0;

            foreach (var entry in entries)
                cumulatedScoreCalc += (int)entry.Score;

            return cumulatedScoreCalc;
        }

        /// <summary>
        /// Submits the increment to the per-tournament board, then updates the cumulated board.
        /// </summary>
        public void UpdateScore(int scoreToAdd)
        {
            TaldavexSingleton.Context.UpdateChallengeHighscore(LeaderboardName, scoreToAdd).Catch(F.IgnoreException).Done();

            UpdateCumulatedScore(scoreToAdd);
        }

        public void UpdateCumulatedScore(int scoreToAdd)
        {
            Leaderboard_Highscore.GetChallengeLeaderboard(CummulatedLeaderboardName).Then(
               res =>
               {
                   UpdateCumulatedScore(res, CummulatedLeaderboardName, scoreToAdd);
               }).Done();
        }

        /// <summary>
        /// Submits the user's existing entry plus the increment: a stored 300 plus 50 sends 350,
        /// and with no entry only 50 is sent. The cache becomes max(cache, board sum) + increment,
        /// e.g. max(900, 1000) + 50 = 1050.
        /// </summary>
        void UpdateCumulatedScore(LeaderboardEntry[] entries, string tournamentName, int scoreToAdd)
        {
            int newTotal = Math.Max(mCumulatedScore, CalculateCumulatedScore(entries)) + scoreToAdd;
            foreach (var entry in entries)
            {
                if (entry.UserID == TaldavexSingleton.Context.CurrentUser.Get().EntityId.Get())
                {
                    scoreToAdd += (int)entry.Score;
                    break;
                }
            }
            TaldavexSingleton.Context.UpdateChallengeHighscore(tournamentName, scoreToAdd).Catch(F.IgnoreException).Done();

            mCumulatedScore = newTotal;
        }

		/// <summary>
		/// Reward type and amounts come from the global config for this tournament's pool and the
		/// given player count.
		/// </summary>
		public RewardData RewardData(int playerCount)
		{
			RewardData lData = new RewardData ();
			var lConfig = SwrveConfig.Get<TournamentGlobalConfig>();
			lData.RewardType = lConfig.GetRewardType (mRewardPool);
			lData.Rewards = lConfig.GetRewards (mRewardPool, playerCount);
			return lData;
		}
	}

    public List<Tournament> Tournaments { get { return mTournaments; } }
    public List<int> OrderedTournaments { get { return mOrderedTournaments; } }

    /// <summary>
    /// The global tournament price passed through the happy-hours modifier for Cash.
    /// </summary>
    public int PlayForCashPrice{
		get{ 
			var lPrice = SwrveConfig.Get<TournamentGlobalConfig> ().TournamentPrice;
			var lHappyHours = SwrveConfig.Get<HappyHoursConfig> ();
			
			return lHappyHours.ApplyResourceModifier (lPrice, ResourceType.Cash, true);
        }
		
	}

	/// <summary>
	/// Returns the first open tournament in list order, or null when none is open; after
	/// InitAllTournament, list order follows OrderInLoop.
	/// </summary>
	public Tournament GetCurrentTournament() {
		List<Tournament> lTournaments = Tournaments;
		for(int i = 0;i < lTournaments.Count;++i)
		{
			var t = lTournaments[i];
			if(t.IsAvailable)
				return t;
		}
		return null;
	}

    /// <summary>
    /// id is a loop position, not a list index; positions past the looped count throw.
    /// </summary>
    public Tournament GetTournamentByOrder(int id)
    {
        return Tournaments[mOrderedTournaments[id]];
    }

    public void InitAllTournament()
    {
        mOrderedTournaments = new List<int>();
        //Sort list by order
        mTournaments.Sort((Tournament x, Tournament y) => { return x.mOrderInLoop.CompareTo(y.mOrderInLoop); });
        for (int i = 0; i < mTournaments.Count; ++i)
        {
            if (mTournaments[i].mOrderInLoop >= 0)
                mOrderedTournaments.Add(i);
        }

        // Renumbers loop orders to consecutive positions, e.g. 2, 5, 9 become 0, 1, 2, which the
        // wrap arithmetic in InitDateTime relies on.
        for (int i = 0; i < mOrderedTournaments.Count; ++i)
        {
            mTournaments[mOrderedTournaments[i]].mOrderInLoop = i;
        }

        // Dates are computed only after renumbering, because InitDateTime reads mOrderInLoop and
        // the looped count.
        for (int i = 0; i < mTournaments.Count; ++i)
        {
            mTournaments[i].InitDateTime(mOrderedTournaments.Count);
        }
    }
		
	/// <summary>
	/// Exact, case-sensitive name match; the first match wins, and the result is null if nothing
	/// matches.
	/// </summary>
	public Tournament GetTournament(string name) {
		List<Tournament> lTournaments = Tournaments;
		for(int i = 0;i < lTournaments.Count;++i)
		{
			if(lTournaments[i].mTournamentName == name)
				return lTournaments[i];
		}
		return null;
	}

    /// <summary>
    /// Finds a tournament by uid; otherwise appends a new default Tournament to the list and
    /// returns it.
    /// </summary>
    public override object GetInstance(string uid)
    {
        for (int i = 0; i < mTournaments.Count; ++i)
        {
            if (mTournaments[i].mUID == uid)
                return mTournaments[i];
        }
        var lTournament = new Tournament();
        mTournaments.Add(lTournament);
        return lTournament;
    }

    public override List<object> GetAllInstance()
    {
        // Returns a new list, so adding to it does not change mTournaments.
        return mTournaments.ConvertAll<object>(o => { return o; });
    }
}
