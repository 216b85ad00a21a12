/*
 * Quest view contract with an InitView setup call and an OnEvent handler for UpdateEvent values.
 */
namespace BelsaZa
{
	public interface IAchievementQuestView : IGUIView
	{
		void InitView();

		void OnEvent(UpdateEvent type);
	}
}
