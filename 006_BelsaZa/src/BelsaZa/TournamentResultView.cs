/*
 * Shows the end-of-tournament result screen and hands out its reward. Init adds any saved offline
 * score to the stored progress and compares the total with the target. That result decides the
 * texts, the buttons, the reward widget and the progress bar, and starts an image load and a
 * leaderboard query. Claim grants the reward for free. Buy first spends the buy-back cash, or
 * opens the market if the player cannot afford it. GiveReward sets mRewardGiven so the reward is
 * granted only once per screen. It saves the reset tournament data and runs a fly-to animation
 * whose completion calls OnCloseClicked, which closes the screen through the presenter.
 */
using UnityEngine;

namespace BelsaZa
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using BelsaZa;
	using static ResourcesHelper;
	using FenteRa.Analytics;
	using CoreEngine;
	using CoreEngine.Utils;
	using UnityEngine.UI;
	using CoreEngine.Voices;
	using CoreEngine.BundleManager;
	using TaldavexTypedMetadata;
	using CoreEngine.CoroutineManager;
	using CoreEngine.Extensions;
	using CoreEngine.Social;


	[GUIAttribute(typeof(TournamentResultPresenter))]
	public class TournamentResultView : GUIBaseView, ITournamentResultView
	{
		[SerializeField]	private GameObject mCloseButton;
		[SerializeField]	private TournamentReward mReward;
		[SerializeField]	private ProgressBar mProgressBar;
		[SerializeField]	private GameObject mClaimButton;
		[SerializeField]	private GameObject mBuyButton;
		[SerializeField]	private GameObject mShareCheckBox;
		[SerializeField]	private Toggle mShareToggle;
		[SerializeField]	private Text mBuyButtonText;
		[SerializeField]	private RawImage mImage;
		[SerializeField]	private Text mTitle;
		[SerializeField]	private Text mYellowMessage;
		[SerializeField]	private Text mWhiteMessage;
		[SerializeField]	private Text mCongratText;
		[SerializeField]	private Text mProgressBarTitle;
		[SerializeField]	private Text mRewardText;
		[SerializeField]	private Animation mGiftAnimation;
		[SerializeField]	private Animation mRewardIconAnimation;
		[SerializeField]	private GameObject mGodRays;
		[SerializeField]	private Image mRewardBackgroundLeft;
		[SerializeField]	private Image mRewardBackgroundRight;
		[SerializeField]	private RectTransform mScoreTextContainer;

		private string mRewardType;
		private int mRewardAmmount;
		/// <summary>
		/// Set only in SetupButtons for an unfinished tournament when the global config exists;
		/// otherwise it keeps its default 0.
		/// </summary>
		private int mBuyBackCost;
		private int mPlayerRank;
		private int mPlayerCount;
		private bool mCompleted;
		/// <summary>
		/// Guards OnClaimClicked and OnBuyClicked so one screen instance grants the reward at most
		/// once, and it suppresses the "Rejected" event on close.
		/// </summary>
		private bool mRewardGiven;

		TournamentResultPresenter Presenter
		{
			get { return mPresenter as TournamentResultPresenter; }
		}

		/// <summary>
		/// Declared with new, so it hides the base Init and runs only when called through a
		/// TournamentResultView reference. It needs the presenter to be attached because every step
		/// reads Presenter.
		/// </summary>
		public new void Init()
		{
			mProgressBar.OnFill += OnFillProgressBar;
			SaveData.TournamentData data = Presenter.TournamentData ();

			int offlineScore = 0;
			// The offline entry is stored as "name;score" and counts only when its name matches
			// this tournament. For example, "Spring;250" for tournament "Spring" adds 250, and a
			// score that does not parse adds 0. The key is deleted whether or not it matched, so
			// it is used only once.
			if (PlayerPrefs.HasKey ("TOURNAMENT_OFFLINE_SCORE")) {
				string offlineResultString = PlayerPrefs.GetString ("TOURNAMENT_OFFLINE_SCORE", string.Empty);
				string[] splitted = offlineResultString.Split (';');
				if (splitted.Length > 1 && Presenter.TournamentName().Equals(splitted[0])) {
					int.TryParse (splitted[1], out offlineScore);
				}
				PlayerPrefs.DeleteKey ("TOURNAMENT_OFFLINE_SCORE");
				PlayerPrefs.Save ();
			}

			var current = data.Progress.Value + offlineScore;
			var target = data.Target.Value;

			// Completion uses stored progress plus the offline score. For example, 900 + 150
			// against a target of 1000 counts as completed.
			mCompleted = current >= target;
			mPlayerRank = data.PlayerRank.Get ();
			mRewardType = data.RewardType.Get ();
			mRewardAmmount = data.RewardAmmount.Get ();
			mPlayerCount = data.PlayersCount.Get ();

			if (mCompleted) {
				mGiftAnimation.Play ();
				mGodRays.SetActive (true);
				mCongratText.text = LocalizationManager.GetLocal ("TOURNAMENT_CONGRAT");
				mScoreTextContainer.gameObject.SetActive (false);
			} else {
				mRewardBackgroundLeft.color = new Color (1f, 0f, 0f, 1f);
				mRewardBackgroundRight.color = new Color (1f, 0f, 0f, 1f);
				mCongratText.text = LocalizationManager.GetLocal ("TOURNAMENT_YELLOWMESSAGE");
				mRewardIconAnimation.Play ();
			}
				
			// The image arrives asynchronously as a local file path through OnImageLoaded.
			TournamentUtils.GetTournamentImage (Presenter.TournamentName (), OnImageLoaded);
			SetupText (mCompleted, target);
			SetupButtons (mCompleted);
			SetupReward ();
			SetupProgressBar(current, target);
			UpdateUserProperties ();
		}

		private void SetupText(bool completed, int target){
			mTitle.text = LocalizationManager.GetLocal (Presenter.TournamentName ());

			if (completed) {
				mYellowMessage.text = LocalizationManager.GetLocal ("TOURNAMENT_YELLOWMESSAGE_COMPLETE");
				mWhiteMessage.text = LocalizationManager.GetLocal ("TOURNAMENT_WHITEMESSAGE_COMPLETE");
				mProgressBarTitle.text = LocalizationManager.GetLocal ("TOURNAMENT_COMPLETED");
				mRewardText.text = LocalizationManager.GetLocal ("TOURNAMENT_YOUGOT");
			} else {
				mYellowMessage.text = LocalizationManager.GetLocal ("TOURNAMENT_YELLOWMESSAGE");
				mWhiteMessage.text = LocalizationManager.GetLocal ("TOURNAMENT_WHITEMESSAGE");
				// For an unfinished tournament the progress title shows the target number instead
				// of a localized word.
				mProgressBarTitle.text = target.ToStringWithThousandsSeparator();
				mRewardText.text = LocalizationManager.GetLocal ("TOURNAMENT_BUYOUT");
			}
		}

		private void SetupReward(){
			mReward.SetReward (mRewardType, mRewardAmmount, false);
			mReward.OverrideRank (mPlayerRank);
		}

		private void SetupProgressBar(int current, int maximum){
			mProgressBar.Maximum = maximum;
			mProgressBar.SetTargetValue (current);
		}

		/// <summary>
		/// A completed tournament shows claim and share but no close button, because the reward
		/// animation closes the screen. An unfinished one shows buy and close instead.
		/// </summary>
		private void SetupButtons(bool completed){
			mClaimButton.SetActive (completed);
			mShareCheckBox.SetActive (completed);
			mBuyButton.SetActive (!completed);
			mCloseButton.SetActive (!completed);

			if (!completed) {
				TournamentGlobalConfig config = SwrveConfig.Get<TournamentGlobalConfig>();
				if (config != null) {
					// The buy-back price depends on the reward type, the amount and the player's
					// rank.
					mBuyBackCost = config.GetBuyBackPrice (mRewardType, mRewardAmmount, mPlayerRank);
					mBuyButtonText.text = mBuyBackCost.ToString ();
				}
			}
		}

		public void OnImageLoaded(string path){
			StartCoroutine (loadingImage (path));
		}

		/// <summary>
		/// Polls once per frame until the local file has loaded, then decodes it into a placeholder
		/// 0x0 texture that LoadImageIntoTexture resizes to the image's size.
		/// </summary>
		IEnumerator loadingImage (String path){
			WWW assets = new WWW ("file:///" +path);
			while (!assets.isDone) {
				yield return new WaitForEndOfFrame ();
			}

			Texture2D texture = new Texture2D (0,0);
			assets.LoadImageIntoTexture (texture);
			mImage.texture = texture;
		}

		/// <summary>
		/// Also passed as the completion callback of the reward animation. By then mRewardGiven is
		/// true, so a "Rejected" event is logged only when the player leaves without a reward. The
		/// reset of the saved data runs on every close.
		/// </summary>
		public void OnCloseClicked() {
			if (!mRewardGiven) {
				FenteRaAnalytics.LogEvent("Tournament;Rewards", new Dictionary<string, object>
					{
						{"type", "Rejected"}
					});
			}
			SaveRewardGiven ();
			Presenter.Close ();
		}

		public void OnClaimClicked() {
			if (mRewardGiven) {
				return;
			}
			FenteRaAnalytics.LogEvent("Tournament;Rewards", new Dictionary<string, object>
				{
					{"type", "Recieved"}
				});
			GiveReward ();

			// Sharing happens only after a successful claim and only if the share toggle is on.
			if (mShareToggle.isOn) {
				Share ();
			}
		}

		public void OnBuyClicked() {
			if (mRewardGiven) {
				return;
			}
			int currentCash = TaldavexSingleton.Context.CurrentUser.Get ().Cash.Value;
			// When cash is short, the market opens with an empty callback and nothing is granted;
			// the player must press buy again afterwards.
			if (currentCash >= mBuyBackCost) {
				FenteRaAnalytics.LogEvent("Tournament;Rewards", new Dictionary<string, object>
					{
						{"type", "Bought"}
					});

				ResourcesHelper.SpendResource (ResourceType.Cash, "TournamentBuyBack", mBuyBackCost);
				GiveReward ();
			} else {
				MarketController.OpenMarket (ResourceType.Cash, delegate {
				}, Presenter.Controller() );
			}
		}

		private void GiveReward(){
			// The flag is set and the data saved before the animation starts, so the grant is
			// recorded even if the animation is interrupted.
			mRewardGiven = true;
			SaveRewardGiven ();

			Vector3 finalPosition;
			ResourceType resourceType = GetResourceType (mRewardType);

			if (resourceType == ResourceType.None) {
				finalPosition = Presenter.GetMarketPosition ();
				SaveData.InventoryData.AddInventoryItem (GetInventoryType (mRewardType), mRewardAmmount);
			} else {
				finalPosition = Presenter.GetResourcePosition (resourceType);
				ResourcesHelper.GiveResource (resourceType, mRewardAmmount);
			}

			// Flies the reward icon from the reward widget to the position of the matching counter
			// or market, then closes the screen through OnCloseClicked.
			ResourceTranslationFXGenerator.LaunchAnimationSequence (resourceType, mRewardAmmount,
				mReward.GetComponent<Transform> ().position, finalPosition,
				OnCloseClicked, true, null, null, CreateSprite (), null);
		}

		/// <summary>
		/// Marks the current tournament's UniqueID as rewarded and zeroes rank, player count and
		/// progress before saving. Because it runs on close too, closing without a reward also
		/// clears the progress.
		/// </summary>
		private void SaveRewardGiven(){
			SaveData.TournamentData data = TaldavexSingleton.Context.CurrentUser.Get ().GetTournamentData (Presenter.TournamentName ());

			data.LastIDRewarded.Set(TournamentUtils.GetTournament (Presenter.TournamentName ()).UniqueID);
			data.RewardsGiven.Set(true);
			data.PlayerRank.Set (0);
			data.PlayersCount.Set (0);
			data.Progress.Set (0);

			TaldavexSaveExtensions.Save (TaldavexSingleton.Context, false);
		}

		private void Share(){
			// Posts only when the player is logged in to Facebook and has finished the FTUE;
			// otherwise it does nothing.
			if (SocialController.IsLoggedIn (SocialNetwork.Facebook) && FTUEUtils.FTUEData.FTUECompleted.Get()) {
				FeedDataConfig config = SwrveConfig.Get<FeedDataConfig>();
				FeedDataConfig.FeedData feed = (config.GetInstance ("FeedData_Tournament") as FeedDataConfig.FeedData).Clone ();
				UserDetail user = SocialController.GetUserDetail (SocialNetwork.Facebook);
				string userName = string.Format("{0} {1}", user.FirstName, user.LastName);
				feed.ReplaceTags (FeedDataConfig.FeedData.TAGS.USER_NAME, userName);
				// The tournament name fills both deep-link arguments, and the result is appended
				// to the template's link.
				string deeplink = DeepLinkData.GetDeeplinkString ("Challenge", Presenter.TournamentName (), Presenter.TournamentName());
				FeedData feedData =  new FeedData (string.Empty, feed.Link + deeplink, feed.LinkName, feed.LinkDescription, feed.Picture, null);
				SocialController.FrictionlessFeed (SocialNetwork.Facebook, feedData);
			}
		}
			
		private Sprite CreateSprite(){
			string url;
			// An unmapped reward type logs an error and returns an empty sprite instead of
			// failing.
			if (Quest.RewardIconMap.TryGetValue (mRewardType, out url)) {
				return AssetLoader.LoadAsset<Texture2D> (url).CreateSprite ();	
			} else {
				Debug.LogError ("Sprite not found.");
				return new Sprite ();
			}
		}

		private ResourceType GetResourceType(string rewardType){
			// "Coins" maps to SocialCoins; every other string, consumable or unknown, maps to
			// Energy.
			switch(rewardType){
			case "Coins":
				return ResourceType.SocialCoins;
			case "ConsumableSmall":
			case "ConsumableMedium":
			case "ConsumableLarge":
				return ResourceType.Energy;
			default:
				return ResourceType.Energy;
			}
		}

		private EconomyConfig.EnergyPackType GetInventoryType(string rewardType){
			// Consumable names map to pack sizes; any other string gives None.
			switch(rewardType){
			case "ConsumableSmall":
				return EconomyConfig.EnergyPackType.Small ;
			case "ConsumableMedium":
				return EconomyConfig.EnergyPackType.Medium;
			case "ConsumableLarge":
				return EconomyConfig.EnergyPackType.Large;
			default:
				return EconomyConfig.EnergyPackType.None;
			}
		}

		public override void PreOpen()
		{
			base.PreOpen();
			// Locks background movement while the screen is shown; OnCloseCompleted unlocks it.
			Presenter.Controller().LockBackgroundMovement();
		}

		public override void OnCloseCompleted()
		{
			base.OnCloseCompleted();
			Presenter.Controller().UnlockBackgroundMovement();
		}

		void OnFillProgressBar()
		{
			RectTransform rect = mProgressBar.gameObject.GetComponent<RectTransform>();
			// Keeps the score label beside the bar's fill level, clamped inside the bar. For
			// example, with a bar height of 400 and a label height of 40, a fill of 0.5 gives 200,
			// and a fill of 0.05 gives 20, which is raised to the minimum 40. The upper limit is
			// 380.
			float v = Mathf.Clamp(mProgressBar.GetFillAmount()*rect.sizeDelta.y, mScoreTextContainer.sizeDelta.y, rect.sizeDelta.y - mScoreTextContainer.sizeDelta.y/2);
			mScoreTextContainer.anchoredPosition = new Vector2(0,v);
		}

		public override void OnDestroy()
		{
			// Removes the handler added in Init so the bar holds no reference to a destroyed view.
			mProgressBar.OnFill -= OnFillProgressBar;
			base.OnDestroy();
		}

		private void UpdateUserProperties(){
			// Queries the leaderboard "ho_<lowercased name>_cummulated"; OnResultReady handles the
			// result when it arrives.
			Leaderboard_Highscore.GetChallengeLeaderboard("ho_"+Presenter.TournamentName().ToLower()+ "_cummulated").Then(res => OnResultReady(res)).Done();
		}

		/// <summary>
		/// Reports the player's share of the combined score as a percentage. For example, 300 out
		/// of 1200 gives 25. The long cast keeps playerScore * 100 from overflowing int. If the
		/// player has no entry, the effort is 0, and an empty result sets no properties at all.
		/// </summary>
		private void OnResultReady(LeaderboardEntry[] entries){
			if (entries.Length == 0) {
				return;
			}

			int playerScore = 0;
			int totalScore = 0;

			foreach (LeaderboardEntry entry in entries) {
				if (entry.UserID == TaldavexSingleton.Context.CurrentUser.Get ().EntityId.Get ()) {
					playerScore = (int)entry.Score;
				}
				totalScore += (int)entry.Score;
			}

			Dictionary<string, object> userProperties = new Dictionary<string, object>();
			userProperties.Add("lasttournamentdate", TaldavexSingleton.CurrentTime.Date.ToString());
			userProperties.Add("lasttournamentcompleted", (mCompleted) ? "Yes" : "No");
			userProperties.Add("lasttournamentfriends", mPlayerCount);

			if (totalScore > 0) {
				userProperties.Add ("lasttournamenteffort", (int)((long)playerScore * 100 / totalScore));
			} else {
				userProperties.Add ("lasttournamenteffort", 0);
			}

			FenteRaAnalytics.SetUserData(userProperties);

		}
	}
}
