/// <summary>
/// Package delivery kind in upper case: RELIABLE (0) or UNRELIABLE (1).
/// </summary>
public enum GP_RTM_PackageType
{
	RELIABLE,
	UNRELIABLE
}
