using System;
using BelsaZa;
using UnityEngine.UI;

namespace BelsaZa
{
/// <summary>
/// Worldmap case info view.
/// </summary>
public interface IWorldmapCaseInfoView : IGUIView
{
	/// <summary>
	/// Displaies the case info.
	/// </summary>
	/// <param name="caseData">Case data.</param>
	void DisplayCaseInfo(IWorldmapMarkerModel caseData);

	/// <summary>
	/// Sets the state of the popup : locked, download or launch.
	/// </summary>
	/// <param name="progress">Progress.</param>
	void SetState(float progress);

	/// <summary>
	/// Gets the market data.
	/// </summary>
	/// <returns>The market data.</returns>
	IWorldmapMarkerModel GetMarketData();

	/// <summary>
	/// Raised when a player click on the launch button.
	/// </summary>
	void OnLaunchCase();

	/// <summary>
	/// Raised when a player click on the download button.
	/// </summary>
	void OnDownloadCase();

	/// <summary>
	/// Shows the translation warning (non translated for the user's language).
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	void ShowNonTranslatedCaseWarning (bool show);
}
}
