/*
 * Shows the connect prompt with the cash and item gains as "+N", the item icon looked up by reward
 * type, and the localized message. Connecting goes ahead only when the network status is Full.
 * Otherwise a connection-failure popup opens and this prompt stays up.
 */
using UnityEngine;
using UnityEngine.UI;
using CoreEngine.Framework;
using BelsaZa;
using Taldavex;
using Taldavex.Promise;

namespace BelsaZa
{
    [GUIAttribute( typeof( FacebookConnectPresenter ) )]
    public class FacebookConnectView : GUIBaseView, IFacebookConnectView
    {

        [SerializeField]
        private Text mVipGain;

        [SerializeField]
        private Text mKitGain;

        [SerializeField]
        private Image mConsommableImage;

        [SerializeField]
        private Text mConnectMessage;

        FacebookConnectPresenter Presenter { get { return mPresenter as FacebookConnectPresenter; } }

        public override string SortingLayerName
        {
            get
            {
                return "GUI";
            }
        }
        
        public void Init( string connectMessage )
        {
            mVipGain.text = string.Format( "+{0}", Presenter.CashGain );
            mKitGain.text = string.Format( "+{0}", Presenter.ItemGain );

            Sprite consommableImg = SwrveConfig.Get<EnergyImageMapping>().GetConsommableImage( Presenter.RewardItemType );
            mConsommableImage.sprite = consommableImg;

            mConnectMessage.text = LocalizationManager.GetLocal( connectMessage );
        }

        public void OnConnectClicked()
        {
            // Any status other than Full counts as unusable here, so no login starts and the
            // prompt remains open.
            if( NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full )
            {
                GUIManager.ShowUI<InternetConnexionFailView>(new InternetConnexionFailModel(),
                    () => { }).Done();
                    return;
            }

            Presenter.Connect();
            // Closes through CloseGui and not ClosewithoutConnect, so no "canceled" result is sent
            // once the login has started.
            CloseGui();
        }

        public void OnCloseClicked()
        {
            Presenter.ClosewithoutConnect();
        }
    }
}
