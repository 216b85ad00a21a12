/*
 * View contract for the bullet time intro screen, with no members of its own.
 */
namespace BelsaZa
{
    public interface IBulletTimeIntroView : IGUIView
    {
    }
}
