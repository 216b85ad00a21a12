/*
 * Displays the popup for passing a leaderboard entry. It disables sharing, plays a sound, and
 * fills two friend boards from the entries the presenter passes. Its click handlers go back to the
 * presenter, and two helpers raise the flag object and start the particle effect.
 */
namespace BelsaZa
{
	using UnityEngine;
	using UnityEngine.UI;
	using Taldavex;
	using Taldavex.Unity;
	using CoreEngine;
	using Taldavex.Context;
	using Taldavex.Context.Presenters;
	using Taldavex.Core;
	using Taldavex.Context.Core;
	using Taldavex.Context.Messages;
	using DarkTonic.MasterAudio;
	using DG.Tweening;

	[GUIAttribute(typeof(Leaderboard_PassingPresenter))]
	public class Leaderboard_PassingView : GUIBaseView, ILeaderboard_PassingView
	{
		[SerializeField] public LeaderboardFriendCtrl UserBoard;
		[SerializeField] public LeaderboardFriendCtrl OtherBoard;
		[SerializeField] private GameObject UserFlags;
		[SerializeField] private ParticleSystem mParticle;

		public override string SortingLayerName { get { return "GUI"; } }
		private Leaderboard_PassingPresenter Presenter { get { return mPresenter as Leaderboard_PassingPresenter; } }

		public void Init(LeaderboardEntry UserEntry, LeaderboardEntry OtherEntry)
		{
			// Assumes a ShareDeactivator component sits on the same GameObject.
			GetComponent<ShareDeactivator>().ForceDeactivation();

			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Beat_A_Friend");

			// If either entry is null, the boards are left uninitialized.
			if (UserEntry != null && OtherEntry != null)
			{
				// These decrements change the entry objects the model also holds, so they persist
				// if Init runs again.
				UserEntry.Rank--;
				OtherEntry.Rank--;
				// The copy shows the other entry two ranks below its decremented value: an
				// original rank of 5 becomes 4, and 6 is displayed.
				var OtherEntry2 = new LeaderboardEntry(OtherEntry.UserID, OtherEntry.Rank + 2, OtherEntry.Score, OtherEntry.FacebookName);
				UserBoard.Init(UserEntry, -1);
				OtherBoard.Init(OtherEntry2, -1);
			}
		}

		public void OnCloseClicked()
		{
			Presenter.Close();
		}

		public void OnShareClicked()
		{
			Presenter.Share();
		}

		public void SetFlagLastSibling()
		{
			// Moving the flags to the last sibling makes them render above their siblings in the
			// UI hierarchy.
			UserFlags.transform.SetAsLastSibling();
		}

		public void EnableParticle()
		{
			mParticle.Play();
		}
	}
}
