/// <summary>
/// Declares no members of its own beyond its MonoSingletonPrefab base type.
/// </summary>
public class ScoreScreenSettings : MonoSingletonPrefab<ScoreScreenSettings>
{
}
