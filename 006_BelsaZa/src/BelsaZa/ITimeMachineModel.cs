/*
 * Model contract for the time machine screen, with no members of its own.
 */
using System;

namespace BelsaZa
{
    public interface ITimeMachineModel : IDisposable, IGUIModel
    {
    }
}
