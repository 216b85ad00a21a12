/*
 * Theater view: set up with an enable-left flag, then switched on or off.
 */
namespace BelsaZa
{
	public interface IAdsTheaterView : IGUIView
	{
		void Initialize(bool enableLeft);

		void EnableTheater();

		void DisableTheater();
	}
}
