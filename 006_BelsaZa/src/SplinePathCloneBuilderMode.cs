/// <summary>
/// Clone building mode: CloneIndividual, the zero default, or CloneGroup.
/// </summary>
public enum SplinePathCloneBuilderMode
{
	CloneIndividual,
	CloneGroup
}
