/*
 * Model contract for the messages popup. It returns the message list, accepts one message or all
 * of them, and handles OnAskPower.
 */
using System.Collections.Generic;
using System;

namespace BelsaZa
{
    public interface IMessagesPopupModel : IDisposable, IGUIModel
    {
        List<MessageItemData> GetMessageList ();

        void OnAllMessagesAccepted ();

        void OnMessageAccepted (MessageItemData messageItemData);

        void OnAskPower ();
    }
}
