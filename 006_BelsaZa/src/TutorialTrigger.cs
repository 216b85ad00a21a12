/// <summary>
/// Trigger kinds a story tutorial may carry, compared with TutorialData.Type (an sbyte), so they
/// are sbyte constants rather than an enum. They lie outside Tutorial.Type (1 to 16), so a
/// tutorial built in code never reads as one of them.
/// </summary>
public static class TutorialTrigger
{
	public const sbyte LEVEL_UP = 17;
	public const sbyte IN_GAME_HIDDEN_OBJECT = 18;
}
