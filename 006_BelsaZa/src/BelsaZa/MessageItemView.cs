/*
 * Fills one row of the messages popup from a MessageItemData and passes the accept action back to
 * whoever set it up. Init stores the data and the callback, then runs the Set steps in turn. Each
 * step shows the marketing, referral or friend version of the background, picture, level and
 * title, or writes the message, reward and button texts. Pressing accept calls the stored callback
 * with the serialized parent container. Reset puts back an empty callback so later presses do
 * nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CoreEngine.Loader;
using Com.BeltaFen.Tools;

namespace BelsaZa
{
    public class MessageItemView : MonoBehaviour
    {
        [SerializeField]
        private GameObject mSimpleBg;
        [SerializeField]
        private GameObject mMarketingBg;
        [SerializeField]
        private RawImage mFriendPicture;
        [SerializeField]
        private Image mMarketingImage;
        [SerializeField]
        private GameObject mFriendLevel;
        [SerializeField]
        private Text mFriendLevelLabel;
        [SerializeField]
        private Text mTitleLabel;
        [SerializeField]
        private Text mMessageLabel;
        [SerializeField]
        private Image mResourceImage;
        [SerializeField]
        private Text mResourcesAmountLabel;
        [SerializeField]
        private GameObject mAcceptButton;
        [SerializeField]
        private Text mAcceptButtonLabel;
        /// <summary>
        /// Container that holds this view; it is the value handed to the accept callback, so the
        /// receiver gets the container rather than this view.
        /// </summary>
        [SerializeField]
        private MessageViewContainer mParent;
        [SerializeField]
        private GameObject mPictureFrame;
        [SerializeField]
        private GameObject mReferralPicture;
        public MessageItemData MessageItemData { get; private set; }
        /// <summary>
        /// Starts as an empty delegate so it can be invoked before Init has run. Init overwrites it
        /// with whatever callback it is given.
        /// </summary>
        private event Action<MessageViewContainer> mOnMessageAccepted = delegate { };

        /// <summary>
        /// Sets every visual part from the new data on each call, so a view can be filled again
        /// with other data. Steps that only write in some branches leave earlier text in place in
        /// the others.
        /// </summary>
        public void Init(MessageItemData messageItemData, Action<MessageViewContainer> onMessageAccepted)
        {
            this.MessageItemData = messageItemData;
            this.mOnMessageAccepted = onMessageAccepted;

            this.SetBg();
            this.SetPicture();
            this.SetFriendLevel();
            this.SetTitle();
            this.SetMessage();
            this.SetResourcesImage();
            this.SetResourcesAmount();
            this.SetAcceptButtonLabel();
        }

        /// <summary>
        /// Drops the callback set by Init, so a press after Reset reaches the empty delegate and
        /// notifies no one.
        /// </summary>
        public void Reset()
        {
            this.mOnMessageAccepted = delegate { };
        }

        private void SetBg()
        {
            if (this.MessageItemData.IsMarketing)
            {
                this.mSimpleBg.SetActive(false);
                this.mMarketingBg.SetActive(true);
            }
            else
            {
                this.mSimpleBg.SetActive(true);
                this.mMarketingBg.SetActive(false);
            }
        }

        /// <summary>
        /// Marketing is checked before referral, so data flagged as both shows the marketing image.
        /// Only the plain friend branch starts a download, and only when a Friend is present.
        /// </summary>
        private void SetPicture()
        {
            if (this.MessageItemData.IsMarketing)
            {
                this.mMarketingImage.gameObject.SetActive(true);
                this.mFriendPicture.gameObject.SetActive(false);
            }
            else if (this.MessageItemData.IsReferral)
            {
                this.mFriendPicture.gameObject.SetActive(false);
                this.mMarketingImage.gameObject.SetActive(false);
                this.mPictureFrame.SetActive(false);
                this.mReferralPicture.SetActive(true);
            }
            else
            {
                this.mMarketingImage.gameObject.SetActive(false);
                this.mFriendPicture.gameObject.SetActive(true);

                if (this.MessageItemData.Friend != null)
                {
                    var loader = new ImageLoader(MessageItemData.Friend.PictureCache);
                    // The download is asynchronous, so the picture appears after Init has
                    // returned. The callback writes into mFriendPicture when the image arrives.
                    loader.LoadAsync(this.MessageItemData.Friend.PictureUrl, new SimpleRawImageDownloadCallback(this.mFriendPicture));
                }
            }
        }

        private void SetFriendLevel()
        {
            if (this.MessageItemData.IsMarketing)
            {
                this.mFriendLevel.SetActive(false);
            }
            else
            {
                this.mFriendLevel.SetActive(true);
                // Without FriendData the level badge is still shown, but its label keeps whatever
                // text it already had.
                if (this.MessageItemData.FriendData != null)
                {
                    this.mFriendLevelLabel.text = string.Empty + this.MessageItemData.FriendData.Level.Get();
                }

            }
        }

        /// <summary>
        /// Checks run in order: marketing, then a present Friend, then referral. If none match, the
        /// title text is left unchanged.
        /// </summary>
        private void SetTitle()
        {
            if (this.MessageItemData.IsMarketing)
            {
                this.mTitleLabel.text = LocalizationManager.GetLocal("MESSAGES_POPUP_MARKETING_TITLE");
            }
            else if (this.MessageItemData.Friend != null)
            {
                var text = this.MessageItemData.Friend.FirstName + " " + this.MessageItemData.Friend.LastName;
                var maxheight = this.mTitleLabel.rectTransform.rect.height;
                var generator = new TextGenerator(text.Length);
                TextGenerationSettings generationSettings = this.mTitleLabel.GetGenerationSettings(this.mTitleLabel.rectTransform.rect.size);

                // The name is measured at the label's current rect size with its own generation
                // settings. It is shortened only when the wrapped text would be taller than the
                // label.
                if (generator.GetPreferredHeight (text, generationSettings) > maxheight)
                {
                    // Tries ever shorter prefixes plus "..." until one fits. For an 11-character
                    // name the first try is 9 characters plus "...", then 8, and so on down to
                    // "..." alone. If even that is too tall, the full name is kept.
                    for (int i = text.Length - 2; i >= 0; i--)
                    {
                        var stringToTest = text.Substring(0, i)+ "...";
                        if (generator.GetPreferredHeight (stringToTest, generationSettings) <= maxheight) 
                        {
                            text = stringToTest;
                            break;
                        }
                    }
                }
                this.mTitleLabel.text = text;
            }
            else if (this.MessageItemData.IsReferral)
            {
                this.mTitleLabel.text = LocalizationManager.GetLocal("PARRAINAGE_REFERRAL_LEVEL_UP_TITLE");
            }
        }

        private void SetMessage()
        {
            this.mMessageLabel.text = this.MessageItemData.MessageText;
        }

        private void SetResourcesImage()
        {
            this.mResourceImage.sprite = this.MessageItemData.ResourcesData.MessageResourceImage;
        }

        private void SetResourcesAmount()
        {
            // Shows the quantity with a leading plus, so a quantity of 5 reads "+5".
            this.mResourcesAmountLabel.text = "+" + this.MessageItemData.ResourcesData.MessageResourcesQuantity;
        }

        private void SetAcceptButtonLabel()
        {
            // The type must match exactly, including case, to get the send-back label.
            if (this.MessageItemData.Type == "DailyGiftToFriend")
            {
                this.mAcceptButtonLabel.text = LocalizationManager.GetLocal("MESSAGES_POPUP_ACCEPT_SEND_BUTTON_LABEL");
            }
            else
            {
                this.mAcceptButtonLabel.text = LocalizationManager.GetLocal("MESSAGES_POPUP_ACCEPT_BUTTON_LABEL");
            }

        }

        public void OnAcceptPressed()
        {
            this.AcceptMessage();
        }

        private void AcceptMessage()
        {
            // Guards against a null callback passed to Init.
            if (this.mOnMessageAccepted != null)
            {
                this.mOnMessageAccepted(this.mParent);
            }
        }
    }
}
