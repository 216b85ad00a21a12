/// <summary>
/// Spline interpolation modes: Linear (0), CatmulRom, TCB and Bezier (3).
/// </summary>
public enum CurvyInterpolation
{
	Linear,
	CatmulRom,
	TCB,
	Bezier
}
