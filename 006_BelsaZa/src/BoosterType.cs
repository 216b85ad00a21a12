/// <summary>
/// Booster kinds numbered 0 to 3; BulletTime is the zero default.
/// </summary>
public enum BoosterType
{
	BulletTime,
	DoubleHint,
	x6Combo,
	RandomTactic
}
