/*
 * Model contract for the game system screen, with no members of its own.
 */
using System;

namespace BelsaZa
{
    public interface IGameSystemModel : IDisposable, IGUIModel
    {
    }
}
