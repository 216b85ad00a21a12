/*
 * View contract for the game system screen, with no members of its own.
 */
namespace BelsaZa
{
    public interface IGameSystemView : IGUIView
    {
    }
}
