/*
 * Passes helper picker input to the model: a chosen helper is stored, invite and share clicks are
 * forwarded, and Side and Helpers are read from the model.
 */
using Taldavex.Api.Proto.V1.Services.Social.Types;
using System.Collections.Generic;
using UnityEngine;

namespace BelsaZa {
  public class HelperSelectionPresenter : GUIPresenter  {

    private IHelperSelectionView View {
      get {
        return mView as IHelperSelectionView;
      }
    }

    public IHelperSelectionModel Model {
      get {
        return mModel as IHelperSelectionModel;
      }
    }

    public TaskData.Side Side {
      get {
        return Model.Side;
      }
    }

    public IList<Helper> Helpers {
      get {
        return Model.GetNextHelpers();
      }
    }

    /// <summary>
    /// Next and Before only log at Silly level.
    /// </summary>
    public void Next() {
      TaldavexSingleton.Context.Logger.Silly("Next clicked");
    }

    public void Before() {
      TaldavexSingleton.Context.Logger.Silly("Before clicked");
    }

    /// <summary>
    /// A null helper, or one that is neither generic nor a player, is treated as an invite request
    /// and leaves SelectedHelper unchanged.
    /// </summary>
    public void HelperSelected(Helper helper) {
      if (helper == null || (!helper.IsGeneric && !helper.IsPlayer)) {
        Model.HandleOnInviteFriendClicked();
      } else {
        Model.SelectedHelper = helper;
      }

    }

    public void InviteFriendClicked() {
      Model.HandleOnInviteFriendClicked();
    }

    public void OnOSShareClicked(Texture2D picture) {
      Model.TriggerOSShare(picture);
    }

    public void OnReady() {
      Model.OnReady();
    }
  }
}
