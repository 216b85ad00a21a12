/*
 * Empty model with nothing to hold and nothing to release on disposal.
 */
using System;

namespace BelsaZa
{
    public sealed class TimeMachineModel : ITimeMachineModel, IDisposable
    {
        public TimeMachineModel() { }

        public void Dispose() { }
    }
}
