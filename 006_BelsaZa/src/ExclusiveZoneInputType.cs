/// <summary>
/// CheckStartPoint is an alias of InputMustStartInZone, so both have the value 0.
/// </summary>
public enum ExclusiveZoneInputType
{
	InputMustStartInZone,
	NoMatterHowIn,
	CheckStartPoint = InputMustStartInZone
}
