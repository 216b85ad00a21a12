using UnityEngine;

/// <summary>
/// An achievement reached by counting: progress is the count against the amount needed, in
/// percent, and stops at 100 so that a count passing the goal still reports completion. The count
/// is kept in the achievement's save entry (Progress).
/// </summary>
public class CountAchievement : Achievement
{
	private int mCount;

	public CountAchievement(string id, bool hidden, int amountNeeded, bool shouldReportProgress = true)
		: base(id, hidden, shouldReportProgress)
	{
		this.amountNeeded = amountNeeded;
	}

	public int amountNeeded { get; private set; }

	public void AddToCount(int amount)
	{
		mCount += amount;
	}

	public void SetCount(int count)
	{
		mCount = count;
	}

	public override float GetProgress(bool forcePercent = false)
	{
		if (amountNeeded <= 0)
		{
			return 100f;
		}
		return Mathf.Min(100f, 100f * mCount / amountNeeded);
	}

	public override int GetCurrentAmount()
	{
		return mCount;
	}

	public override void RestoreProgress(float progress)
	{
		mCount = Mathf.CeilToInt(amountNeeded * progress / 100f);
	}

	public override void Reset()
	{
		base.Reset();
		mCount = 0;
	}

	protected override string Describe()
	{
		return string.Format("count={0}/{1}", mCount, amountNeeded);
	}

	protected override void SerializeData(SaveData.AchievementData data, bool save = true)
	{
		data.Progress.Set(mCount);
		base.SerializeData(data, save);
	}

	protected override void DeserializeData(SaveData.AchievementData data)
	{
		base.DeserializeData(data);
		mCount = data.Progress.Get();
	}
}
