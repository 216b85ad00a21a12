/// <summary>
/// InteractiveObject is 0 and Default is 5; Count, 6, equals the number of layers above it.
/// </summary>
public enum PhysicsLayer
{
	InteractiveObject,
	GUI,
	Windows,
	Over,
	OverZoomed,
	Default,
	Count
}
