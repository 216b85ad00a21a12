/*
 * Case progress panel view with an Init that takes a lock flag, a show-button activator and Show.
 */
namespace BelsaZa
{
	public interface ICaseProgressPanelView : IGUIView
	{
		void Init(bool isLocked);

		void ActivateShowButton();

		void Show();
	}
}
