	
/// <summary>
/// Adds no members, so all of its behavior comes from the inherited ImageMapping.
/// </summary>
public sealed class FortuneWheelImageMapping : ImageMapping {
}
