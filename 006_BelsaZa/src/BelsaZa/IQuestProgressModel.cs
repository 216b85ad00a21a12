/*
 * Model contract for the quest progress popup, with no members of its own.
 */
using System;

namespace BelsaZa
{
    public interface IQuestProgressModel : IDisposable, IGUIModel
    {
    }
}
