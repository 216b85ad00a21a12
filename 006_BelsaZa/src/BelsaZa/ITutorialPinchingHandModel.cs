using System;
using BelsaZa;
using UnityEngine;

namespace BelsaZa
{
/// <summary>
/// Tutorial pinching hand model.
/// </summary>
public interface ITutorialPinchingHandModel : IDisposable, IGUIModel
{
	/// <summary>
	/// Gets a value indicating whether this instance is pinching out.
	/// </summary>
	/// <value><c>true</c> if this instance is pinching out; otherwise, <c>false</c>.</value>
	bool IsPinchingOut { get; }

	/// <summary>
	/// Gets the hand position.
	/// </summary>
	/// <value>The hand position.</value>
	Vector2 HandPosition { get; }
}
}
