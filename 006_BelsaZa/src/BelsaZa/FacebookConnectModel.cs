/*
 * Holds the reward figures and the message key for a Facebook connect prompt, and starts the
 * login. The constructor wraps the caller's callback: the caller hears each SocialResult first,
 * and only an empty Error then runs the post-login steps and the one-time reward. Reward amounts,
 * the item type and the already-rewarded flag are read once, at construction. Connect hands the
 * wrapped callback to SocialController.Login and then clears it, so LoginCallback reaches the
 * caller only until Connect is called.
 */
using UnityEngine;
using System;
using CoreEngine;
using Facebook.Unity;
using CoreEngine.Social;
using System.Collections.Generic;
using BelsaZa;
using TaldavexZENTELIX;
using Taldavex;
using FenteRa.Analytics;

namespace BelsaZa
{
    public sealed class FacebookConnectModel : IDisposable, IGUIModel, IFacebookConnectModel
    {
        private const string DefaultConnectMessageLocal = "FACEBOOK_CONNECT_HARRY_BUBBLE";

        private int mCashGain;
        private int mItemGain;

        /// <summary>
        /// Snapshot of the user's persisted flag, taken in the constructor. GrantReward sets the
        /// persisted flag but does not update this field.
        /// </summary>
        private bool mUserBeenAlreadyRewarded;

        private Action<CoreEngine.Social.SocialResult> mLoginCallback = delegate {};
        private EconomyConfig.EnergyPackType mRewardItemType = EconomyConfig.EnergyPackType.Small;
        
        public Action<CoreEngine.Social.SocialResult> LoginCallback
        {
            get
            {
                return mLoginCallback;
            }
            set
            {
                mLoginCallback = value;
            }
        }
        
        public int CashGain
        {
            get
            {
                return mCashGain;
            }
        }

        public int ItemGain
        {
            get
            {
                return mItemGain;
            }
        }
        
        public EconomyConfig.EnergyPackType RewardItemType
        {
            get
            {
                return mRewardItemType;
            }
        }

        public string ConnectMessageLocal { get; private set; }
        
        /// <summary>
        /// If null is given, a default message will be displayed. Giving null instead of default message :
        /// FACEBOOK_CONNECT_HARRY_BUBBLE
        /// </summary>
        /// <param name="callback">Callback .</param>
        /// <param name="customMessageLocal">Custom message local.</param>
        public FacebookConnectModel( Action<CoreEngine.Social.SocialResult> callback, string customMessageLocal = null )
        {
            mLoginCallback = ( r ) =>
            {
                callback( r );
                // Checked after the caller's callback has run, so the caller sees every result,
                // errors included, before any reward or post-login processing.
                if ( string.IsNullOrEmpty( r.Error ) )
                {
                    BranchWrapper.OnFacebookConnect( r );
                    GrantReward();

                    SocialHelper.ProcessFacebookLoginResult( r ) ;
                }
            };

            // Get configurations
            SocialConfig socialConfig = SwrveConfig.Get<SocialConfig>();
            mCashGain = socialConfig.FacebookConnectCashGain;
            mItemGain = socialConfig.FacebookConnectKitGain;
            mRewardItemType = SwrveConfig.Get<EnergyImageMapping>().GetProperEnergyPackType( socialConfig.FacebookConnectItemReward );

            mUserBeenAlreadyRewarded = TaldavexSingleton.Context.CurrentUser.Value.FacebookConnectRewardBeenGranted.Value;

            // A null or empty key both fall back to the default message key.
            if ( string.IsNullOrEmpty( customMessageLocal ) )
            {
                ConnectMessageLocal = DefaultConnectMessageLocal;
            }
            else 
            {
                ConnectMessageLocal = customMessageLocal;
            }
        }

        public void Dispose()
        {
            mLoginCallback = null;
        }

        public void Connect( )
        {
            FenteRaAnalytics.LogEvent( "Social;FacebookClicked",
                                       new Dictionary<string, object>() { {"Provenance", NavigationController.CurrentLocation} } );

            LockInputManager.DisableGUIInput(false);
            CoreEngine.Social.SocialController.Login( CoreEngine.Social.SocialNetwork.Facebook, mLoginCallback );
            // After the handoff, LoginCallback is a no-op, so a later cancel sent through it, as
            // the presenter's close path does, no longer reaches the caller.
            mLoginCallback = delegate {};
        }

        private void GrantReward()
        {
            // Requires both a live Facebook session and no earlier reward. The persisted flag is
            // set before the cash and the item are given.
            if( FB.IsLoggedIn && ! mUserBeenAlreadyRewarded )
            {
                TaldavexSingleton.Context.CurrentUser.Value.FacebookConnectRewardBeenGranted.Set( true );
                
                // give the cash
                ResourcesHelper.GiveResource( ResourceType.Cash, mCashGain );

                // give the item
                SaveData.InventoryData.AddInventoryItem( mRewardItemType, mItemGain, true );
            }
        }
    }
}
