/*
 * Answers leaderboard queries from two fixed in-memory boards built in the static constructor.
 * Each result comes back in a promise that has already succeeded. A lookup that finds no board or
 * no entry also succeeds, with an entry made from an empty string and two -1 values, so callers
 * must check the entry instead of waiting for a failure.
 */
using BelsaZa;
using Taldavex.Promise;
using System.Collections.Generic;

public static class StubGlobalConfig
{
	public static int ExperienceRequired;
    private static Dictionary<string, List<LeaderboardEntry>> mLeaderboards;

	static StubGlobalConfig()
	{
        ExperienceRequired = 1000;
        mLeaderboards = new Dictionary<string, List<LeaderboardEntry>>()
        {
            {"HO_Construction_Trailer", new List<LeaderboardEntry>(){ new LeaderboardEntry("TestPlayer", 1, 1000000), new LeaderboardEntry("OtherPlayer", 2, 950000) } },
            {"HO_Street", new List<LeaderboardEntry>(){ new LeaderboardEntry("OtherPlayer", 2, 950000), new LeaderboardEntry("TestPlayer",3,800000) } }
        };
	}

    public static IPromise<LeaderboardEntry> SendGetByRank(string boardID, int rank)
    {
        if (mLeaderboards.ContainsKey(boardID))
        {
            List<LeaderboardEntry> rankedList = mLeaderboards[boardID];
            // Returns the first entry in list order whose Rank equals the requested rank.
            foreach (LeaderboardEntry entry in rankedList)
            {
                if (entry.Rank == rank)
                    return Deferred<LeaderboardEntry>.Success(entry);
            }
        }

        return Deferred<LeaderboardEntry>.Success(new LeaderboardEntry(string.Empty, -1, -1));
    }

    public static IPromise<LeaderboardEntry> SendGetByID(string boardID, string userID)
    {
        // The argument is overwritten, so every call looks up the "TestPlayer" entry of the given
        // board, whatever user id is passed.
        userID = "TestPlayer";
        if (mLeaderboards.ContainsKey(boardID))
        {
            List<LeaderboardEntry> rankedList = mLeaderboards[boardID];
            foreach (LeaderboardEntry entry in rankedList)
            {
                if (entry.UserID == userID)
                    return Deferred<LeaderboardEntry>.Success(entry);
            }

        }

        return Deferred<LeaderboardEntry>.Success(new LeaderboardEntry(string.Empty, -1, -1));
    }
}
