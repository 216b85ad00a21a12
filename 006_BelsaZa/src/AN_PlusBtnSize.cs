/// <summary>
/// Plus button sizes numbered 0 to 3; SIZE_SMALL is the zero default.
/// </summary>
public enum AN_PlusBtnSize
{
	SIZE_SMALL,
	SIZE_MEDIUM,
	SIZE_TALL,
	SIZE_STANDARD
}
