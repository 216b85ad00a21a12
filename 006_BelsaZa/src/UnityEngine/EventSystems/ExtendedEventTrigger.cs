namespace UnityEngine.EventSystems
{
	/// <summary>
	/// The game's event trigger, put on objects in scenes and prefabs; named in EngineStrip so the
	/// build keeps it.
	/// </summary>
	public class ExtendedEventTrigger : EventTrigger
	{
	}
}
