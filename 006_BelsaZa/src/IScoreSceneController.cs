/// <summary>
/// An empty interface: implementers take on no members, and only the type itself is shared.
/// </summary>
public interface IScoreSceneController
{
}
