/*
 * Sits between the messages popup view and its model. On connect it looks up the scene's
 * WorldMapController and asks the view to build itself. Accept actions go to the model first, then
 * tell the menu bar to update its messages so it reflects what was settled.
 */
using System.Collections.Generic;

namespace BelsaZa
{
    public class MessagesPopupPresenter : GUIPresenter {

        private WorldMapController mWorldMapController;

        #region GUIPresenter

        /// <summary>
        /// Cast with "as", so an attached view of another type gives null here.
        /// </summary>
        private IMessagesPopupView View
        {
            get { return this.mView as IMessagesPopupView; }
        }

        private IMessagesPopupModel Model
        {
            get { return this.mModel as IMessagesPopupModel; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            // Looked up once at connect time. The accept triggers below rely on it having been
            // found.
            this.mWorldMapController = UnityEngine.Object.FindObjectOfType<WorldMapController>();
            this.View.InitView();
        }

        #endregion

        #region Public Methods

        public List<MessageItemData> GetMessageList()
        {
            return this.Model.GetMessageList();
        }

        public void TriggerAllMessagesAccepted()
        {
            this.Model.OnAllMessagesAccepted();

            // Runs after the model has already removed the accepted entries, so the menu bar sees
            // the new state.
            this.mWorldMapController.MenuBarView.UpdateMessages();
        }

        public void TriggerMessageAccepted(MessageItemData messageItemData)
        {
            this.Model.OnMessageAccepted(messageItemData);

            this.mWorldMapController.MenuBarView.UpdateMessages();
        }

        public void TriggerAskPower()
        {
            this.Model.OnAskPower();
        }

        public void Close()
        {
            (this.View as GUIBaseView).CloseGui();
        }
        #endregion
    }
}
