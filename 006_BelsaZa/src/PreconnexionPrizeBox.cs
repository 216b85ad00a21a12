using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Handles the visual effect and transitions for the visual design on a prize box in the iAP 
/// preconnexion.
/// </summary>
public class PreconnexionPrizeBox : MonoBehaviour
{
    private const string BoxChoosingAnimation = "ShowClaimedPrize";
    private const string UnclaimedPrizeAnimation = "ShowUnclaimedPrize";

    [SerializeField]
    private Animation mBoxOpening;

    [SerializeField]
    private PrizeObjects mUnclaimedPrize;

    [SerializeField]
    private PrizeObjects mClaimedPrize;

    [SerializeField]
    private Button mChooseButton;

    public event Action<PreconnexionPrizeBox> OnBoxChoosen;

    public event Action OnPrizeAnnounced;

    private int Quantity
    {
        set
        {
            // Both the claimed and unclaimed views get the quantity, so the value is set whichever
            // view is shown.
            mClaimedPrize.Quantity.text = "+" + value.ToStringWithThousandsSeparator();
            mUnclaimedPrize.Quantity.text = "+" + value.ToStringWithThousandsSeparator();
        }
    }

    /// <summary>
    /// Configures and triggers the animation of the prize box.
    /// </summary>
    /// <param name="giftImage">The image of the prize to be opened from the box.</param>
    /// <param name="giftQuantity">The quantity of gifts envolved for this prize.</param>
    /// <param name="isChosenBox">If this is the user choosen prize box.</param>
    public void OpenBoxWithPrize(Texture2D giftImage, int giftQuantity, bool isChosenBox)
    {
        // Without an animation nothing happens, including the button still staying interactable.
        if (mBoxOpening == null)
        {
            return;
        }

        SetIcon(giftImage, isChosenBox);
        Quantity = giftQuantity;
        string animation = isChosenBox ? BoxChoosingAnimation : UnclaimedPrizeAnimation;
        mBoxOpening.Play(animation);

        // Disabled for both boxes so no further choice can be made once prizes are revealed.
        mChooseButton.interactable = false;
        if (isChosenBox)
        {
            // The chosen box hides its button, while the other boxes only stop pulsing.
            mChooseButton.GetComponent<Animator>().SetBool("Visible", false);
        } 
        else
        {
            mChooseButton.GetComponent<Animator>().SetBool("Pulse", false);
        }
    }

    /// <summary>
    /// Notifies that the user has chosen this box.
    /// </summary>
    public void OnChooseButtonPressed()
    {
        if (OnBoxChoosen != null)
        {
            OnBoxChoosen(this);
        }
    }

    /// <summary>
    /// React to the ending of the announcement animation for the prize, removing any possible
    /// leftover listeners for announcement end.
    /// </summary>
    public void PrizeAnnouncementAnimationEnd()
    {
        // Meant to be called from the animation's end event; clearing the listeners makes each
        // subscriber fire once per announcement.
        if (OnPrizeAnnounced != null)
        {
            // Inform the callback
            OnPrizeAnnounced();
            // And remove it
            OnPrizeAnnounced = null;
        }
    }

    private void SetIcon(Texture2D image, bool forClaimedPrize)
    {
        Image prizeImageObject = forClaimedPrize
            ? mClaimedPrize.Icon
            : mUnclaimedPrize.Icon;

        if (prizeImageObject != null && image != null)
        {
            // Create sprite of the prize
            prizeImageObject.sprite = image.CreateSprite();
        }
    }

    [Serializable]
    public class PrizeObjects
    {
        public Image Icon;
        public Text Quantity;
    }
}
