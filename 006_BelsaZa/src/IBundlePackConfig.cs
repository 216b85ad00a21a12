/// <summary>
/// Bundle pack settings: target bundle, image name, and title and description getters.
/// </summary>
public interface IBundlePackConfig
{
	string TargetBundle
	{
		get;
	}

	string ImageName
	{
		get;
	}

	string GetTitle();

	string GetDescription();
}
