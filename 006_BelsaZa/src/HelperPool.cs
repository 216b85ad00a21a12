/*
 * Keeps HelperItemView instances for reuse. Released views are reparented under the pool and
 * stored, with one slot reserved for a selected view. AcquireHelper prefers that slot when asked
 * for a selected view, otherwise takes the oldest free view, and returns null when none is free.
 */
using BelsaZa;
using System.Collections.Generic;
using UnityEngine;

public class HelperPool : MonoBehaviour {
  private const int PoolSize = 16;
  private List<HelperItemView> mFreeHelpers = new List<HelperItemView>();
  private HelperItemView mFreeSelectedView = null;
  private bool mIsPoolFilled = false;

  public bool IsPoolFilled() {
    return mIsPoolFilled;
  }

  public int FillRemaining {
    get {
      // Becomes negative once more than 16 views are free.
      return PoolSize - mFreeHelpers.Count;
    }
  }

  public HelperItemView AcquireHelper(bool isSelected = false) {
    HelperItemView freeHelper = null;

    if(isSelected && mFreeSelectedView != null) {
      freeHelper = mFreeSelectedView;
      mFreeSelectedView = null;
      freeHelper.transform.localScale = Vector3.one;
      return freeHelper;
    }

    if(mFreeHelpers.Count > 0) {
      freeHelper = mFreeHelpers[0];
      mFreeHelpers.RemoveAt(0);
      freeHelper.transform.localScale = Vector3.one;
    }
    return freeHelper;
  }

  public void ReleaseHelper(HelperItemView helper, bool isSelected = false) {
    if(helper != null) {
      helper.transform.SetParent(gameObject.transform, false);

      if(isSelected) {
        mFreeSelectedView = helper;
      } else {
        mFreeHelpers.Add(helper);
      }
      // Once 16 views are free the flag stays true, since nothing here clears it.
      if(mFreeHelpers.Count >= PoolSize) {
        mIsPoolFilled = true;
      }
    }
  }

  public void DeselectIfNeeded() {
    // Deselects the reserved view and moves it into the general free list.
    if(mFreeSelectedView != null) {
      mFreeSelectedView.Deselect();
      mFreeHelpers.Add(mFreeSelectedView);
      mFreeSelectedView = null;
    }
  }
}
