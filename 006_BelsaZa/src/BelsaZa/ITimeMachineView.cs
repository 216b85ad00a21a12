/*
 * View contract for the time machine screen, with no members of its own.
 */
namespace BelsaZa
{
    public interface ITimeMachineView : IGUIView
    {
    }
}
