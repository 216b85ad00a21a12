/*
 * Boost energy bar view whose single member refreshes the button's text.
 */
namespace BelsaZa
{
	public interface IBoostEnergyBarView : IGUIView
	{
		void ChangeButtonText();
	}
}
