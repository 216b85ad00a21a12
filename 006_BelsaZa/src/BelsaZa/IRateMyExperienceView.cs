/*
 * View contract for the rate-my-experience popup, with no members of its own.
 */
namespace BelsaZa
{
    public interface IRateMyExperienceView : IGUIView
    {
    }
}
