using BelsaZa;
using UnityEngine;

namespace BelsaZa
{
/// <summary>
/// Anchored tutorial pinching hand view.
/// </summary>
public interface ITutorialPinchingHandView : IGUIView
{
	/// <summary>
	/// Sets the anchored position.
	/// </summary>
	/// <param name="position">Position.</param>
	void SetAnchoredPosition (Vector2 position);

	/// <summary>
	/// Points each arrows outside.
	/// </summary>
	void SetArrowsPointingOutside ();


	/// <summary>
	/// Setups the appearance for the current platform.
	/// </summary>
	/// <param name="mobile">If set to <c>true</c> mobile.</param>
	/// <param name="inverse">If set to <c>true</c> inverse.</param>
	void SetupAppearance (bool mobile, bool inverse);
}
}
