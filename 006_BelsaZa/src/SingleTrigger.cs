/// <summary>
/// An achievement reached at once when its event happens (a score or a run of days passing its
/// threshold); callers check trigerred so that it is triggered once. The state is kept in the
/// achievement's save entry (Progress 1 once triggered).
/// </summary>
public class SingleTrigger : Achievement
{
	public SingleTrigger(string id, bool hidden, bool shouldReportProgress = true)
		: base(id, hidden, shouldReportProgress)
	{
	}

	public bool trigerred { get; private set; }

	public void Trigger()
	{
		trigerred = true;
	}

	public override float GetProgress(bool forcePercent = false)
	{
		return trigerred ? 100f : 0f;
	}

	public override int GetCurrentAmount()
	{
		return trigerred ? 1 : 0;
	}

	public override void RestoreProgress(float progress)
	{
		trigerred = progress >= 100f;
	}

	public override void Reset()
	{
		base.Reset();
		trigerred = false;
	}

	protected override string Describe()
	{
		return "trigerred=" + trigerred;
	}

	protected override void SerializeData(SaveData.AchievementData data, bool save = true)
	{
		data.Progress.Set(trigerred ? 1 : 0);
		base.SerializeData(data, save);
	}

	protected override void DeserializeData(SaveData.AchievementData data)
	{
		base.DeserializeData(data);
		trigerred = data.Progress.Get() > 0;
	}
}
