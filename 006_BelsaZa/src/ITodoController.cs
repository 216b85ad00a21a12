/// <summary>
/// Has no members, so a class can implement it without adding any code.
/// </summary>
public interface ITodoController
{
}
