using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Tournament Result View Interface.
/// </summary>
public interface ITournamentResultView : IGUIView
{
	/// <summary>
	/// Inits the view.
	/// </summary>
	void Init ();

}
}
