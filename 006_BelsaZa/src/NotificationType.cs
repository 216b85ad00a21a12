/// <summary>
/// Notification categories numbered 0 to 16, with TestNotification as the zero default.
/// </summary>
public enum NotificationType
{
	TestNotification,
	starterPackNotification,
	TodoTimewallEnd,
	CaseUnlocked,
	EnergyFull,
	Retention,
	Reengagement,
	Story,
	Quest,
	DailyGift,
	TournamentStart,
	TournamentEnd,
	TournamentComeBack,
	WorldmapWheel,
	LimitedTimeDeal,
	DynamicRetention,
	HappyHour
}
