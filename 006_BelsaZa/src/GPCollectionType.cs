/// <summary>
/// Collection scope: GLOBAL, the zero default, or FRIENDS.
/// </summary>
public enum GPCollectionType
{
	GLOBAL,
	FRIENDS
}
