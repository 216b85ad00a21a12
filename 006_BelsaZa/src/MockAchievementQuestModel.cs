/*
 * Test model that fills the achievement list with fixed placeholder families and fakes the
 * Facebook state. It links itself to a scene object named "MockBehaviour", whose on-screen buttons
 * drive it. Every data change raises RefreshView, which rebuilds the list, or RefreshAchievement,
 * which refreshes rows in place, through mOnEvent.
 */
using System.Collections.Generic;
using UnityEngine;

public class MockAchievementQuestModel : BelsaZa.AchievementQuestModel
{
    private GameObject mMockBehaviour;

    /// <summary>
    /// mMockBehaviour is still null on a new instance, so the guard never returns here.
    /// GameObject.Find returns null if no object has that name, and the GetComponent call then
    /// throws.
    /// </summary>
    public MockAchievementQuestModel()
    {
        if (mMockBehaviour != null)
        {
            return;
        }

        mMockBehaviour = GameObject.Find("MockBehaviour");
        mMockBehaviour.GetComponent<MockAchievementQuestModelBehaviour>().Model = this;
    }

    /// <summary>
    /// Returned by IsFacebookConnected in place of the real login state; the debug panel toggles
    /// it.
    /// </summary>
    public bool FakedFacebookConnect = false;

    public override bool IsFacebookConnected()
    {
        return FakedFacebookConnect;
    }

    protected override void InitializeModel()
    {
        mAchievementGroups = new List<AchievementsFamily>();

        FillPlaceholders();
    }

    private MockAchievementsFamily mFirstEntry;

    /// <summary>
    /// Replaces the groups with seven placeholder families, remembers the first one for progress
    /// edits, and rebuilds the view.
    /// </summary>
    public void FillPlaceholders()
    {
        mAchievementGroups.Clear();
        mAchievementGroups.Add(new MockAchievementsFamily(10, 20, 10, 30, 10, 50, 0));
        mAchievementGroups.Add(new MockAchievementsFamily(50, 10, 50, 20, 50, 50, 0));
        mAchievementGroups.Add(new MockAchievementsFamily(35, 10, 35, 30, 35, 50, 0));
        mAchievementGroups.Add(new MockAchievementsFamily(40, 20, 40, 60, 40, 100, 0));
        mAchievementGroups.Add(new MockAchievementsFamily(10, 20, 10, 30, 10, 50, 0));
        mAchievementGroups.Add(new MockAchievementsFamily(50, 10, 50, 20, 50, 50, 0));
        mAchievementGroups.Add(new MockAchievementsFamily(40, 20, 40, 60, 40, 100, 0));
        mFirstEntry = mAchievementGroups[0] as MockAchievementsFamily;
        mOnEvent(BelsaZa.UpdateEvent.RefreshView);
    }

    /// <summary>
    /// Replaces the groups with a single family whose progress can be stepped through from the
    /// debug panel.
    /// </summary>
    public void FillSingleEntry()
    {
        mAchievementGroups.Clear();
        mAchievementGroups.Add(new MockAchievementsFamily(0, 20, 0, 30, 0, 50, 0));
        mFirstEntry = mAchievementGroups[0] as MockAchievementsFamily;
        mOnEvent(BelsaZa.UpdateEvent.RefreshView);

    }

    /// <summary>
    /// Only bound rows are refreshed; the list is not rebuilt.
    /// </summary>
    public void SetFirstEntryProgress(int progress)
    {
        mFirstEntry.SetGlobalProgress(progress);
        mOnEvent(BelsaZa.UpdateEvent.RefreshAchievement);
    }

    void OnDestroy()
    {
        if (mMockBehaviour != null)
        {
            GameObject.DestroyImmediate(mMockBehaviour);
            mMockBehaviour = null;
        }
    }
}
