using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Tournament Icon View class, manages the bubble on the TO DO class
/// </summary>
public interface ITournamentIconView : IGUIView
{
	/// <summary>
	/// Activates the tournament button representing an official tournament.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	void ActivateTournamentButton(bool active);

	/// <summary>
	/// Activates the happy hour button.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	/// <param name="timeLeft">Time left.</param>
	/// <param name="currentEvent">Current event.</param>
	void ActivateHappyHourButton(bool active, float timeLeft, HappyHoursConfig.HappyHoursItem currentEvent);
}
}
