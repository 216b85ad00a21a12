/// <summary>
/// Declares no members, so implementing it adds no methods or obligations to a class.
/// </summary>
public interface IMVPCSampleController
{
}
