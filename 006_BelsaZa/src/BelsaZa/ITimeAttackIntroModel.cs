using System;
using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Time attack intro model.
/// </summary>
public interface ITimeAttackIntroModel : IDisposable, IGUIModel
{
	/// <summary>
	/// Gets the time limit.
	/// </summary>
	/// <value>The time limit.</value>
	float TimeLimit { get; }

	/// <summary>
	/// Endings the intro.
	/// </summary>
	void EndingIntro ();

	/// <summary>
	/// Updates the timer.
	/// </summary>
    void UpdateTimer ();
}
}
