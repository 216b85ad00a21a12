/// <summary>
/// Invitation kinds: real-time (0) or turn-based (1).
/// </summary>
public enum GP_InvitationType
{
	INVITATION_TYPE_REAL_TIME,
	INVITATION_TYPE_TURN_BASED
}
