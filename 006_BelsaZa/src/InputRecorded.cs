/// <summary>
/// Recordable input gestures; None is 0 and Pinch is the last member, at 8.
/// </summary>
public enum InputRecorded
{
	None,
	Drag,
	Touch,
	Tap,
	Trace,
	TraceOrSwipe,
	HorizontalSwipe,
	VerticalSwipe,
	Pinch
}
