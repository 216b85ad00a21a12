/// <summary>
/// Ad availability states; a zero-initialized value reads as Hidden, not Unavailable.
/// </summary>
public enum AdDisponibility
{
	Hidden,
	Available,
	Unavailable
}
