/// <summary>
/// Configuration object with a single Init entry point.
/// </summary>
public interface ISwrveConfig
{
	void Init();
}
