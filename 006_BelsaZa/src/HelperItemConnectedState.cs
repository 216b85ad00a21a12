/*
 * Drives a connected helper's tile: picture, name, level, optional coin badge, a fill bar for the
 * helper's indice count, and a selection animation. Init stores the parent view and picks a target
 * fill from a step table. Update then grows the bar toward that target once the parent stops
 * initializing. Select and Deselect play one clip forwards or backwards, and LeaveState hides
 * every picture and the object.
 */
using BelsaZa;
using CoreEngine.Loader;
using Taldavex.Api.Proto.V1.Services.Social.Types;
using Taldavex.Logger;
using UIFX;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Connected state part of the Helper Item.
/// How progress bar works: http://answers.unity3d.com/questions/655896/ugui-progress-bar.html
/// </summary>
public class HelperItemConnectedState : MonoBehaviour, IHelperItemState {
  /// <summary>
  /// Fill amounts are indexed by indice count from 0 to 5; Init clamps counts outside that range.
  /// </summary>
  private static readonly float[] mHelperFillSteps = {HelperStepZero, HelperStepOne, HelperStepTwo, HelperStepThree, HelperStepFour, HelperStepFive};
  private const float HelperStepZero = 0.100f;
  private const float HelperStepOne = 0.250f;
  private const float HelperStepTwo = 0.415f;
  private const float HelperStepThree = 0.576f;
  private const float HelperStepFour = 0.750f;
  private const float HelperStepFive = 1.000f;
  private float mHelperNextStep = HelperStepZero;
  /// <summary>
  /// This field is only assigned here, so AnimHelper's rate always uses the distance from
  /// HelperStepZero to the target.
  /// </summary>
  private float mCurrentStep = HelperStepZero;
  private const string SelectHelperAnimationName = "Select_Helper";
  private const float HelperLoadAnimLength = 0.5f;
  private const float SelectAnimSpeed = 3f;

  [SerializeField] private RawImage mHelperPicture;
  [SerializeField] private Image mBlackPicture;
  [SerializeField] private Image mWhitePicture;
  [SerializeField] private Image mDefaultPicture;
  [SerializeField] private Button mButton;
  [SerializeField] private ButtonFlashPlayer mButtonFlash;
  [SerializeField] private Text mPlayerName;
  [SerializeField] private Image mHelperIndiceDisplay;
  [SerializeField] private Text mLevel;
  [SerializeField] private GameObject mLevelContainer;
  [SerializeField] private Animation mSelectAnimation;
  [SerializeField] private GameObject mSelectedGlow;
  [SerializeField] private Text mSocialCoinsText;
  [SerializeField] private GameObject mSocialCoinsObject;
  protected IHelperItemView mParent;
  private ImageLoader mImageLoader;
  public bool IsGeneric { get; set; }

  public virtual void Init(IHelperItemView parent, Helper helper) {
    if(mLevelContainer != null && helper.IsGeneric) {
      mLevelContainer.SetActive(false);
    }

    SetupCashGain(helper);

    mParent = parent;
    gameObject.SetActive(true);

    BindImage(helper);

    if(helper != null) {
      mPlayerName.text = helper.Name;
    }

    // For example, an IndiceCount of 3 targets 0.576, a count of 7 clamps to index 5 and targets
    // 1.0, and a negative count targets 0.100.
    mHelperNextStep = mHelperFillSteps[Mathf.Clamp(helper.IndiceCount, 0, mHelperFillSteps.Length - 1)];
    mLevel.text = helper.Level.ToString();
  }

  private void SetupCashGain(Helper helper) {
    if(mSocialCoinsObject != null) {
      // The coin badge shows only for player helpers once the user has learned the cash resource,
      // with the gift amount taken from SocialConfig.
      if(helper.IsPlayer && TaldavexSingleton.Context.CurrentUser.Get().GetFTUEData().ResourceCashLearned.Get()) {
        mSocialCoinsObject.SetActive(true);
        mSocialCoinsText.text = "+" + SwrveConfig.Get<SocialConfig>().CashGain_SendHelperGift;
      } else {
        mSocialCoinsObject.SetActive(false);
      }
    }
  }

  public void LeaveState() {
    Deselect();

    mBlackPicture.gameObject.SetActive(false);
    mWhitePicture.gameObject.SetActive(false);
    mDefaultPicture.gameObject.SetActive(false);
    mHelperPicture.gameObject.SetActive(false);
    gameObject.SetActive(false);
  }

  private void BindImage(Helper helper) {
    // Generic helpers get black or white artwork based on the parent's Side. Without user details,
    // or with a silhouette, the default picture shows. Otherwise the photo loads asynchronously
    // into mHelperPicture.
    if(IsGeneric) {
      if(mParent.Side == TaskData.Side.Black) {
        mBlackPicture.gameObject.SetActive(true);
      } else {
        mWhitePicture.gameObject.SetActive(true);
      }
    } else if(helper == null || helper.UserDetail == null || helper.UserDetail.IsSilhouhette) {
      mDefaultPicture.gameObject.SetActive(true);
    } else {
      if(mImageLoader == null) {
        mImageLoader = new ImageLoader(helper.UserDetail.PictureCache);
      }
      mImageLoader.LoadAsync(helper.UserDetail.PictureUrl, new SimpleRawImageDownloadCallback(mHelperPicture, mDefaultPicture.gameObject));
    }
  }

  public void ClearIndice() {
    mHelperIndiceDisplay.fillAmount = HelperStepZero;
  }

  public void ButtonPressed() {
    DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("ButtonClickSound");
    if(mParent != null) {
      mParent.ButtonPressed();
    }
    Select();
  }

  public void Select() {
    // Moving the parent to the last sibling position draws this tile above its neighbours in the
    // UI.
    transform.parent.SetAsLastSibling();

    mSelectAnimation[SelectHelperAnimationName].speed = SelectAnimSpeed;
    mSelectAnimation[SelectHelperAnimationName].time = 0;
    mSelectAnimation.Play(SelectHelperAnimationName);
    mSelectedGlow.SetActive(true);
  }

  public void Deselect() {
    // Does nothing unless the parent reports the item as selected, so callers must clear
    // IsSelected only after calling this.
    if(!mParent.IsSelected) return;
    mSelectedGlow.SetActive(false);
    // Animation.Play needs an active object, so an inactive tile is switched on just long enough
    // to start the reversed clip and is then switched off again.
    if(!gameObject.activeInHierarchy) {
      gameObject.SetActive(true);
      mSelectAnimation[SelectHelperAnimationName].speed = -SelectAnimSpeed;
      mSelectAnimation[SelectHelperAnimationName].time = 0;
      mSelectAnimation.Play(SelectHelperAnimationName);
      gameObject.SetActive(false);
    } else {
      mSelectAnimation[SelectHelperAnimationName].speed = -SelectAnimSpeed;
      mSelectAnimation[SelectHelperAnimationName].time = mSelectAnimation[SelectHelperAnimationName].length;
      mSelectAnimation.Play(SelectHelperAnimationName);
    }
  }

  public virtual void Update() {
    float currentStep = mHelperIndiceDisplay.fillAmount;

    if(mParent != null && !mParent.IsInitializing && currentStep < mHelperNextStep) {
      AnimHelper();
    }

    // A bar above the target snaps down at once: a fill of 1.0 with a target of 0.25 becomes 0.25.
    if(currentStep > (mHelperNextStep)) {
      mHelperIndiceDisplay.fillAmount = Mathf.Clamp(currentStep, HelperStepZero, mHelperNextStep);
    }

    if(mButton != null) {
      // When the button's animator is in Pressed and the left mouse button is released this frame,
      // the Released trigger fires.
      if(mButton.animator.GetCurrentAnimatorStateInfo(0).IsName("Pressed") && Input.GetKeyUp(KeyCode.Mouse0)) {
        mButton.animator.SetTrigger("Released");
      }
    }
  }

  private void AnimHelper() {
    float val = 0;
    var stepDiff = mHelperNextStep - mCurrentStep;
    // With a target of 0.576 the rate is (0.576 - 0.1) / 0.5 = 0.952 per second, so a bar starting
    // at 0.1 reaches the target in half a second.
    val = mHelperIndiceDisplay.fillAmount + ((stepDiff / HelperLoadAnimLength) * Time.deltaTime);
    val = Mathf.Clamp(val, HelperStepZero, mHelperNextStep);
    mHelperIndiceDisplay.fillAmount = val;
  }

  public void EnableFlash() {
    // Turning the component off and on runs its disable and enable handlers again, even if it was
    // already enabled.
    mButtonFlash.enabled = false;
    mButtonFlash.enabled = true;
  }
}
