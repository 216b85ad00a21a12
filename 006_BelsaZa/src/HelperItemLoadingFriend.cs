/*
 * Shows a named friend who is not yet a player: the name, a coin badge with the invite reward, and
 * a loading indicator controlled by FriendInviteConfig. Presses go straight to the parent view,
 * and Select and Deselect do nothing.
 */
using BelsaZa;
using Taldavex.Api.Proto.V1.Services.Social.Types;
using UnityEngine;
using UnityEngine.UI;

public class HelperItemLoadingFriend : MonoBehaviour, IHelperItemState {
  [SerializeField] private Image mDefaultPicture;
  [SerializeField] private Text mPlayerName;
  [SerializeField] private Text mSocialCoins;
  [SerializeField] private Button mButton;
  [SerializeField] private GameObject mLoading;
  public bool IsGeneric { get; set; }

  private IHelperItemView mParent;

  private void Update() {
    if(mButton.animator.GetCurrentAnimatorStateInfo(0).IsName("Pressed") && Input.GetKeyUp(KeyCode.Mouse0)) {
      mButton.animator.SetTrigger("Released");
    }
  }

  public void Init(IHelperItemView parent, Helper helper) {
    mParent = parent;
    gameObject.SetActive(true);

    if(helper != null) {
      mPlayerName.text = helper.Name;
    } else {
      mPlayerName.gameObject.SetActive(false);
    }

    var learnedCash = TaldavexSingleton.Context.CurrentUser.Get().GetFTUEData().ResourceCashLearned.Get();
    // The badge's parent object is shown only once the user has learned the cash resource.
    mSocialCoins.GetComponent<RectTransform>().parent.gameObject.SetActive(learnedCash);

    mSocialCoins.text = "+" + SwrveConfig.Get<SocialConfig>().CashGain_InviteFriend;

    mLoading.SetActive(SwrveConfig.Get<FriendInviteConfig>().AnimHelperLoading);
  }

  public void LeaveState() {
    // The name is made visible again because Init hides it for a null helper.
    mPlayerName.gameObject.SetActive(true);
    gameObject.SetActive(false);
  }

  public void ButtonPressed() {
    mParent.ButtonPressed();
  }

  public void Select() {}

  public void Deselect() {}
}
