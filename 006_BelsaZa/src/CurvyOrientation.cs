/// <summary>
/// Orientation sources: None, the zero default, then Tangent or ControlPoints.
/// </summary>
public enum CurvyOrientation
{
	None,
	Tangent,
	ControlPoints
}
