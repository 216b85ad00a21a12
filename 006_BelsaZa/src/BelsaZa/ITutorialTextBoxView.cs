using BelsaZa;
using UnityEngine;

namespace BelsaZa
{
/// <summary>
/// Tutorial text box view.
/// </summary>
public interface ITutorialTextBoxView : IGUIView
{
	/// <summary>
	/// Sets the portrait and the textbox side.
	/// </summary>
	/// <param name="side">Side.</param>
	void SetPortraitSide(TaskData.Side side);

	/// <summary>
	/// Sets the explanation with a text.
	/// </summary>
	/// <param name="text">Text.</param>
	void SetExplanation (string text);

	/// <summary>
	/// Sets the visibility of the continue and/or the skip buttons.
	/// </summary>
	/// <param name="visible">If set to <c>true</c> visible.</param>
	/// <param name="skip">If set to <c>true</c> skip.</param>
	void SetContinueButtonActive (bool visible, bool skip);

	/// <summary>
	/// Sets the resource gift icon and label.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="qty">Qty.</param>
	void SetResourceGift(ResourceType type, int qty);

    /// <summary>
    /// Gets the resource icon game object.
    /// </summary>
    /// <returns>The resource icon game object.</returns>
    GameObject GetResourceIconGameObject();
}
}
