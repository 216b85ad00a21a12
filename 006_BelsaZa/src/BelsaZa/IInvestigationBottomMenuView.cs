/*
 * View contract for the investigation bottom menu, with no members of its own.
 */
namespace BelsaZa
{
    public interface IInvestigationBottomMenuView : IGUIView
    {
    }
}
