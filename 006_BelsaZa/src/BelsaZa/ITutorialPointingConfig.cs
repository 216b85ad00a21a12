using System;
using UnityEngine;

namespace BelsaZa
{
/// <summary>
/// Tutorial pointing hand configuration.
/// </summary>
public interface ITutorialPointingConfig
{
	/// <summary>
	/// Gets the target position.
	/// </summary>
	/// <value>The target position.</value>
	Vector2 TargetPosition { get; }

	/// <summary>
	/// Gets a value indicating whether arrow direction should be displayed.
	/// </summary>
	/// <value><c>true</c> if display hand direction; otherwise, <c>false</c>.</value>
	Boolean DisplayArrow { get; }

	/// <summary>
	/// Gets a value indicating whether the mouse pointer should be docked in the target.
	/// </summary>
	/// <value><c>true</c> if dock mouse; otherwise, <c>false</c>.</value>
	Boolean DockMouse { get; }

	/// <summary>
	/// Gets the hand rotation.
	/// </summary>
	/// <value>The hand rotation.</value>
	float HandRotation { get; }

	/// <summary>
	/// Gets the arrow rotation.
	/// </summary>
	/// <value>The arrow rotation.</value>
	float ArrowRotation { get; }

	/// <summary>
	/// Gets a value indicating whether the mouse pointer should simulate a press and hold.
	/// </summary>
	/// <value><c>true</c> if press and hold; otherwise, <c>false</c>.</value>
	Boolean PressAndHold { get; }
}
}
