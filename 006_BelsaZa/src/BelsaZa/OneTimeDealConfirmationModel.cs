/*
 * Stores the action to run when the player confirms leaving the one-time deal. CloseParent invokes
 * it, so the action must not be null.
 */
using System;

using SaveData;

namespace BelsaZa
{
  public sealed class OneTimeDealConfirmationModel : IDisposable, IGUIModel, IOneTimeDealConfirmationModel
  {
    Action mOnConfirm;

    public OneTimeDealConfirmationModel(Action onConfirm)
    {
      mOnConfirm = onConfirm;
    }

    public void CloseParent()
    {
      mOnConfirm.Invoke();
    }

    public void Dispose()
    {

    }
  }
}
