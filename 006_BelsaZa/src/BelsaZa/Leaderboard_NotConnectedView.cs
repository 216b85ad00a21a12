/*
 * Fills in the leaderboard screen for a player who is not connected. Init, called through the view
 * interface, chooses between the connect and invite buttons, shows or hides the social-resource
 * block, and fills the reward labels and consumable sprite from one SocialConfig read through
 * SwrveConfig. Both button handlers call the presenter's ShowInviteFriend.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
	[GUIAttribute(typeof(Leaderboard_NotConnectedPresenter))]
	public class Leaderboard_NotConnectedView : GUIBaseView, IGUIView, ILeaderboardView, ILeaderboard_NotConnectedView
	{
		#region Serialized Fields

		[SerializeField]
		GameObject mConnectButton;
		[SerializeField]
		GameObject mInviteButton;
		[SerializeField]
		Text mSocialCoinText;
		[SerializeField]
		Text mKitText;
		[SerializeField]
		GameObject mSocialResourceContainer;

		[SerializeField]
		private Image mConsommableImage;

		#endregion

		/// <summary>
		/// The "as" cast gives null if the base presenter is some other type.
		/// </summary>
		private Leaderboard_NotConnectedPresenter Presenter { get { return mPresenter as Leaderboard_NotConnectedPresenter; } }

		#region GUIBaseView overrides

		public override bool IsRoot
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region ILeaderboard_NotConnectedView, ReadOnly

		public void Init(bool needInvite, bool showSocialResource)
		{
			// Only one of the two buttons is active: needInvite true shows invite, false shows
			// connect.
			mConnectButton.SetActive(!needInvite);
			mInviteButton.SetActive(needInvite);
			// One config read serves both the labels and the image.
			var config = SwrveConfig.Get<SocialConfig>();
			SetTexts(config);
			SetConsommableImage(config);

			mSocialResourceContainer.SetActive(showSocialResource);
		}

	
		private void SetTexts(SocialConfig config)
		{
			// A cash gain of 50 displays as "+50".
			mSocialCoinText.text = string.Format("+{0}", config.FacebookConnectCashGain.ToString());
			mKitText.text = string.Format("+{0}", config.FacebookConnectKitGain.ToString());
		}

		private void SetConsommableImage(SocialConfig config)
		{
			string itemReward = config.FacebookConnectItemReward;
			// The reward string is first mapped to an energy pack type, which then selects the
			// sprite.
			EconomyConfig.EnergyPackType energyType = SwrveConfig.Get<EnergyImageMapping>().GetProperEnergyPackType( itemReward );
			Sprite rewardSprite = SwrveConfig.Get<EnergyImageMapping>().GetConsommableImage(energyType);
			mConsommableImage.sprite = rewardSprite;
		}
		#endregion

		#region Serialized Interface
		public void OnConnectClicked()
		{
			Presenter.ShowInviteFriend();
		}

		public void OnInviteClicked()
		{
			Presenter.ShowInviteFriend();
		}
		#endregion
	}
}
