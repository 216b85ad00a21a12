/*
 * View contract initialized with rank, a long score and the HO task.
 */
namespace BelsaZa
{
    public interface ILeaderboard_Top3View : IGUIView
    {
        void Init(int rank, long score, TaskData hoTask);

        void OnCloseClicked();
    }
}
