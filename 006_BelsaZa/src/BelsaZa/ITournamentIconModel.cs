using System;
using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Tournament icon presentation model.
/// </summary>
public interface ITournamentIconModel : IDisposable, IGUIModel
{
    /// <summary>
    /// Gets the reference to the Worldmap
    /// </summary>
	WorldMapController Controller {get;}

	/// <summary>
	/// Gets a value indicating whether the tournament is currently active.
	/// </summary>
	/// <value><c>true</c> if tournament is active; otherwise, <c>false</c>.</value>
	bool IsTournamentActive { get; }

	/// <summary>
	/// Gets a value indicating whether a happy hour is currently active.
	/// </summary>
	/// <value><c>true</c> if happy hour is active; otherwise, <c>false</c>.</value>
	bool IsHappyHourActive {get;}

	/// <summary>
	/// Gets the remaining time for the happy hour.
	/// </summary>
	/// <value>The happy hour time left.</value>
	float HappyHourTimeLeft{ get; }

	/// <summary>
	/// Ends the tournament.
	/// </summary>
	void EndTournament();

	/// <summary>
	/// Gets the happy hour configuration data.
	/// </summary>
	/// <returns>The happy hour config.</returns>
	HappyHoursConfig.HappyHoursItem GetHappyHourConfig();
}
}
