/*
 * Holds the helper list, side and chosen helper for the helper picker, and relays two actions: the
 * invite-friend callback given by the caller and an OS share of a picture. ReadyEvent listeners
 * run when OnReady is called.
 */
using Taldavex.Api.Proto.V1.Services.Social.Types;
using UnityEngine;

namespace BelsaZa {
  public sealed class HelperSelectionModel : IGUIModel, IHelperSelectionModel {
    /// <summary>
    /// Starting with an empty delegate lets OnReady invoke it without a null check; Dispose sets it
    /// to null, so OnReady must not follow Dispose.
    /// </summary>
    private System.Action mReadyEvent = () => {};

    public event System.Action ReadyEvent {
      add {
        mReadyEvent += value;
      }
      remove {
        mReadyEvent -= value;
      }
    }

    public Helper SelectedHelper { get; set; }
    public TaskData.Side Side { get; set; }
    private System.Collections.Generic.List<Helper> mHelpers;

    private System.Action mOnInviteFriendClicked = () => {};

    public HelperSelectionModel() {
      Side = TaskData.Side.White;
      mHelpers = new System.Collections.Generic.List<Helper>();
    }

    public HelperSelectionModel(System.Collections.Generic.List<Helper> helpers, TaskData.Side side, System.Action onInviteFriendClicked) {
      mHelpers = helpers;
      Side = side;
      // A null callback is replaced with a no-op.
      mOnInviteFriendClicked = onInviteFriendClicked ?? (() => {});
    }

    public void Dispose() {
      SelectedHelper = null;
      mOnInviteFriendClicked = null;
      mHelpers = null;
      mReadyEvent = null;
    }

    public System.Collections.Generic.IList<Helper> GetNextHelpers() {
      return mHelpers;
    }

    public void HandleOnInviteFriendClicked() {
      mOnInviteFriendClicked();
    }

    public void OnReady() {
      mReadyEvent();
    }

    public void TriggerOSShare(Texture2D picture) {
      string shareTitle = LocalizationManager.GetLocal("OSSHARE_TITLE").Replace("_", string.Empty);
      string shareSubject = LocalizationManager.GetLocal("OSSHARE_SUBJECT").Replace("_", string.Empty);
      string shareText = LocalizationManager.GetLocal("OSSHARE_TEXT").Replace("_", string.Empty);

      // Underscores have already been stripped from each localized string, and the text's format
      // placeholder receives the share URL from FriendInviteConfig.
      string shareTextURL = string.Format(shareText, SwrveConfig.Get<FriendInviteConfig>().OSShareURL);

      Sharing.Share(shareTitle, shareSubject, shareTextURL, picture, "image");
    }
  }
}
