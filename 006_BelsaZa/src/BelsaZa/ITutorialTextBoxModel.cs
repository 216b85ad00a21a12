using System;
using BelsaZa;
using UnityEngine;

namespace BelsaZa
{
/// <summary>
/// Tutorial text box model.
/// </summary>
public interface ITutorialTextBoxModel : IDisposable, IGUIModel
{
	/// <summary>
	/// Gets the explanation.
	/// </summary>
	/// <value>The explanation.</value>
	string Explanation { get; }

	/// <summary>
	/// Gets a value indicating whether this instance is continue button active.
	/// </summary>
	/// <value><c>true</c> if this instance is continue button active; otherwise, <c>false</c>.</value>
	bool IsContinueButtonActive { get; }

	/// <summary>
	/// Gets a value indicating whether this instance is skip button active.
	/// </summary>
	/// <value><c>true</c> if this instance is skip button active; otherwise, <c>false</c>.</value>
	bool IsSkipButtonActive { get; }

	/// <summary>
	/// Gets the box side.
	/// </summary>
	/// <value>The box side.</value>
	TaskData.Side BoxSide { get; }

	/// <summary>
	/// Gets the resource gift.
	/// </summary>
	/// <value>The resource gift.</value>
	ResourceType ResourceGift { get; }

	/// <summary>
	/// Gets the gift amount.
	/// </summary>
	/// <value>The gift amount.</value>
	int GiftAmount { get; }

	/// <summary>
	/// Raised when the continue button has been pressed.
	/// </summary>
	void OnContinueButtonPressed ();

	/// <summary>
	/// Raised when the skip button has been pressed.
	/// </summary>
	void OnSkipButtonPressed ();
}
}
