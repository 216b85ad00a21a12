/*
 * Shows an empty or not-connected friend slot: a photo or default picture, the name when a helper
 * is given, a coin badge with the invite reward, and a rotating halo. Presses go straight to the
 * parent view. LeaveState restores the default picture and name before hiding the object, so the
 * next Init starts from a known look.
 */
using BelsaZa;
using CoreEngine.Loader;
using Taldavex.Api.Proto.V1.Services.Social.Types;
using UnityEngine;
using UnityEngine.UI;

public class HelperItemNotConnectedState : MonoBehaviour, IHelperItemState {
  private const string HaloAnimationName = "HaloRotation";
  [SerializeField] private RawImage mHelperPicture;
  [SerializeField] private Image mDefaultPicture;
  [SerializeField] private Text mPlayerName;
  [SerializeField] private Text mSocialCoins;
  [SerializeField] private Animation mHaloAnimation;
  [SerializeField] private Button mButton;
  public bool IsGeneric { get; set; }

  private IHelperItemView mParent;
  private ImageLoader mImageLoader;

  private void Update() {
    if(mButton.animator.GetCurrentAnimatorStateInfo(0).IsName("Pressed") && Input.GetKeyUp(KeyCode.Mouse0)) {
      mButton.animator.SetTrigger("Released");
    }
  }

  public void Init(IHelperItemView parent, Helper helper) {
    mParent = parent;
    gameObject.SetActive(true);
    BindImage(helper);

    if(helper != null) {
      mPlayerName.text = helper.Name;
    } else {
      mPlayerName.gameObject.SetActive(false);
    }

    bool learnedCash = TaldavexSingleton.Context.CurrentUser.Get().GetFTUEData().ResourceCashLearned.Get();
    // The badge's parent is shown only after the user has learned the cash resource.
    mSocialCoins.GetComponent<RectTransform>().parent.gameObject.SetActive(learnedCash);


    mSocialCoins.text = "+" + SwrveConfig.Get<SocialConfig>().CashGain_InviteFriend;

    mHaloAnimation.Play(HaloAnimationName);
  }

  private void BindImage(Helper helper) {
    // Without user details, or with a silhouette flag, the default picture shows. Otherwise the
    // photo loads asynchronously, with the default picture's object passed to the download
    // callback.
    if(helper == null || helper.UserDetail == null || helper.UserDetail.IsSilhouhette) {
      mDefaultPicture.gameObject.SetActive(true);
    } else {
      // The loader is built once from the first helper's picture cache and reused afterwards.
      if(mImageLoader == null) {
        mImageLoader = new ImageLoader(helper.UserDetail.PictureCache);
      }
      mImageLoader.LoadAsync(helper.UserDetail.PictureUrl, new SimpleRawImageDownloadCallback(mHelperPicture, mDefaultPicture.gameObject));
    }
  }

  public void LeaveState() {
    mDefaultPicture.gameObject.SetActive(true);
    mPlayerName.gameObject.SetActive(true);
    gameObject.SetActive(false);
  }

  public void ButtonPressed() {
    mParent.ButtonPressed();
  }

  public void Select() {}

  public void Deselect() {}
}
