/*
 * Connects the friend-referral view to its model: it exposes model values as read-only properties
 * and forwards view actions to the model. OnViewConnected fills the view with the referral rows
 * and wires the view's level-up feedback to the reward grant. It also wires the model's push
 * availability event to disabling push in the view, then stores the friend count. ReferralData is
 * the row type the model builds.
 */
using System;

namespace BelsaZa
{
	public class FriendReferralPresenter : GUIPresenter
	{
		private IFriendReferralView View
		{
			get { return this.mView as IFriendReferralView; }
		}

		private IFriendReferralModel Model
		{
			get { return this.mModel as IFriendReferralModel; }
		}

		public int CurrentFriendCount
		{
			get { return Model.CurrentFriendCount; }
		}

		public int OldFriendCount
		{
			get { return Model.OldFriendCount; }
		}

		public FriendReferralModel.RewardData RewardStepData
		{
			get { return Model.RewardStepData; }
		}

		public int PreviousRequiredFriendNumber
		{
			get { return Model.PreviousRequiredFriendNumber; }
		}

		public int RequiredLevel
		{
			get { return Model.RequiredLevel; }
		}

		public bool IsFacebook
		{
			get { return Model.IsFacebook; }
		}

		public bool CanUseWakeupFriends
		{
			get { return Model.CanUseWakeupFriends; }
		}

		public override void OnViewConnected()
		{
			base.OnViewConnected();
			View.Init(Model.ReferralsData);
			View.OnFriendsLevelUpFeedbackCompleted += Model.GiveReferralLevelReachedReward;
			Model.OnPushAvailabilityChanged += View.DisablePush;
			// Runs last and overwrites the saved count that OldFriendCount returns.
			Model.UpdateFriendCount();
		}

		/// <summary>
		/// Orders rows that have not given credit before those that have, and within each group by
		/// level from highest to lowest. For example, uncredited level 3, uncredited level 7 and
		/// credited level 10 sort as 7, 3, 10.
		/// </summary>
		public class ReferralData : IComparable<ReferralData>
		{
			public ReferralData(int level)
			{
				this.Name = LocalizationManager.GetLocal("PARRAINAGE_UNKNOWN_REFERRAL");
				this.Level = level;
				this.HasGivenCredit = false;
			}

			public string PictureUrl { get; set; }

			public string Name { get; set; }

			public int Level { get; private set; }

			public bool HasGivenCredit { get; set; }

			public int CompareTo(ReferralData compareRef)
			{
				if (this.HasGivenCredit && !compareRef.HasGivenCredit)
				{
					return 1;
				}

				if (compareRef.HasGivenCredit && !this.HasGivenCredit)
				{
					return -1;
				}

				// The operands are swapped on purpose, so higher levels sort first.
				return compareRef.Level.CompareTo(this.Level);
			}
		}

		public void OnClaimClicked(Action onSequenceEnd)
		{
			Model.OfferDoubleReward(onSequenceEnd);
		}

		public void Close()
		{
			(View as GUIBaseView).CloseGui();
		}

		public void WakeupFriends()
		{
			Model.WakeupFriends();
		}

		public void FacebookRecruit()
		{
			Model.FacebookRecruit();
		}

		public void NativeRecruit(UnityEngine.Texture2D picture)
		{
			Model.TriggerOSShare(picture);
		}

		public void CheatAddFakeFriend(int level)
		{
			Model.CheatAddFakeFriend(level);
		}
	}
}
