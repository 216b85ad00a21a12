/// <summary>
/// Sources for the initial up definition: ControlPoint, the zero default, or MinAxis.
/// </summary>
public enum CurvyInitialUpDefinition
{
	ControlPoint,
	MinAxis
}
