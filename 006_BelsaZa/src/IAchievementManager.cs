/*
 * Contract for an achievement service. It takes a serializer in Init and is loaded with
 * achievements, families, leaderboards and family references through the Set methods. It then
 * records progress and scores, opens achievement and leaderboard screens, handles fallback
 * rewards, and resets either all achievements or the local ones. Completion and reset outcomes
 * come back through its events rather than through return values.
 */
using System;
using System.Collections.Generic;
using AchievementsEntities;

public interface IAchievementManager
{
	event Action<string> AchievementCompleted;

	event Action OnAchievementQuestItemCompleted;

	event Action ResetAchievementsFinished;

	/// <summary>
	/// The reset failure event carries a string, while the success event carries no data.
	/// </summary>
	event Action<string> ResetAchievementsFailed;

	int CompletedAchievementsCount
	{
		get;
	}

	int CompletedLocalAchievementsCount
	{
		get;
	}

	IAchievementSerializer Serializer
	{
		get;
	}

	void Init(IAchievementSerializer serializer);

	void SetAchievements(Dictionary<string, Achievement> achievements);

	void SetAchievementFamilies(Dictionary<string, AchievementsFamily> achievementFamilies);

	void SetLeaderboards(Dictionary<string, Leaderboard> leaderboards);

	/// <summary>
	/// Binds one family id to three achievement ids given as separate strings.
	/// </summary>
	void SetAchievementReferences(string family, string firstAchievement, string secondAchievement, string thirdAchievement);

	string GetFamilyOfAchievement(string id);

	void ReportProgress(string id, float progress);

	void ReportScore(string id, long score);

	void ShowAchievements();

	void ShowDefaultLeaderboard();

	void ShowLeaderboard(string id);

	void Report();

	void ResetAchievements();

	void ResetLocalAchievements();

	bool IsSupportedOnPlatform();

	bool IsPlayerAuthenticated();

	void AuthenticatePlayerIfPossible();

	void CheckForFallbackReward();

	void SetFallbackStepToCompleted(AchievementsFamily family, string achievement);

	/// <summary>
	/// Generic lookups by id, constrained to Achievement or AchievementsFamily subtypes.
	/// </summary>
	T Get<T>(string id) where T : Achievement;

	T GetAchievementFamily<T>(string id) where T : AchievementsFamily;

	Dictionary<string, AchievementsFamily> GetAchievementFamilies();
}
