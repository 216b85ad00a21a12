/// <summary>
/// Resource kinds where Count, 2, equals the number of real members listed before it.
/// </summary>
public enum HOResourceType
{
	Star,
	Points,
	Count
}
