/// <summary>
/// Single-method contract for a hidden-object manipulation setup step.
/// </summary>
public interface IHiddenObjectManipulationBehaviour
{
	void Setup();
}
