using System;

namespace BelsaZa
{
    /// <summary>
    /// Base of every GUI model. The owner of a model disposes it; a presenter never does.
    /// </summary>
    public interface IGUIModel : IDisposable
    {
    }
}
