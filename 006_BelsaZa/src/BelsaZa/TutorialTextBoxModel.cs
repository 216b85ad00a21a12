/*
 * Holds the text, buttons, portrait side and optional resource gift of a tutorial text box. It
 * relays continue and skip presses to subscribers that register through the Register and
 * Unregister methods. The presenter forwards button presses here.
 */
namespace BelsaZa
{
    using System;
    using TaldavexTypedMetadata;

    public sealed class TutorialTextBoxModel : IGUIModel, ITutorialTextBoxModel
    {
        /// <summary>
        /// Starting from empty delegates lets a press be invoked even when nothing has registered.
        /// </summary>
        private Action mOnContinueButtonPressed = delegate { };
        private Action mOnSkipButtonPressed = delegate { };

        /// <summary>
        /// The default shows placeholder text with a gift of 30 cash. The skip button is off and
        /// the side keeps its default value.
        /// </summary>
        public TutorialTextBoxModel()
        {
            Explanation = "Dummy text with a <color=green>green</color> word.";
            IsContinueButtonActive = true;
            ResourceGift = ResourceType.Cash;
            GiftAmount = 30;
        }

        public TutorialTextBoxModel(string explanation, bool continueButtonActive, TaskData.Side side, ResourceType gift, int giftAmount, bool skipButtonActive = false)
        {
            Explanation = explanation;
            IsContinueButtonActive = continueButtonActive;
            IsSkipButtonActive = skipButtonActive;
            BoxSide = side;
            ResourceGift = gift;
            GiftAmount = giftAmount;
        }

        public string Explanation { get; private set; }
        public bool IsContinueButtonActive { get; private set; }
        public bool IsSkipButtonActive { get; private set; }
        public TaskData.Side BoxSide { get; private set; }
        public ResourceType ResourceGift { get; private set; }
        public int GiftAmount { get; private set; }

        public void OnContinueButtonPressed()
        {
            mOnContinueButtonPressed();
        }

        public void OnSkipButtonPressed()
        {
            mOnSkipButtonPressed();
        }

        public void RegisterOnContinueButtonPressed(Action onPress)
        {
            mOnContinueButtonPressed += onPress;
        }

        public void UnregisterOnContinueButtonPressed(Action onPress)
        {
            mOnContinueButtonPressed -= onPress;
        }

        public void RegisterOnSkipButtonPressed(Action onPress)
        {
            mOnSkipButtonPressed += onPress;
        }

        public void UnregisterOnSkipButtonPressed(Action onPress)
        {
            mOnSkipButtonPressed -= onPress;
        }

        /// <summary>
        /// Clears only the continue handlers by setting the delegate to null; the skip handlers
        /// stay registered.
        /// </summary>
        public void Dispose()
        {
            mOnContinueButtonPressed = null;
        }
    }
}
