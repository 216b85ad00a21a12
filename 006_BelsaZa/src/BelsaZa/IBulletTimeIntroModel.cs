/*
 * Model contract for the bullet time intro screen, with no members of its own.
 */
using System;

namespace BelsaZa
{
    public interface IBulletTimeIntroModel : IDisposable, IGUIModel
    {
    }
}
