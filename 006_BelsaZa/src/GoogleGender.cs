/// <summary>
/// Gender values, with Unknown as the zero default.
/// </summary>
public enum GoogleGender
{
	Unknown,
	Male,
	Female
}
