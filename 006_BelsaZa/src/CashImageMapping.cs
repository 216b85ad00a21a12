/// <summary>
/// Sealed ImageMapping subtype adding no members; daily rewards use it to look up cash sprites.
/// </summary>
public sealed class CashImageMapping : ImageMapping
{
}
