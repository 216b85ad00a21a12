/*
 * Shows one entry of the helper picker by switching between six state components, each a
 * serialized child, and passing input between the chosen state and the presenter. Initialize reads
 * the helper and item type from the presenter and calls Bind, which picks a state and calls its
 * Init with this view as parent. The state later calls back ButtonPressed or OnCooldownEnded.
 * Select, Deselect and FlashButton act only while the plain connected state is current.
 */
using Taldavex.Logger;
using UIFX;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace BelsaZa {
  [GUI(typeof(HelperItemPresenter))]
  public class HelperItemView : GUIBaseView, IGUIView, IHelperItemView {
    [SerializeField] private HelperItemInviteState mInviteState;
    [SerializeField] private HelperItemConnectedState mConnectedState;
    [SerializeField] private HelperItemNotConnectedState mNotConnectedState;
    [SerializeField] private HelperItemCooldown mCooldownState;
    [SerializeField] private HelperItemLoadingFriend mLoadingFriendState;
    [SerializeField] private HelperItemOSShareState mOSShareState;

    private IHelperItemState mCurrentState;
    private bool mIsInitializing = true;

    private HelperItemPresenter Presenter {
      get {
        return mPresenter as HelperItemPresenter;
      }
    }

    public override bool IsRoot {
      get {
        return true;
      }
    }

    public TaskData.Side Side {
      get {
        return Presenter.GetCurrentSide();
      }
    }

    public bool IsInitializing {
      get {
        return mIsInitializing;
      }
      set {
        mIsInitializing = value;
      }
    }

    public bool IsSelected {get; set; }

    public void Reset() {
      mCurrentState.LeaveState();
    }

    public void Initialize() {
      Bind(Presenter.Helper, Presenter.Type);
    }

    /// <summary>
    /// Friend items are sorted by helper data: a player still on cooldown gets the cooldown state,
    /// any other player the connected state, a named non-player the loading state, and anything
    /// else, including null, the not-connected state.
    /// </summary>
    public void Bind(Helper helper, HelperItemModel.HelperItemType type) {
      switch(type) {
        case HelperItemModel.HelperItemType.OSShare:
          mCurrentState = mOSShareState;
          break;
        case HelperItemModel.HelperItemType.Invite:
          mCurrentState = mInviteState;
          break;
        case HelperItemModel.HelperItemType.Generic:
          // The connected state reads this flag in BindImage to show side artwork instead of a
          // photo.
          mConnectedState.IsGeneric = true;
          mCurrentState = mConnectedState;
          break;
        case HelperItemModel.HelperItemType.Friend:
          if(helper != null && helper.IsPlayer) {
            if(helper.CooldownEndTime > TaldavexSingleton.CurrentTime) {
              mCurrentState = mCooldownState;
            } else {
              mCurrentState = mConnectedState;
            }
          } else if(helper != null && !string.IsNullOrEmpty(helper.Name)) {
            mCurrentState = mLoadingFriendState;
          } else {
            mCurrentState = mNotConnectedState;
          }
          break;
      }

      // An item type that no case matches keeps the previous state, or null on the first bind.
      if(mCurrentState != null) {
        mCurrentState.Init(this, helper);
      }
    }

    public void ButtonPressed() {
      Presenter.SelectItem();

      // The == compares against the connected instance itself, so a current cooldown state does
      // not count here, even though it derives from HelperItemConnectedState.
      if(mCurrentState as HelperItemConnectedState == mConnectedState) {
        IsSelected = true;
      }
    }

    public void Deselect() {
      if(mCurrentState as HelperItemConnectedState == mConnectedState && IsSelected) {
        mConnectedState.Deselect();
        IsSelected = false;
      }
    }

    public void Select() {
      if(mCurrentState as HelperItemConnectedState == mConnectedState) {
        Presenter.SelectItem();
        mCurrentState.Select();
        IsSelected = true;
      }
    }

    public void OnCooldownEnded() {
      Presenter.CooldownEnded();
    }

    public void FlashButton() {
      if(mCurrentState as HelperItemConnectedState == mConnectedState && !IsSelected) {
        mConnectedState.EnableFlash();
      }
    }

    public void FlashInviteHelper() {
      mInviteState.DoFlash();
    }

    public void FlashOSShareHelper() {
      mOSShareState.DoFlash();
    }

    public Helper CurrentHelper() {
      return Presenter.Helper;
    }
  }
}
