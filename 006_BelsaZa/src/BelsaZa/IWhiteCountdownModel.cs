using System;
using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// White countdown model.
/// </summary>
public interface IWhiteCountdownModel : IDisposable, IGUIModel
{
	/// <summary>
	/// Gets the name of the countdown animation clip.
	/// </summary>
	/// <value>The name of the countdown animation.</value>
	string CountdownAnimationName { get; }
}
}
