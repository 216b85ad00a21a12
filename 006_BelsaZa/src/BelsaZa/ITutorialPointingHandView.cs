using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Tutorial pointing hand view.
/// </summary>
public interface ITutorialPointingHandView : IGUIView
{
	/// <summary>
	/// Setups the appearance using parameters from the provided configuration.
	/// </summary>
	/// <param name="config">Configuration.</param>
	void SetupAppearance (ITutorialPointingConfig config);
}
}
