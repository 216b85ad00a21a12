/*
 * Presenter contract for the cheat menu, currently with no members.
 */
namespace BelsaZa
{
    public interface ICheatMenuPresenter
    {
    }
}
