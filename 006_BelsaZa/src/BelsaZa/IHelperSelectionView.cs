/*
 * View contract for the helper selection screen, with no members of its own.
 */
namespace BelsaZa
{
    public interface IHelperSelectionView : IGUIView
    {
    }
}
