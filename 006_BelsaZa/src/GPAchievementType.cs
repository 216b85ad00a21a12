/// <summary>
/// Standard versus incremental achievements; TYPE_STANDARD is the zero default.
/// </summary>
public enum GPAchievementType
{
	TYPE_STANDARD,
	TYPE_INCREMENTAL
}
