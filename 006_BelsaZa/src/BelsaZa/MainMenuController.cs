/*
 * Drives the main menu scene. On Start, MainMenuController shows the menu through a MainMenuModel
 * that holds three of the controller's methods as callbacks; the view's buttons reach them through
 * the presenter and the model. Play counts sessions and loads the next scene behind a one-shot
 * guard. Facebook opens the connect loader, and EULA opens a URL or a no-connection popup. On
 * destroy, outside a Facebook context, the controller requests a short ID for the user. The same
 * file defines the menu's model, presenter and view, a card base class that passes animation
 * events on with a card number, and a conversion card that computes a ruby total.
 */
#pragma warning disable 1591
using System;
using BelsaZa;
using CoreEngine.Social;
using DarkTonic.MasterAudio;
using DexterUtils;
using Facebook.Unity;
using Taldavex;
using Taldavex.Data;
using Taldavex.Promise;
using Taldavex.Requests.Entity;
using SaveData;
using UI.GMGUI;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
    /// <summary>
    /// Null until the ShowUI promise resolves; the Facebook handlers below read it.
    /// </summary>
    private IMainMenuView mView;

    /// <summary>
    /// Set on the first Play click and never reset in this class, so later clicks are ignored while
    /// the scene loads.
    /// </summary>
    private bool mSceneLoadingInProgress;

    /// <summary>
    /// Static so it survives controller instances. It holds the handler currently subscribed to
    /// SwrveWrapper.OnSessionStart so a later call can unsubscribe it.
    /// </summary>
    private static Action sSessionCounter;

    public void Start()
    {
        ShowMainMenu();

        // The flag is set, the current task is completed and the context is saved only the first
        // time, so later visits to the menu skip this block.
        if (!FTUEUtils.FTUEData.MainMenuLearned.Get())
        {
            FTUEUtils.FTUEData.MainMenuLearned.Set(true);
            GameData.Instance.CompleteTask(NavigationController.CurrentTaskData);
            TaldavexSingleton.Context.Save();
        }

        FenteRaAnalytics.LogEvent("Menus;Open;Main");

        // Init google play games
        SocialHelper.GooglePlayGamesInit();
    }

    public void OnDestroy()
    {
        FenteRaAnalytics.LogEvent("Menus;Close;Main");
        // if Context.CurrentUser is valid for login as guest
        // And we are not in facebook context, get swrveID to pass it longuniqueID
        if (TaldavexSingleton.Context != null && !TaldavexSingleton.Context.IsFacebook)
        {
            // here we pass longid get from swrve
            var usr = TaldavexSingleton.Context.CurrentUser.Get();
            // Sends the user's long ID. When the reply comes back, its result is unwrapped with
            // ThrowOrExtract, its Id is stored as the short ID, and then both IDs are set as
            // analytics user data.
            UniqueId.SendAssociateIdRequest(TaldavexSingleton.Context, usr.LongSwrveID.Get()).Then(res =>
            {
                usr.ShortSwrveID.Set(res.Result.ThrowOrExtract().Id);
                // The short ID is sent with an "ID: " prefix, while the long ID is sent unchanged;
                // for example, a short ID of 42 is sent as "ID: 42".
                FenteRaAnalytics.SetUserData(new System.Collections.Generic.Dictionary<string, object>()
                {
                    {"ShortSwrveID", "ID: "+ usr.ShortSwrveID.Get()}
                });

                FenteRaAnalytics.SetUserData(new System.Collections.Generic.Dictionary<string, object>()
                {
                    {"LongSwrveID", usr.LongSwrveID.Get()}
                });
            }).Done();
        }
    }

    private void ShowMainMenu()
    {
        // The model holds these three controller methods as callbacks; the view's buttons reach
        // them through the presenter and the model.
        MainMenuModel model = new MainMenuModel(OnPlayClicked
            , OnPlayFacebookClicked
            , OnEulaClicked);

        // If no SocialController instance exists, IsSocialConnected keeps its default of false.
        if (SocialController.HasInstance())
            model.IsSocialConnected = SocialController.IsLoggedIn(SocialNetwork.Facebook);

        GUIManager.ShowUI<MainMenuView>(model)
            .Then(view =>
            {
                // These steps run only after the menu view has been shown, which is also when
                // mView is first assigned.
                PlayerPrefs.SetInt("FirstLaunch", 0);
                mView = view;

                // Unlock Achievement
                SwrveWrapper.MainMenuLoaded();
                SwrveWrapper.SendIAMEvent("Open;Main", false);
                // The Facebook button is enabled only when the user is not logged in to Facebook.
                mView.EnableFacebookClick(!SocialController.IsLoggedIn(SocialNetwork.Facebook));
            })
            .Done();
    }


    private void IncrementSessionsPlayed()
    {
        // Raises the overall session count, then at most one per-platform counter. Android is
        // split by ComeFromAmazon; on any other platform only the total goes up.
        TaldavexSingleton.Context.CurrentUser.Get().Sessions.Value++;

        MetricsData metrics = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData();

        if (PlatformConfig.CurrentPlatform == Platform.WebGL)
        {
            metrics.NumberOfWEBGLSessions.Value++;
        }
        else if (PlatformConfig.CurrentPlatform == Platform.Android)
        {
            if (ApplicationOrigin.ComeFromAmazon)
                ++metrics.NumberOfAMASessions.Value;
            else
                ++metrics.NumberOfANDSessions.Value;
        }
        else if (PlatformConfig.CurrentPlatform == Platform.iOS)
        {
            metrics.NumberOfIOSSessions.Value++;
        }
    }

    /// <summary>
    /// Counts the current session now and again on every later Swrve session start; each call
    /// replaces the handler registered by an earlier call, so each session is counted once.
    /// </summary>
    private void CalculateSessionsPlayed()
    {
        IncrementSessionsPlayed();
        // Removes the handler subscribed by an earlier call, so OnSessionStart never holds more
        // than one of these handlers.
        if (sSessionCounter != null)
            SwrveWrapper.OnSessionStart -= sSessionCounter;
        sSessionCounter = IncrementSessionsPlayed;
        SwrveWrapper.OnSessionStart += sSessionCounter;
    }

    private void OnPlayClicked()
    {
        if (mSceneLoadingInProgress)
            return;

        GameAchievements.FillAchievementFamily();

        // Sessions are counted before the guard is set; this line is reached only while the guard
        // is still clear.
        CalculateSessionsPlayed();
        mSceneLoadingInProgress = true;

        // A finished FTUE goes to the world map; otherwise the next queued scene is loaded.
        if (FTUEUtils.IsFtueCompleted)
        {
            NavigationController.LoadScenePromise(Scenes.WorldMap).Done();
        }
        else
        {
            NavigationController.LoadNextQueuedScenePromise().Done();
        }
    }

    private void OnPlayFacebookClicked()
    {
        // Passes two callbacks to the loader: one that shows the view's Facebook button, and
        // FacebookLoginCallback, which sets the button from the login state.
        GUILoaderUtils.LoadFacebookConnect(() => { mView.ShowFacebook(); }, FacebookLoginCallback);
    }

    private void OnEulaClicked()
    {
        // Any network status short of Full shows the connection-failure popup instead of the EULA.
        if (NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full)
        {
            var igModel = new InternetConnexionFailModel();
            GUIManager.ShowUI<InternetConnexionFailView>(igModel, () => { }, true).Done();
        }
        else
        {
            SwrveConfig.Get<UrlsConfig>().OpenEULAUrl();
        }
    }

    private void FacebookLoginCallback(SocialResult r)
    {
        ((Taldavex.Logger.Logger)TaldavexSingleton.Context.Logger).Silly("Entering FacebookLoginCallback");
        // Turns the Facebook button back on when login did not happen, and off when it did.
        mView.EnableFacebookClick(!Facebook.Unity.FB.IsLoggedIn);
    }
}

namespace BelsaZa
{
    //////////////////////////////////////////////////////////////
    /// This class represents the model for the main menu.
    //////////////////////////////////////////////////////////////
    public sealed class MainMenuModel : IDisposable, IGUIModel, IMainMenuModel
    {
        /// <summary>
        /// The presenter reads this to choose between showing the OS share button and the Facebook
        /// button.
        /// </summary>
        public bool IsSocialConnected { get; set; }

        /// <summary>
        /// All three default to no-op actions, so a model built with the default constructor can
        /// still run its click methods.
        /// </summary>
        private Action mPlayClickedCallback = () => { };
        private Action mFacebookClickedCallback = () => { };
        private Action mEulaClicked = () => { };

        public MainMenuModel()
        {
        }

        public MainMenuModel(Action playClickedCallback, Action facebookClickedCallback, Action eulaClicked)
        {
            mPlayClickedCallback = playClickedCallback;
            mFacebookClickedCallback = facebookClickedCallback;
            mEulaClicked = eulaClicked;
            // Every model built with callbacks also starts an update check.
            UpdateWatcher.VerifyUpdate();
        }

        public void OnPlayClicked()
        {
            mPlayClickedCallback();
        }

        public void OnPlayWithFacebookClicked()
        {
            mFacebookClickedCallback();
        }

        public void OnEULAClicked()
        {
            mEulaClicked();
        }

        public void TriggerOSShare(Texture2D picture)
        {
            // Underscores are stripped from each localized string.
            string title = LocalizationManager.GetLocal("OSSHARE_TITLE").Replace("_", String.Empty);
            string subject = LocalizationManager.GetLocal("OSSHARE_SUBJECT").Replace("_", String.Empty);
            string text = LocalizationManager.GetLocal("OSSHARE_TEXT").Replace("_", String.Empty);

            // The localized text acts as a format string: a text of "Play with me {0}" gets the
            // share URL from config in place of {0}.
            text = String.Format(text, SwrveConfig.Get<FriendInviteConfig>().OSShareURL);

            Sharing.Share(title, subject, text, picture, "image");
        }

        public void Dispose()
        {
            // After Dispose the callbacks are null, so the click methods must not be called again.
            mPlayClickedCallback = null;
            mFacebookClickedCallback = null;
            mEulaClicked = null;
        }
    }

    //////////////////////////////////////////////////////////////
    /// MVP Pattern : Presenter
    //////////////////////////////////////////////////////////////

    public class MainMenuPresenter : GUIPresenter
    {
        public MainMenuPresenter()
        {
        }

        private IMainMenuView View { get { return mView as IMainMenuView; } }
        private IMainMenuModel Model { get { return mModel as IMainMenuModel; } }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            TaldavexSingleton.Context.GameLoaded = true;


            // A socially connected user sees the OS share button; a user who is not connected sees
            // the Facebook button instead.
            View.ShowOSShare(Model.IsSocialConnected);

            if (!Model.IsSocialConnected)
            {
                View.ShowFacebook();
            }

            // The splash screen fades out only if it has not already done so.
            if (!SplashscreenController.HasFadeOut)
            {
                SplashscreenController.FadeOut();
            }
        }

        public void PlayClicked()
        {
            Model.OnPlayClicked();
        }

        public void PlayFacebookClicked()
        {
            Model.OnPlayWithFacebookClicked();
        }

        public void EULAClicked()
        {
            Model.OnEULAClicked();
        }

        public void OnOSShareClicked(Texture2D picture)
        {
            Model.TriggerOSShare(picture);
        }
    }

    //////////////////////////////////////////////////////////////
    /// MVP Pattern : View
    //////////////////////////////////////////////////////////////

    [GUIAttribute(typeof(MainMenuPresenter))]
    public class MainMenuView : GUIBaseView, IGUIView, IMainMenuView
    {
        private const string MainMenuLocation = "MainMenu";

        [SerializeField]
        private GameObject mFacebookButton;

        [SerializeField]
        private Animator mPlayButton;

        [SerializeField]
        private GameObject mOSShareButton;

        [SerializeField]
        private Texture2D mOSSharePicture;

        private MainMenuPresenter Presenter { get { return mPresenter as MainMenuPresenter; } }

        public override bool IsRoot
        {
            get { return true; }
        }

        public void Start()
        {
            // Records the main menu as the current navigation location when the view starts.
            NavigationController.CurrentLocation = MainMenuLocation;

            // In a Facebook context the play button pulses from the start.
            if (TaldavexSingleton.Context.IsFacebook)
            {
                mPlayButton.SetBool("Pulse", true);
            }
        }

        public void ShowOSShare(bool visible)
        {
            if (mOSShareButton != null)
            {
                mOSShareButton.SetActive(visible);
            }
        }

        public void ShowFacebook()
        {
            // Shows the Facebook button, hides OS share and stops the play button's pulse.
            mFacebookButton.SetActive(true);

            if (mOSShareButton != null)
            {
                mOSShareButton.SetActive(false);
            }

            mPlayButton.SetBool("Pulse", false);
        }

        public void PlayClicked()
        {
            Presenter.PlayClicked();
            MasterAudio.PlaySoundAndForget("ButtonClickSound");
        }

        public void PlayFacebookClicked()
        {
            // The Facebook button is hidden before the request goes out. FacebookLoginCallback
            // shows it again if the user is still logged out.
            EnableFacebookClick(false);
            Presenter.PlayFacebookClicked();
            MasterAudio.PlaySoundAndForget("ButtonClickSound");
        }

        /// <summary>
        /// true shows the Facebook button, stops the pulse, labels play "as guest" and hides OS
        /// share; false does the opposite of each.
        /// </summary>
        public void EnableFacebookClick(bool value)
        {
            mFacebookButton.SetActive(value);
            mPlayButton.SetBool("Pulse", !value);
            if (value)
            {
                // GetComponentInChildren takes the first Text found under the play button's
                // object.
                mPlayButton.GetComponentInChildren<Text>().text = LocalizationManager.GetLocal("MAINMENU_BUTTON_PLAYASGUEST");
            }
            else
            {
                mPlayButton.GetComponentInChildren<Text>().text = LocalizationManager.GetLocal("MAINMENU_BUTTON_PLAY");
            }

            ShowOSShare(!value);
        }

        public void EULAClicked()
        {
            Presenter.EULAClicked();
        }

        public void BackButtonClicked()
        {
            HardwareBackButtonListener.LeaveGamePopup();
        }

        public void OnOSShareClicked()
        {
            Presenter.OnOSShareClicked(mOSSharePicture);
        }
    }

    //////////////////////////////////////////////////////////////
    /// AnimatedCardView : Base class used by Animated GUI Cards
    //////////////////////////////////////////////////////////////
    public class AnimatedCardView : MonoBehaviour
    {
        /// <summary>
        /// The four callbacks default to no-ops, so animation events that fire before registration
        /// do nothing.
        /// </summary>
        private Action<int> mOnLeaveAnimationStarted = (a) => { };
        private Action<int> mOnLeaveAnimationEnded = (a) => { };
        private Action<int> mOnEnterAnimationStarted = (a) => { };
        private Action<int> mOnEnterAnimationEnded = (a) => { };
        protected GameObject mParentDock;
        /// <summary>
        /// Passed to every callback so the listener can tell which card raised the event.
        /// </summary>
        private int mCardNumber;

        public int CardNumber
        {
            get { return mCardNumber; }
            set { mCardNumber = value; }
        }

        public virtual void InitView(float positionX)
        {
            // Needs a parent transform. The parent dock is activated, and the card moves to
            // positionX while keeping its current y.
            mParentDock = transform.parent.gameObject;
            mParentDock.SetActive(true);
            transform.localPosition = new Vector2(positionX, transform.localPosition.y);
        }

        public virtual void ResetView()
        {
            // Deactivates the dock only if InitView has stored one.
            if (mParentDock != null)
            {
                mParentDock.SetActive(false);
            }
        }

        public void RegisterOnLeaveAnimationEnded(Action<int> onLeaveAnimationEnded)
        {
            // Each Register method replaces the earlier callback, so there is one listener per
            // event.
            mOnLeaveAnimationEnded = onLeaveAnimationEnded;
        }

        public void RegisterOnLeaveAnimationStarted(Action<int> onLeaveAnimationStarted)
        {
            mOnLeaveAnimationStarted = onLeaveAnimationStarted;
        }

        public void RegisterOnEnterAnimationEnded(Action<int> onEnterAnimationEnded)
        {
            mOnEnterAnimationEnded = onEnterAnimationEnded;
        }

        public void RegisterOnEnterAnimationStarted(Action<int> onEnterAnimationStarted)
        {
            mOnEnterAnimationStarted = onEnterAnimationStarted;
        }

        public void LeaveAnimationStarted()
        {
            // Each of these four methods calls its registered callback with this card's number.
            mOnLeaveAnimationStarted(mCardNumber);
        }

        public void LeaveAnimationEnded()
        {
            mOnLeaveAnimationEnded(mCardNumber);
        }

        public void EnterAnimationStarted()
        {
            mOnEnterAnimationStarted(mCardNumber);
        }

        public void EnterAnimationEnded()
        {
            mOnEnterAnimationEnded(mCardNumber);
        }

        private void OnDestroy()
        {
            // After destruction all four callbacks are null.
            mOnEnterAnimationEnded = null;
            mOnEnterAnimationStarted = null;
            mOnLeaveAnimationEnded = null;
            mOnLeaveAnimationStarted = null;
        }
    }

    //////////////////////////////////////////////////////////////
    /// ConversionCardView : GUI Card, used for conversion popup
    //////////////////////////////////////////////////////////////
    public class ConversionCardView : AnimatedCardView
    {
        [SerializeField]
        private Text mSocialCoinsQty;
        [SerializeField]
        private Text mCashQty;
        [SerializeField]
        private Text mRubyQty;

        public override void InitView(float positionX)
        {
            base.InitView(positionX);

            var context = TaldavexSingleton.Context;
            var currentUser = context.CurrentUser.Get();

            // When there is no current user, the three labels keep whatever text they had.
            if (currentUser != null)
            {
                var conversionConfig = SwrveConfig.Get<ConversionEconomicConfig>();
                mSocialCoinsQty.text = currentUser.OldCoins.Get().ToString();
                mCashQty.text = currentUser.OldCash.Get().ToString();

                // Ruby total = old cash / CashRatio + old coins / SocialCoinRatio. For example,
                // cash 100 at ratio 10 and coins 50 at ratio 5 give 10 + 10 = 20.
                var rubyQty = currentUser.OldCash.Get() / conversionConfig.CashRatio;
                rubyQty += currentUser.OldCoins.Get() / conversionConfig.SocialCoinRatio;
                mRubyQty.text = rubyQty.ToString();
            }
        }
    }


}
