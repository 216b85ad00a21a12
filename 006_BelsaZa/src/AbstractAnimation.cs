/// <summary>
/// Abstract base for animation behaviours; subclasses share one protected constant, 0.8.
/// </summary>
public abstract class AbstractAnimation : NamedMonoBehaviour
{
    protected const float speedMultiplier = 0.8f;
}
