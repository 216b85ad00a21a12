using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Time attack intro view.
/// </summary>
public interface ITimeAttackIntroView : IGUIView
{

	/// <summary>
	/// Initializes this instance.
	/// </summary>
	void Initialize();


	/// <summary>
	/// Sets the time label.
	/// </summary>
	/// <param name="value">Countdown number.</param>
	void SetTimeLabel(float value);
}
}
