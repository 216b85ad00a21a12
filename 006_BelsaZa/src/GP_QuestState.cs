/// <summary>
/// Quest states run from UPCOMING at 1 to FAILED at 6, so 0 has no name.
/// </summary>
public enum GP_QuestState
{
	STATE_UPCOMING = 1,
	STATE_OPEN,
	STATE_ACCEPTED,
	STATE_COMPLETED,
	STATE_EXPIRED,
	STATE_FAILED
}
