using System;
using UnityEngine.UI;
using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Class in charge of displaying and managing the Tactical Boosters buttons.
/// </summary>
public interface ITacticalBoostersView : IGUIView
{

	/// <summary>
	/// Gets a tactical booster button.
	/// </summary>
	/// <returns>A tactical booster button.</returns>
	/// <param name="index">Index of the desired tactical booster.</param>
	Button GetTacticalBoosterButton(int index);

	/// <summary>
	/// Gets the name of a tactical booster's icon by its index.
	/// </summary>
	/// <returns>The name of the tactical booster icon</returns>
	/// <param name="index">Index of the desired tactical booster.</param>
	string GetTacticalBoosterIconName(int index);

	/// <summary>
	/// Initializes the tactical boosters (buttons).
	/// </summary>
	void Initialize();

	/// <summary>
	/// Activates the helper tactical booster feedback for x amount of times.
	/// </summary>
	/// <param name="count">Amount of feedbacks that will be shown.</param>
	void ActivateHelperTacticalBooster(int count);

	/// <summary>
	/// Activates or deactivates the inactivity dialog regarding the tactical boosters.
	/// </summary>
	/// <param name="active">Boolean value to whether activate or deactivate.</param>
	void ActivateInactivityFeedback(bool active);

	/// <summary>
	/// Sets a tactical booster button interactable or not.
	/// </summary>
	/// <param name="buttonIndex">Index of the desired booster button to activate.</param>
	/// <param name="active">Boolean value indicating if the button should be usable or not.</param>
	void SetButtonAsUsable(int buttonIndex, bool active);

	/// <summary>
	/// Registers a method that will be called when the number of indices (HO tactical booster) change.
	/// </summary>
	void RegisterOnIndiceCountChange (Action<int> onIndiceCountChange);

	/// <summary>
	/// Unregisters a method that will be called when the number of indices (HO tactical booster) change.
	/// </summary>
	void UnregisterOnIndiceCountChange (Action<int> onIndiceCountChange);

	/// <summary>
	/// Shows the Booster Holder and the booster available.
	/// </summary>
	void ShowBoosters ();

	/// <summary>
	/// Validation based on the assigned tactical booster of the case.
	/// </summary>
	/// <returns>Boolean stating whether the inactivity feedback should be shown (true) or not (false).</returns>
	/// <param name="booster">The tactical booster of reference.</param>
	bool ValidateInactivityFeedback (TacticalBooster booster);

	/// <summary>
	/// Continues the inactivity feedback calculations now that the feedback has ended successfully.
	/// </summary>
	void NotifyFeedbackEnd ();
}
}
