/*
 * Shows the player's pending messages in a pooled scroll list and lets them accept messages one at
 * a time or all at once. When the list is empty it switches to a no-messages state with an
 * ask-power button. InitView must run first: it sets which containers are visible, writes the
 * count label and gives the pooled list the item count plus callbacks that bind and reset recycled
 * item objects. Counts and indexes are re-read from the presenter's GetMessageList each time
 * rather than cached. Accepting one message runs a coroutine that hides the item, slides the items
 * below it upward, removes it from the scroll list and closes the popup if no messages remain.
 */
using CoreEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    [GUI(typeof(MessagesPopupPresenter))]
    public class MessagesPopupView : GUIBaseView, IMessagesPopupView
    {
        [SerializeField]
        private Text mMessagesAmountLabel;
        [SerializeField]
        private GameObject mScrollContainer;
        [SerializeField]
        private PooledScrollList mScrollRect;
        [SerializeField]
        private Button mAcceptAllButton;

        [SerializeField]
        private VerticalLayoutGroup mMessagesLayoutGroup;
        [SerializeField]
        private GameObject mMesasageItemPrefab;
        [SerializeField]
        private Button mAskPowerButton;
        [SerializeField]
        private Text mAskPowerButtonLabel;
        [SerializeField]
        private GameObject mNoMessagesContainer;

        /// <summary>
        /// Null if the attached presenter is not a MessagesPopupPresenter, since this is an "as"
        /// cast.
        /// </summary>
        private MessagesPopupPresenter Presenter => mPresenter as MessagesPopupPresenter;

        /// <summary>
        /// LoadMessages runs before the scroll list is initialized, so visibility is already set.
        /// An empty list still initializes the scroll list, with a count of 0.
        /// </summary>
        public void InitView()
        {
            LoadMessages();
            SetMessagesAmount();

            mScrollRect.Initialize(
                Presenter.GetMessageList().Count,
                mMesasageItemPrefab.GetComponent<LayoutElement>(),
                (go, index) => InitItem(go, index),
                resetItem => ResetItem(resetItem));
        }

        /// <summary>
        /// Loads messages from presenter and inits the scroll list
        /// </summary>
        private void LoadMessages()
        {
            // The empty case shows only the no-messages container and the ask-power button; the
            // non-empty case shows the list and the accept-all button.
            List<MessageItemData> list = Presenter.GetMessageList();
            if (list.Count == 0)
            {
                // Hides messages and action buttons. Shows no messages container
                mScrollContainer.SetActive(false);
                mAcceptAllButton.gameObject.SetActive(false);
                mNoMessagesContainer.SetActive(true);
                mAskPowerButton.gameObject.SetActive(true);
                mAskPowerButtonLabel.gameObject.SetActive(false);
                mAskPowerButtonLabel.gameObject.SetActive(true);
            }
            else
            {
                // This runs before the containers are shown, so a single-message ad case already
                // has its Close label when the button appears.
                SetActionButtonText();

                // Show all messages
                mScrollContainer.SetActive(true);
                mAcceptAllButton.gameObject.SetActive(true);
                mAskPowerButton.gameObject.SetActive(false);
                mNoMessagesContainer.SetActive(false);
            }
        }

        /// <summary>
        /// The index refers to the presenter's current list at bind time. Each pooled container
        /// holds both an ad view and a normal item view, and exactly one of them is left active for
        /// the bound data.
        /// </summary>
        private void InitItem(GameObject instance, int index)
        {
            MessageItemData data = Presenter.GetMessageList()[index];

            MessageViewContainer messageViewContainer = instance.GetComponent<MessageViewContainer>();
            messageViewContainer.Init(data);

            if (data.IsAd)
            {
                MailboxAdView mailboxAdView = messageViewContainer.MailboxAdView;
                mailboxAdView.Init(data, OnMessageAccepted);

                mailboxAdView.gameObject.SetActive(true);                
                messageViewContainer.MessageItemView.gameObject.SetActive(false);
            }
            else
            {
                MessageItemView messageItemView = messageViewContainer.MessageItemView;
                messageItemView.Init(data, OnMessageAccepted);

                messageItemView.gameObject.SetActive(true);
                messageViewContainer.MailboxAdView.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Uses the data stored on the container to reset only the view that InitItem activated for
        /// it.
        /// </summary>
        private void ResetItem(GameObject instance)
        {
            MessageViewContainer messageViewContainer = instance.GetComponent<MessageViewContainer>();
            MessageItemData data = messageViewContainer.MessageItemData;

            if (data.IsAd)
            {
                messageViewContainer.MailboxAdView.Reset();
            }
            else
            {
                messageViewContainer.MessageItemView.Reset();
            }
        }

        /// <summary>
        /// Sets Messages count
        /// </summary>
        private void SetMessagesAmount()
        {
            // The localized text is a format string. For example, with 3 messages, {0} becomes
            // "3".
            string baseText = LocalizationManager.GetLocal("MESSAGES_POPUP_MESSAGES_AMOUNT_LABEL");
            mMessagesAmountLabel.text = string.Format(baseText, Presenter.GetMessageList().Count);
        }

        /// <summary>
        /// Accepted message, accepts results and plays animation
        /// </summary>
        /// <param name="messageItemView"></param>
        private void OnMessageAccepted(MessageViewContainer messageItemView)
        {
            // The presenter is told first. StartCoroutine runs the animation up to its first
            // yield, then the count and button text are refreshed from the presenter's list.
            Presenter.TriggerMessageAccepted(messageItemView.MessageItemData);
            StartCoroutine(PlayMessagesAnimation(messageItemView));

            SetMessagesAmount();
            SetActionButtonText();
        }

        /// <summary>
        /// Checks is all messages are accepted and if yes, will exit GUI
        /// </summary>
        private void CheckNoMoreMessagesLeft()
        {
            // Called at the end of each single-accept animation, so the popup closes only after
            // the last message has finished animating out.
            if (Presenter.GetMessageList().Count == 0)
            {
                CloseGui();
            }   
        }

        #region Animations
        /// <summary>
        /// Plays animation when message is accepted. Basically moves other messages up
        /// </summary>
        /// <param name="acceptedMessage">Selected container</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator PlayMessagesAnimation(MessageViewContainer acceptedMessage)
        {
            // The layout group and scroll list are disabled, and GUI input is locked, so children
            // can be moved by hand without the layout repositioning them. All three are restored
            // at the end.
            mMessagesLayoutGroup.enabled = false;
            mScrollRect.enabled = false;
            LockInputManager.DisableGUIInput(false);

            Coroutine lastCoroutine = null;
            // Physical indexes follow the child order under the layout group. For example,
            // accepting the child at index 2 of 6 children gives a move range of 3 to 5.
            int firstIndexToMoveUp = mScrollRect.GetItemPhysicalIndex(acceptedMessage.gameObject) + 1;

            int lastItemToMoveUp = mMessagesLayoutGroup.transform.childCount - 1;

            yield return StartCoroutine(acceptedMessage.Hide());

            // A non-negative index means the pool has another item. In that case the accepted
            // object is parked far below the view instead of being deactivated. If the index is
            // above 0, the range shifts down by one, so the 3 to 5 example becomes 2 to 4.
            int nextIndex = mScrollRect.GetNextItemPhysicalIndex();
            if (nextIndex >= 0)
            {
                acceptedMessage.transform.position = new Vector3(acceptedMessage.transform.position.x, -10000f, 0);

                if (nextIndex > 0)
                {
                    firstIndexToMoveUp--;
                    lastItemToMoveUp--;
                }
            }
            else
            {
                acceptedMessage.gameObject.SetActive(false);
            }

            for (int index = firstIndexToMoveUp; index <= lastItemToMoveUp; index++)
            {
                Transform child = mMessagesLayoutGroup.transform.GetChild(index);
                // Each child moves up by its own height plus the layout spacing. For example, a
                // height of 120 with spacing 10 moves it 130.
                float moveUpValue = (child as RectTransform).rect.height + mMessagesLayoutGroup.spacing;
                lastCoroutine = StartCoroutine(child.GetComponent<MessageViewContainer>().MoveUp(moveUpValue));
            }

            // The item is removed from the scroll list after all moves have started but before
            // they finish.
            mScrollRect.RemoveItem(acceptedMessage.gameObject);

            if (lastCoroutine != null)
            {
                // Only the last MoveUp started is awaited; the other moves are not tracked.
                yield return lastCoroutine;
            }

            if (acceptedMessage != null)
            {
                // Reactivates the object, which is either parked off-screen or was deactivated
                // above.
                acceptedMessage.gameObject.SetActive(true);
            }

            mMessagesLayoutGroup.enabled = true;
            mScrollRect.enabled = true;
            LockInputManager.EnableGUIInput(false);

            CheckNoMoreMessagesLeft();
        }

        /// <summary>
        /// Sets action button text. Text can be Accept all or Close
        /// </summary>
        private void SetActionButtonText()
        {
            // Only changes the label when exactly one message is left and an ad can be shown;
            // otherwise the current text is left as it is.
            List<MessageItemData> listOfData = Presenter.GetMessageList();
            // If there's 1 item and it's the rating video, set the action button text to close rather than to accept.
            if (listOfData.Count == 1 && InPlayAdManager.CanShowAd())
            {
                // The first Text found among the button's children receives the Close label.
                Text[] textComponents = mAcceptAllButton.GetComponentsInChildren<Text>();
                if (textComponents.Length == 0)
                {
                    Debug.LogError("Could not find Text component for the close button.");
                    return;
                }
                textComponents[0].text = LocalizationManager.GetLocal("MAILBOX_CLOSE_BUTTON");
            }
        }
        #endregion

        /// <summary>
        /// Button handler for accepting all messages.
        /// </summary>
        public void OnAcceptAllMessagesPressed()
        {
            AcceptAllMessages();
        }

        /// <summary>
        /// Resets the scroll rect of this GUI when the user taps the AcceptAll button
        /// </summary>
        private void AcceptAllMessages()
        {
            // The scroll list stays disabled while items are removed, and is enabled again before
            // the final empty check.
            mScrollRect.enabled = false;

            List<MessageItemData> listOfData = Presenter.GetMessageList();
            //Only 1 item, the ad. Just close the GUI straight away.
            if (listOfData.Count == 1 && InPlayAdManager.CanShowAd())
            {
                // Execution continues after this call, so the later steps still run on the same
                // list.
                Presenter.Close();
            }

            if (Presenter.GetMessageList().Count != 0)
            {
                // Inform presenter about all accepted messages
                MessageViewContainer[] allViews = mScrollRect.GetComponentsInChildren<MessageViewContainer>();
                int i = 0;
                // i advances only in the else branch, so after a removal the same element is
                // checked again. It is passed over once it is an ad or its transform has no
                // parent.
                while (i < allViews.Length)
                {
                    // Ad messages are never accepted here and stay in the list.
                    if (allViews[i].MessageItemData.IsAd == false && allViews[i].transform.parent != null)
                    {
                        Presenter.TriggerMessageAccepted(allViews[i].MessageItemData);
                        mScrollRect.RemoveItem(allViews[i].gameObject);
                    }
                    else
                    {
                        i++;
                    }
                }

                SetMessagesAmount();
                SetActionButtonText();
            }

            mScrollRect.enabled = true;

            // If only ad messages remain, the count is not 0 and the popup stays open.
            if (Presenter.GetMessageList().Count == 0)
            {
                //If there are no messages left, close the GUI.
                Presenter.Close();
            }
        }

        /// <summary>
        /// Button handler for the ask-power button shown in the empty state.
        /// </summary>
        public void OnAskPowerPressed()
        {
            AskPower();
        }

        /// <summary>
        /// Triggers Ask for power - IncrementGift.
        /// </summary>
        private void AskPower()
        {
            Presenter.TriggerAskPower();
        }

        /// <summary>
        /// Closes GUI
        /// </summary>
        public void OnCloseClick()
        {
            // Closes through the presenter, not through CloseGui as CheckNoMoreMessagesLeft does.
            Presenter.Close();
        }
    }
}
