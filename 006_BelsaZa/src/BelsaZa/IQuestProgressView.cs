/*
 * View contract for quest progress that fills its info and raises OnOpenComplete.
 */
using System;

namespace BelsaZa
{
    public interface IQuestProgressView : IGUIView
    {
        event Action OnOpenComplete;

        void FillQuestInfo ();
    }
}
