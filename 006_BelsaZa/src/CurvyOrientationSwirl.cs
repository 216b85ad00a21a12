/// <summary>
/// Swirl scope: None, the zero default, then per Segment or across the whole Spline.
/// </summary>
public enum CurvyOrientationSwirl
{
	None,
	Segment,
	Spline
}
