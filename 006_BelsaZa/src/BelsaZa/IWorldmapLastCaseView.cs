/*
 * View contract for the world map's last case screen, with no members of its own.
 */
namespace BelsaZa
{
    public interface IWorldmapLastCaseView : IGUIView
    {
    }
}
