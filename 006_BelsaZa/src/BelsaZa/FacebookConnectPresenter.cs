/*
 * Presents the Facebook connect prompt: it passes the model's message key to the view, forwards
 * the connect action and the reward figures from the model, and reports a cancel when the prompt
 * is closed without connecting.
 */
using CoreEngine.Social;
using TaldavexZENTELIX;

namespace BelsaZa
{
    public class FacebookConnectPresenter : GUIPresenter
    {

        private IFacebookConnectView View { get { return this.mView as IFacebookConnectView; } }

        private IFacebookConnectModel Model { get { return this.mModel as IFacebookConnectModel; } }

        public override void OnViewConnected()
        {
            base.OnViewConnected();

            View.Init( Model.ConnectMessageLocal );
        }

        public void Connect()
        {
            Model.Connect();
        }

        public void ClosewithoutConnect()
        {
            (View as GUIBaseView).CloseGui();

            // An Error of "canceled" reaches the caller but skips the model's reward path, which
            // needs an empty Error. The no-op assigned next keeps a second close from reporting
            // again.
            Model.LoginCallback( new SocialResult()
            {
                Error = "canceled"
            } );

            Model.LoginCallback = ( r ) => { };
        }

        public int CashGain
        {
            get
            {
                return Model.CashGain;
            }
        }
        
        public int ItemGain
        {
            get
            {
                return Model.ItemGain;
            }
        }
        
        public EconomyConfig.EnergyPackType RewardItemType
        {
            get
            {
                return Model.RewardItemType;
            }
        }
    }
}
