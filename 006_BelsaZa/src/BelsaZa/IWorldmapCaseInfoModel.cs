using System;
using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Worldmap case info presentation model.
/// </summary>
public interface IWorldmapCaseInfoModel : IDisposable, IGUIModel
{
	/// <summary>
	/// Gets the marker data.
	/// </summary>
	/// <value>The marker data.</value>
    IWorldmapMarkerModel MarkerData { get; }

	/// <summary>
	/// Raised when a player launch the case.
	/// </summary>
	void LaunchCase();

	/// <summary>
	/// Raised when a player download the case.
	/// </summary>
	void DownloadCase();

    /// <summary>
	/// Raised when a player changes the state of his share toggle for this case
	/// </summary>
	/// <param name="value">The new value for the toggle</param>
	void OnShareToggle(bool value);
}
}
