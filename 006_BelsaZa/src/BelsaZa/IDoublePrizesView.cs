/*
 * View contract for the double-prizes popup, with one parameterless Init.
 */
namespace BelsaZa
{
    public interface IDoublePrizesView : IGUIView
    {
        void Init ();
    }
}
