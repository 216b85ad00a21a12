/*
 * View contract for the tactical booster offer, which initializes and closes.
 */
namespace BelsaZa
{
	public interface IMarketTacticalBoosterView : IGUIView
	{
		void Initialize ();

		void Close ();
	}
}
