/*
 * Shows a rewarded amount with its resource icon, then at once animates it to the resource bar and
 * closes. LoadView builds the model and opens the view. When opening completes, OnComplete logs a
 * UI event on the reward image and starts the animation from it. It then runs the caller's
 * callback, hides the image and label, and closes.
 */
using UnityEngine;

using System;
using UnityEngine.UI;
using Taldavex.Promise;

namespace BelsaZa
{
  [GUIAttribute(typeof(OnScreenRewardPresenter))]
  public class OnScreenRewardView : GUIBaseView, IOnScreenRewardView
  {
    [SerializeField]
    Text mAmountLabel;
    [SerializeField]
    Image mRewardImage;

    [SerializeField]
    Sprite mSocialCoins,
      mCash,
      mEnergy;

    protected OnScreenRewardPresenter Presenter { get { return mPresenter as OnScreenRewardPresenter; } }

    public override bool IsRoot { get { return true; } }

    public override string SortingLayerName { get { return "OverEverythings"; } }

    public static IPromise<OnScreenRewardView> LoadView(ResourceType type, int amount,
      ResourcesView resourceView, Action onComplete)
    {
      var description = new OnScreenRewardModel(type, amount, onComplete, resourceView);

      var showDescription = new GUIManager.ShowDescription()
      {
        model = description
      };

      return GUIManager.ShowUI<OnScreenRewardView>(showDescription).Then(view =>
      {
        // The returned promise resolves with the view after its local position has been reset to
        // zero.
        view.transform.localPosition = Vector3.zero;
      });
    }

    public void Initialize()
    {
      mRewardImage.sprite = GetResourceImage(Presenter.GetResourceType());
      // Puts a plus sign before the amount formatted with thousands separators.
      mAmountLabel.text = string.Format("+{0}", Presenter.GetResourceAmount().ToStringWithThousandsSeparator());
    }

    void OnComplete()
    {
      // Has to run before LaunchRewardAnim, which starts from the sender of the current UI event
      // and does nothing when there is none.
      UIEventManager.LogEvent(mRewardImage.gameObject, Input.mousePosition);

      Presenter.LaunchRewardAnim(mRewardImage.sprite);
      Presenter.OnComplete();

      //Hide to prevent image going to infinity
      mRewardImage.gameObject.SetActive(false);
      mAmountLabel.gameObject.SetActive(false);

      CloseGui();
    }

    Sprite GetResourceImage(ResourceType resourceType)
    {
      // Energy uses the energy sprite; cash and every other type use the cash sprite.
      switch (resourceType)
      {
        case ResourceType.Energy: return mEnergy;
        case ResourceType.Cash: return mCash;
        default: return mCash;
      }
    }

    public override void OnOpenCompleted()
    {
      base.OnOpenCompleted();

      OnComplete();
    }
  }
}
