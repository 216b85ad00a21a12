/*
 * Model contract for the clarification brand popup, with no members of its own.
 */
using System;

namespace BelsaZa
{
    public interface IClarificationBrandModel : IDisposable, IGUIModel
    {
    }
}
