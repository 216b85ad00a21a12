/// <summary>
/// Count is 5, the number of real resources; None comes after it, at 6.
/// </summary>
public enum ResourceType
{
	Energy,
	Star,
	Cash,
	Experience,
	SocialCoins,
	Count,
	None
}
