/// <summary>
/// Request types start at 1: TYPE_GIFT is 1 and TYPE_WISH is 2, so 0 has no name.
/// </summary>
public enum GPGameRequestType
{
	TYPE_GIFT = 1,
	TYPE_WISH
}
