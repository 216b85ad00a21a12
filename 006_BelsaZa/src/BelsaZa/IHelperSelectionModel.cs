/*
 * Model contract for choosing a helper on a TaskData side. It exposes the selected helper and the
 * list of next helpers, and offers a ready signal, friend invite and OS share of a picture.
 */
using System;
using System.Collections.Generic;

namespace BelsaZa
{
    public interface IHelperSelectionModel : IDisposable , IGUIModel
    {
        TaskData.Side Side { get; set; }

        Helper SelectedHelper 
        {
            get;
            set;
        }

        IList<Helper> GetNextHelpers();
        void HandleOnInviteFriendClicked();
        void OnReady();
        void TriggerOSShare(UnityEngine.Texture2D picture);
    }
}
