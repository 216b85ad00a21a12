/// <summary>
/// Out-of-range handling modes: Clamp is the zero default, then Loop and PingPong.
/// </summary>
public enum CurvyClamping
{
	Clamp,
	Loop,
	PingPong
}
