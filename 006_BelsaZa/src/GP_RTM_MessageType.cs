/// <summary>
/// Message delivery kind: Reliable, the zero default, or Unreliable.
/// </summary>
public enum GP_RTM_MessageType
{
	Reliable,
	Unreliable
}
