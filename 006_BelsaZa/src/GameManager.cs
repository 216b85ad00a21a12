/// <summary>
/// Holds the hidden-object score multiplier steps; a step's value is its index in the
/// multiplier bar (step 0 is x1, step 5 is x100), as EconomyConfig.GetMultiplierBonus reads it.
/// </summary>
public static class GameManager
{
	public enum MULTIPLIER_INDEX
	{
		X1,
		X2,
		X5,
		X10,
		X50,
		X100
	}
}
