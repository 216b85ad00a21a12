using System;
using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Tutorial pointing hand model.
/// </summary>
public interface ITutorialPointingHandModel : IDisposable, IGUIModel
{
	/// <summary>
	/// Gets the scene/context configuration used to setup the tutorial.
	/// </summary>
	/// <value>The config.</value>
	ITutorialPointingConfig Config { get; }
}
}
