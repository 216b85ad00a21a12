/*
 * Shows the invite tile and forwards a press to the parent view only in the Facebook context and
 * only when no invite was sent today. DoFlash restarts every listed flash effect.
 */
using BelsaZa;
using System.Collections.Generic;
using UIFX;
using UnityEngine;
using UnityEngine.UI;

public class HelperItemInviteState : MonoBehaviour, IHelperItemState {
  private IHelperItemView mParent;
  [SerializeField] private Button mButton;
  [SerializeField] private List<ButtonFlashPlayer> mFlashs = new List<ButtonFlashPlayer>();

  private void Update() {
    // Fires Released when the button is in Pressed and the left mouse button goes up this frame.
    if(mButton.animator.GetCurrentAnimatorStateInfo(0).IsName("Pressed") && Input.GetKeyUp(KeyCode.Mouse0)) {
      mButton.animator.SetTrigger("Released");
    }
  }

  public void Init(IHelperItemView parent, Helper helper) {
    mParent = parent;
    gameObject.SetActive(true);
  }

  public void LeaveState() {
    gameObject.SetActive(false);
  }

  public void ButtonPressed() {
    if(TaldavexSingleton.Context.IsFacebook &&
     !FriendAppInviteModel.HasAlreadyInvitedToday()) {
      mParent.ButtonPressed();
    }
  }

  public void Select() {}

  public void Deselect() {}

  public void DoFlash() {
    foreach(var flash in mFlashs) {
      flash.enabled = false;
      flash.enabled = true;
    }
  }
}
