namespace UnityEngine.EventSystems
{
	/// <summary>
	/// The game's input module, put on the event system in scenes; named in EngineStrip so the build
	/// keeps it.
	/// </summary>
	public class PinchInputModule : StandaloneInputModule
	{
	}
}
