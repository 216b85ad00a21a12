using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    /// <summary>
    /// MVPC - Resource Demo View
    /// </summary>
    [GUIAttribute(typeof(MVPC_ResourcesDemoPresenter))]
    public class MVPC_ResourcesDemoView : GUIBaseView, MVPC_IResourcesDemoView
    {
        #region Constants

          #region Display Strings

            private const string XP_Prefix = "SocialCoins";

            private const string SoftCash_Prefix = "SoftCash";

            private const string HardCash_Prefix = "HardCash";

          #endregion

        #endregion



        #region GUIBaseView implementation

        /// <summary>
        /// Overriden to de defined as the top-level view.
        /// </summary>
        public override bool IsRoot
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Player Interface

        /// <summary>
        /// Sets the player social coin.
        /// </summary>
        /// <param name="socialCoinAmount">Social coin amount.</param>
        public void SetPlayerSocialCoin(float socialCoinAmount, bool playFX = false)
        {
            // The label shows the prefix and the amount, as in "SocialCoins : 110".
            mSocialCoinLabel.text = string.Format("{0} : {1}", XP_Prefix, socialCoinAmount.ToString());

            if (playFX)
            {
                PlayAddResourceFeedback(ResourceType.Energy);
            }
        }

        /// <summary>
        /// Sets the player soft cash.
        /// </summary>
        /// <param name="softCashAmount">Soft cash amount.</param>
        public void SetPlayerSoftCash(float softCashAmount, bool playFX = false)
        {
            mSoftCashLabel.text = string.Format("{0} : {1}", SoftCash_Prefix, softCashAmount.ToString());

            if (playFX)
            {
                PlayAddResourceFeedback(ResourceType.Cash);
            }
        }

        /// <summary>
        /// Sets the player hard cash.
        /// </summary>
        /// <param name="hardCashAmount">Hard cash amount.</param>
        public void SetPlayerHardCash(float hardCashAmount, bool playFX = false)
        {
            mHardCashLabel.text = string.Format("{0} : {1}", HardCash_Prefix, hardCashAmount.ToString());

            if (playFX)
            {
                PlayAddResourceFeedback(ResourceType.Star);
            }
        }

        #endregion

        /// <summary>
        /// Plays an animation to represent the resouce count.
        /// </summary>
        /// <param name="resource">Resource type.</param>
        private void PlayAddResourceFeedback(ResourceType resource)
        {
            switch (resource)
            {
                case ResourceType.Energy:
                    // Stops the clip first so a new grant restarts the effect from the beginning.
                    mSocialCoinAnim.Stop();
                    mSocialCoinAnim.Play(AddResourceFXNameTag);
                    break;
                case ResourceType.Cash:
                    mSoftCashAnim.Stop();
                    mSoftCashAnim.Play(AddResourceFXNameTag);
                    break;
                case ResourceType.Star:
                    mHardCashAnim.Stop();
                    mHardCashAnim.Play(AddResourceFXNameTag);
                    break;
                default:

                    break;
            }
        }

        /// <summary>
        /// Gets the world position for the requested type.
        /// </summary>
        public Vector2 GetResourcePosition(ResourceType type)
        {
            switch (type)
            {
                case ResourceType.Energy:
                    return mSocialCoinLabel.transform.position;
                case ResourceType.Cash:
                    return mSoftCashLabel.transform.position;
                case ResourceType.Star :
                    return mHardCashLabel.transform.position;
                default:
                    // Unknown types return the zero vector.
                    return Vector2.zero;
            }
        }

        #region Private fields

        /// <summary>
        /// Gets a typed reference to the presenter.
        /// </summary>
        /// 
        /// <value>Returns the typed reference to the Presenter.</value>
        private MVPC_ResourcesDemoPresenter Presenter
        {
            get { return mPresenter as MVPC_ResourcesDemoPresenter; }
        }

        /// <summary>
        /// Text ui elements
        /// </summary>
        [SerializeField]
        private Text mSocialCoinLabel;

        [SerializeField]
        private Text mSoftCashLabel;

        [SerializeField]
        private Text mHardCashLabel;

        /// <summary>
        /// Anim ui elements.
        /// </summary>
        [SerializeField]
        private Animation mSocialCoinAnim;

        [SerializeField]
        private Animation mSoftCashAnim;

        [SerializeField]
        private Animation mHardCashAnim;

        /// <summary>
        /// The name tag for the addition GFX.
        /// </summary>
        private const string AddResourceFXNameTag = "ResourceMunching";


        #endregion
    }
}
