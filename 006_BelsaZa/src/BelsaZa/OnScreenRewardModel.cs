/*
 * Holds the type and amount of one on-screen reward, the caller's completion callback and the
 * resource bar view, and starts the animation that moves the reward to that bar. The parameterless
 * constructor gives 10000 cash with no callback target and no resource view.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
  public sealed class OnScreenRewardModel : IDisposable, IGUIModel, IOnScreenRewardModel
  {
    public OnScreenRewardModel()
    {
      mType = ResourceType.Cash;
      mAmount = 10000;
    }

    public OnScreenRewardModel(ResourceType type, int amount, Action onComplete, ResourcesView resourceView)
    {
      mType = type;
      mAmount = amount;
      mOnComplete = onComplete;
      mResourceView = resourceView;
    }

    public void Dispose()
    {
      mOnComplete = null;
      mResourceView = null;
    }

    public ResourceType GetResourceType()
    {
      return mType;
    }

    public int GetResourceAmount()
    {
      return mAmount;
    }

    public void OnComplete()
    {
      // Null-checked because the constructor may store a null callback and Dispose clears it, so a
      // call after disposal does nothing.
      if (mOnComplete != null)
        mOnComplete();
    }

    public void LaunchRewardAnim(Sprite rewardIcon)
    {
      // The start point is the sender of the current UI event. OnScreenRewardView logs that event
      // on the reward image just before calling here, and with no event nothing animates.
      UIEvent currentEvent = UIEventManager.CurrentEvent;

      if (currentEvent == null)
        return;

      Vector3 targetPosition = mResourceView.GetResourceIconPosition(mType);

      ResourceTranslationFXGenerator.LaunchAnimationSequence(mType, mAmount, currentEvent.Sender.transform.position, targetPosition, () => { }, true, null, null, rewardIcon);
    }

    ResourceType mType = ResourceType.None;
    Action mOnComplete = () => { };
    int mAmount;
    ResourcesView mResourceView;
  }
}
