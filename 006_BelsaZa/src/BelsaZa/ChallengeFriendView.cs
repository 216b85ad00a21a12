/*
 * Drives a tournament popup. Start reads the saved last-play time, bundle download state and
 * cached leaderboard, then calls LeaderboardCallback, which finds the user's rank and passes on to
 * CumulatedScoreCallback for the target, progress bar, rewards and saved tournament data. Update
 * then recomputes the timer labels, the choice between free and cash play and the download size
 * text every frame. The play, cash and download handlers launch TournamentUtils.LaunchHO or queue
 * a bundle download through promises. SetWorldMapController must run first, because OnDestroy and
 * the cash and download handlers all call the stored controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FenteRa.Analytics;
using CoreEngine.BundleManager;
using DexterUtils;
using Taldavex;
using Taldavex.Data;
using Taldavex.Promise;
using UIFX;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
	[GUI(typeof(ChallengeFriendPresenter))]
	public class ChallengeFriendView : GUIBaseView, IGUIView, IChallengeFriendView
	{
		private ChallengeFriendPresenter Presenter
		{
			get
			{
				return this.mPresenter as ChallengeFriendPresenter;
			}
		}

		public void Start()
		{
			// This subscription is removed again in OnDestroy.
			this.mProgressBar.OnFill += this.OnFillProgressBar;
			TournamentUtils.GetTournamentImage(new Action<string>(this.OnImageLoaded));
			TournamentUtils.CurrentTournament.CumulatedScore(delegate(int a)
			{
			});
			GameContext context = TaldavexSingleton.Context;
			Datum<SaveData.UserData> currentUser = context.CurrentUser;
			SaveData.UserData userData = currentUser.Get();
			this.mLastPlayedTime = userData.LastPlayedDateTournament.Get();
			// The countdown length is mFreeCooldown taken as whole hours, minus the ticks elapsed
			// since the saved last play. A player who last played 2 hours into a 6-hour cooldown
			// gets a 4-hour timer; once the cooldown has passed, the span is negative.
			this.mNextFreeTimer = new CountdownTimer(new DateTime(TaldavexSingleton.CurrentTime.Ticks), new TimeSpan((int)TournamentUtils.CurrentTournament.mFreeCooldown, 0, 0) - new TimeSpan(TaldavexSingleton.CurrentTime.Ticks - this.mLastPlayedTime));
			this.mHOLabel.text = LocalizationManager.GetLocal(TournamentUtils.CurrentTournament.mTournamentName);
			this.mPlayForCashButtonText.text = LocalizationManager.GetLocal("TOURNAMENT_PLAY_FOR_CASH");
			HappyHoursConfig happyHoursConfig = SwrveConfig.Get<HappyHoursConfig>();
			this.mSpriteOutline.enabled = false;
			this.mCashAmountButtonText.text = SwrveConfig.Get<TournamentConfig>().PlayForCashPrice.ToString();
			this.mPreciousFX.SetActive(false);
			DownloadState downloadState = DownloadManager.GetDownloadState(TournamentUtils.CurrentTournament.mTournamentName);
			// A bundle counts as present when its download already succeeded or is in progress.
			// Only then does the view choose between free and cash play here. UpdateTimer revisits
			// that choice every frame.
			if (downloadState == DownloadState.SUCCEEDED || downloadState == DownloadState.ALREADY_PROCESSING)
			{
				NavigationController.RequestCaseDownload(TournamentUtils.CurrentTournament.mTournamentName).Done();
				if ((double)(TaldavexSingleton.CurrentTime.Ticks - this.mLastPlayedTime) > TournamentUtils.CurrentTournament.mFreeCooldown)
				{
					this.mPlayButton.SetActive(true);
					this.mPlayForCashButton.SetActive(false);
				}
				else
				{
					this.mPlayButton.SetActive(false);
					this.mPlayForCashButton.SetActive(true);
				}
				this.mDownloadButton.SetActive(false);
			}
			else
			{
				// Clearing mBundleDownloaded stops UpdateTimer from showing either play button
				// until the download promise in OnDownloadRequest sets it again.
				this.mBundleDownloaded = false;
				this.mPlayButton.SetActive(false);
				this.mPlayForCashButton.SetActive(false);
				this.mDownloadButton.SetActive(true);
			}
			foreach (IDownload download in NavigationController.ListCaseBundles(TournamentUtils.CurrentTournament.mTournamentName).Values)
			{
				// The serialized mBundleSize is added to rather than reset, so any value set in
				// the scene is included in the MB total shown by UpdateProgress.
				this.mBundleSize += download.TotalBytes;
			}
			if (TournamentUtils.CurrentTournament.mLeaderboardEntries == null)
			{
				// An empty array is substituted so LeaderboardCallback can loop and read lengths
				// without a null check. With no entries the user is not found and the view goes
				// into the alone layout.
				TournamentUtils.CurrentTournament.mLeaderboardEntries = new LeaderboardEntry[0];
			}
			this.LeaderboardCallback(TournamentUtils.CurrentTournament.mLeaderboardEntries);
		}

		private void OnFillProgressBar()
		{
			RectTransform barRect = this.mProgressBar.gameObject.GetComponent<RectTransform>();
			// Moves the score label with the bar's fill, clamped between the label height and the
			// bar height minus half the label height. With a 400-high bar and a 40-high label, a
			// fill of 0.05 gives 20, which becomes 40; a full bar gives 400, which becomes 380.
			float y = Mathf.Clamp(this.mProgressBar.GetFillAmount() * barRect.sizeDelta.y, this.mScoreTextContainer.sizeDelta.y, barRect.sizeDelta.y - this.mScoreTextContainer.sizeDelta.y / 2f);
			this.mScoreTextContainer.anchoredPosition = new Vector2(0f, y);
		}

		public override void OnDestroy()
		{
			this.mProgressBar.OnFill -= this.OnFillProgressBar;
			this.mWorldMapController.UnlockBackgroundMovement();
			ResourcesView.AlterneButtonInteractable();
			base.OnDestroy();
		}

		public void LockWorldMapBackgroundMovement()
		{
			this.mWorldMapController.LockBackgroundMovement();
		}

		/// <summary>
		/// Also shows the fading mask. The stored controller is used later for unlocking, the
		/// market and error popups.
		/// </summary>
		public void SetWorldMapController(WorldMapController worldMapController)
		{
			this.mWorldMapController = worldMapController;
			this.mFadingMask.gameObject.SetActive(true);
		}

		public void OnImageLoaded(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				UnityEngine.Debug.LogWarning("Failed to find thumbnail image path");
				return;
			}
			base.StartCoroutine(this.loadingImage(path));
		}

		/// <summary>
		/// Loads the image from the local file path, checking once per frame until WWW is done. The
		/// 0×0 texture is resized by LoadImageIntoTexture to the image's own size.
		/// </summary>
		private IEnumerator loadingImage(string path)
		{
			WWW assets = new WWW("file:///" + path);
			while (!assets.isDone)
			{
				yield return new WaitForEndOfFrame();
			}
			Texture2D texture = new Texture2D(0, 0);
			assets.LoadImageIntoTexture(texture);
			this.mThumbnail.texture = texture;
		}

		private void LeaderboardCallback(LeaderboardEntry[] entries)
		{
			long userScore = 0L;
			// The entry rank is taken as zero-based, so the user's display rank is Rank + 1. If
			// the user has no entry, mNewRank stays 0, which later selects the alone layout.
			foreach (LeaderboardEntry leaderboardEntry in entries)
			{
				if (leaderboardEntry.UserID == TaldavexSingleton.Context.CurrentUser.Get().EntityId.Get())
				{
					this.mNewRank = leaderboardEntry.Rank + 1L;
					userScore = leaderboardEntry.Score;
				}
			}
			// A stored rank of 0 is replaced by the size of the previous snapshot, which treats
			// the user as last in it.
			if (TournamentUtils.CurrentRank == 0L)
			{
				TournamentUtils.CurrentRank = TournamentUtils.mPreviousRanking.LeaderboardEntryArray.Length;
			}
			Leaderboard_Highscore.LeaderboardData mPreviousRanking = TournamentUtils.mPreviousRanking;
			mPreviousRanking.HoName = TournamentUtils.CurrentTournament.LeaderboardName;
			mPreviousRanking.CurrentRank = TournamentUtils.CurrentRank;
			mPreviousRanking.NewRank = this.mNewRank;
			mPreviousRanking.Score = userScore;
			// If the stored rank is -1 or not better than the new rank (3 stored, 5 new), the
			// snapshot takes the new entries and both ranks become 5. If the rank improved (5
			// stored, 3 new), the old entries and stored rank 5 are kept for InitFriends alongside
			// new rank 3.
			if (TournamentUtils.CurrentRank == -1L || TournamentUtils.CurrentRank == this.mNewRank || TournamentUtils.CurrentRank < this.mNewRank)
			{
				mPreviousRanking.LeaderboardEntryArray = entries;
				TournamentUtils.CurrentRank = mPreviousRanking.NewRank;
				mPreviousRanking.CurrentRank = mPreviousRanking.NewRank;
			}
			if (this.mNewRank == 0L)
			{
				this.mAlone = true;
				this.mLeaderboardView.InitNoFriends(userScore, delegate
				{
				});
			}
			else
			{
				// The flag blocks OnCloseClicked until the leaderboard view calls back.
				this.mIsPlayingAnimation = true;
				this.mLeaderboardView.InitFriends(userScore, delegate
				{
					this.mIsPlayingAnimation = false;
				}, mPreviousRanking);
			}
			// After the view has been initialised, the snapshot and the shared TournamentUtils
			// state are moved to the new rank, so the next opening starts from it.
			mPreviousRanking.CurrentRank = mPreviousRanking.NewRank;
			TournamentUtils.mPreviousRanking = mPreviousRanking;
			TournamentUtils.CurrentRank = this.mNewRank;
			this.mPlayersCount = mPreviousRanking.LeaderboardEntryArray.Length;
			if (this.mAlone)
			{
				this.mLeaderboardRank.enabled = false;
			}
			else
			{
				// Shows the rank over the snapshot size, for example "3/12".
				this.mLeaderboardRank.text = string.Format("{0}/{1}", this.mNewRank, mPreviousRanking.LeaderboardEntryArray.Length);
			}
			// Reward slots are sized from the fresh entries, while mPlayersCount above comes from
			// the snapshot kept in mPreviousRanking.
			this.SetRewards(entries.Length);
			this.CumulatedScoreCallback(TournamentUtils.CurrentTournament.mCumulatedScore);
		}

		private void CumulatedScoreCallback(int value)
		{
			SaveData.TournamentData tournamentData = TaldavexSingleton.Context.CurrentUser.Get().GetTournamentData(TournamentUtils.CurrentTournament.mTournamentName);
			TournamentGlobalConfig tournamentGlobalConfig = SwrveConfig.Get<TournamentGlobalConfig>();
			// The saved player count fixes the target. While more than PoolLockTime minutes remain
			// and the score is still below the target for the saved count, the saved count follows
			// the current count and is written to disk. For example, with 8 saved, 10 current and
			// 2 hours left under a 60-minute lock, it becomes 10.
			if (TournamentUtils.CurrentTournament.TimeLeft > new TimeSpan(0, tournamentGlobalConfig.PoolLockTime, 0) && value < TournamentUtils.CurrentTournament.Target(tournamentData.PlayersCount.Get()))
			{
				tournamentData.PlayersCount.Set(this.mPlayersCount);
				TaldavexSaveExtensions.Save(TaldavexSingleton.Context, false);
			}
			// When the saved count is still 0 and the score already meets the target for the
			// current count, the current count is stored so that the target stops moving.
			if (tournamentData.PlayersCount.Get() == 0 && value >= TournamentUtils.CurrentTournament.Target(this.mPlayersCount))
			{
				tournamentData.PlayersCount.Set(this.mPlayersCount);
			}
			int target;
			if (tournamentData.PlayersCount.Get() != 0)
			{
				target = TournamentUtils.CurrentTournament.Target(tournamentData.PlayersCount.Get());
			}
			else
			{
				target = TournamentUtils.CurrentTournament.Target(this.mPlayersCount);
			}
			// Saves the score, rank and count before the bar is drawn. SaveTournamentData works
			// out the target again from the count passed in.
			this.SaveTournamentData(value, (int)this.mNewRank, tournamentData.PlayersCount.Get());
			if (this.mAlone)
			{
				// With no leaderboard entry, the bar shows zero against the single-player target.
				this.mProgressBarCurrentScore.text = "0";
				this.mProgressBar.Maximum = TournamentUtils.CurrentTournament.Target(1);
				this.mProgressBar.SetTargetValue(0, true);
				this.mBarText.text = TournamentUtils.CurrentTournament.Target(1).ToStringWithThousandsSeparator();
				this.mCongrats.text = LocalizationManager.GetLocal("TOURNAMENT_GOAL");
			}
			else
			{
				// Reaching the target hides the score text. StartGiftAnim checks this to decide
				// whether the FX stays on, and UpdateTimer passes it to the time-left text.
				if (value >= target)
				{
					this.mBarText.text = LocalizationManager.GetLocal("TOURNAMENT_COMPLETED");
					this.mProgressBarCurrentScore.gameObject.SetActive(false);
					this.mPreciousFX.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
					this.mGiftIcon.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
					this.mCongrats.text = LocalizationManager.GetLocal("TOURNAMENT_CONGRAT");
					this.UnlockRewards();
				}
				else
				{
					this.mBarText.text = target.ToStringWithThousandsSeparator();
					// The displayed score is capped at the target, while the bar below still gets
					// the raw value.
					this.mProgressBarCurrentScore.text = Mathf.Clamp(value, 0, target).ToStringWithThousandsSeparator();
					this.mCongrats.text = LocalizationManager.GetLocal("TOURNAMENT_GOAL");
				}
				this.mProgressBar.Maximum = target;
				this.mProgressBar.SetTargetValue(value, false);
				if (value > 0)
				{
					base.StartCoroutine(this.StartGiftAnim());
				}
			}
			base.StartCoroutine(this.DelayOpeningPopup());
		}

		private void UnlockRewards()
		{
			this.mRewardLock.SetActive(false);
			// The three arrays are parallel by index. If their lengths differ, only the error is
			// logged: the overall lock is already hidden, but the icons keep their alpha and their
			// per-slot lock icons.
			if (this.mVIPCoinsRewardIcons.Length != this.mVIPCoinsRewardAmounts.Length || this.mVIPCoinsRewardIcons.Length != this.mLockIcons.Length)
			{
				UnityEngine.Debug.LogError("The Length of mVIPCoinsRewardIcons, mVIPCoinsRewardAmounts and mLockIcons must be the same at all times!");
			}
			else
			{
				for (int i = 0; i < this.mVIPCoinsRewardIcons.Length; i++)
				{
					this.ChangeAlpha(this.mVIPCoinsRewardIcons[i], 1f);
					this.ChangeAlpha(this.mVIPCoinsRewardAmounts[i], 1f);
					this.mLockIcons[i].SetActive(false);
				}
			}
		}

		private void ChangeAlpha(Graphic graphic, float value)
		{
			Color color = graphic.color;
			color.a = value;
			graphic.color = color;
		}

		/// <summary>
		/// Plays the gift animation for 4 seconds and then stops it. The precious FX stays active
		/// only when the score text has been hidden, which CumulatedScoreCallback does once the
		/// target is reached.
		/// </summary>
		private IEnumerator StartGiftAnim()
		{
			this.mGiftAnimation.Play();
			this.mPreciousFX.SetActive(true);
			yield return new WaitForSeconds(4f);
			this.mGiftAnimation.Stop();
			if (!this.mProgressBarCurrentScore.gameObject.activeSelf)
			{
				yield break;
			}
			this.mPreciousFX.SetActive(false);
			yield break;
		}

		/// <summary>
		/// After one second and the end of a frame, turns off both the mask and its Image, so the
		/// masked content is drawn in full.
		/// </summary>
		private IEnumerator DelayOpeningPopup()
		{
			yield return new WaitForSeconds(1f);
			yield return new WaitForEndOfFrame();
			this.mMask.enabled = false;
			this.mMask.gameObject.GetComponent<Image>().enabled = false;
			yield break;
		}

		/// <summary>
		/// Slot N is filled only when playerCount exceeds N−1, and slots 2 to 5 are hidden in the
		/// alone layout. Slots 1 to 3 are highlighted for an exact rank match, while slots 4 and 5
		/// are both highlighted for any rank of 4 or more.
		/// </summary>
		private void SetRewards(int playerCount)
		{
			TournamentConfig.RewardData rewardData = TournamentUtils.CurrentTournament.RewardData(playerCount);
			this.mRewards1.SetReward(rewardData.RewardType, rewardData.Rewards[0], this.mNewRank == 1L);
			if (this.mAlone)
			{
				this.mRewards2.gameObject.SetActive(false);
				this.mRewards3.gameObject.SetActive(false);
				this.mRewards4.gameObject.SetActive(false);
				this.mRewards5.gameObject.SetActive(false);
			}
			else
			{
				if (playerCount > 1)
				{
					this.mRewards2.SetReward(rewardData.RewardType, rewardData.Rewards[1], this.mNewRank == 2L);
				}
				else
				{
					this.mRewards2.gameObject.SetActive(false);
				}
				if (playerCount > 2)
				{
					this.mRewards3.SetReward(rewardData.RewardType, rewardData.Rewards[2], this.mNewRank == 3L);
				}
				else
				{
					this.mRewards3.gameObject.SetActive(false);
				}
				if (playerCount > 3)
				{
					this.mRewards4.SetReward(rewardData.RewardType, rewardData.Rewards[3], this.mNewRank >= 4L);
				}
				else
				{
					this.mRewards4.gameObject.SetActive(false);
				}
				if (playerCount > 4)
				{
					this.mRewards5.SetReward(rewardData.RewardType, rewardData.Rewards[3], this.mNewRank >= 4L);
				}
				else
				{
					this.mRewards5.gameObject.SetActive(false);
				}
			}
		}

		private void AddFadeEffect()
		{
			// The leaderboard graphics are added to the fade just before closing.
			this.mPopupFadeEffect.AddChildren(this.mLeaderboardView.GetLeaderboardGraphicsForFade().ToArray());
		}

		public void Update()
		{
			this.UpdateTimer();
			this.UpdateProgress();
		}

		public override void OnOpenCompleted()
		{
			base.OnOpenCompleted();
			this.mPopupOpened = true;
		}

		/// <summary>
		/// Runs every frame from Update. The label turns red when less than one day is left. Free
		/// play is offered once the cooldown timer is done or the user has no rank, but only after
		/// the bundle is present; otherwise the cash button and the time until the next free play
		/// are shown.
		/// </summary>
		public void UpdateTimer()
		{
			this.mChallengeTimerLabel.text = TournamentUtils.TournementTimeLeft(false, !this.mProgressBarCurrentScore.gameObject.activeSelf);
			if (TournamentUtils.CurrentTournament.TimeLeft.TotalDays < 1.0)
			{
				this.mChallengeTimerLabel.text = "<color=red>" + this.mChallengeTimerLabel.text + "</color>";
			}
			if (this.mNextFreeTimer.IsTimerDone() || this.mNewRank == 0L)
			{
				if (this.mBundleDownloaded)
				{
					this.mPlayButton.SetActive(true);
					this.mPlayForCashButton.SetActive(false);
					this.mNextFreePlayLabel.text = LocalizationManager.GetLocal("TOURNAMENT_FREE");
				}
				else
				{
					this.mNextFreePlayLabel.text = LocalizationManager.GetLocal("TOURNAMENT_FREE_DOWNLOAD");
				}
			}
			else if (this.mBundleDownloaded)
			{
				this.mPlayButton.SetActive(false);
				this.mPlayForCashButton.SetActive(true);
				this.mNextFreePlayLabel.text = string.Format(LocalizationManager.GetLocal("TOURNAMENT_FREE_IN"), this.mNextFreeTimer.GetTimerDisplayTime());
			}
			else
			{
				this.mNextFreePlayLabel.text = string.Format(LocalizationManager.GetLocal("TOURNAMENT_FREE_DOWNLOAD"), this.mNextFreeTimer.GetTimerDisplayTime());
			}
			// When time runs out, this closes the popup. Because OnCloseClicked returns early
			// during animation or before opening has finished, this path tries again every frame
			// until it succeeds.
			if (TournamentUtils.CurrentTournament.TimeLeft.TotalSeconds <= 0.0)
			{
				this.mPlayButton.GetComponent<Button>().interactable = false;
				this.mPlayForCashButton.GetComponent<Button>().interactable = false;
				this.mChallengeTimerLabel.text = "00:00:00";
				this.mNextFreePlayLabel.text = LocalizationManager.GetLocal("TOURNAMENT_ENDED");
				this.OnCloseClicked();
			}
		}

		public void DoSomething()
		{
			this.Presenter.DoSomething();
		}

		public void SetThumbnail(string name, string assetName)
		{
			this.mHOLabel.text = LocalizationManager.GetLocal(name + "_Title");
			this.mThumbnail.texture = new SafeTexture2D(assetName);
		}

		public void OnCloseClicked()
		{
			// Closing is ignored while the leaderboard animation runs or before OnOpenCompleted.
			// Setting mIsPlayingAnimation afterwards makes later calls do nothing.
			if (this.mIsPlayingAnimation || !this.mPopupOpened)
			{
				return;
			}
			this.AddFadeEffect();
			if (TournamentUtils.CurrentTournament != null)
			{
				DownloadManager.UnloadAssetBundle(TournamentUtils.CurrentTournament.mTournamentName);
			}
			this.Presenter.Close();
			this.mIsPlayingAnimation = true;
		}

		public void OnPlayClicked()
		{
			GameContext context = TaldavexSingleton.Context;
			Datum<SaveData.UserData> currentUser = context.CurrentUser;
			SaveData.UserData userData = currentUser.Get();
			Datum<long> lastPlayedDateTournament = userData.LastPlayedDateTournament;
			DateTime currentTime = TaldavexSingleton.CurrentTime;
			// Storing the current time in ticks here is what Start reads on the next opening to
			// size the free-play cooldown.
			lastPlayedDateTournament.Set(currentTime.Ticks);
			TournamentUtils.CurrentRank = this.mNewRank;
			string eventName = "Tournament;HoPlayed";
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("type", "Free");
			FenteRaAnalytics.LogEvent(eventName, dictionary, TargetedAnalytics.Both);
			TournamentUtils.LaunchHO();
		}

		public void OnPlayForCashClicked()
		{
			int num = TaldavexSingleton.Context.CurrentUser.Get().Cash.Get();
			// Without enough cash, the market is opened instead. Otherwise the coin animation runs
			// from the resource bar icon to this button, the price is spent and the game is
			// launched with the current rank recorded.
			if (num < SwrveConfig.Get<TournamentConfig>().PlayForCashPrice)
			{
				this.mWorldMapController.OpenMarketForTournament(this);
			}
			else
			{
				Vector3 resourceIconPosition = ResourcesView.Instance.GetResourceIconPosition(global::ResourceType.Cash);
				Vector3 position = this.mPlayForCashButton.transform.position;
				ResourceTranslationFXGenerator.LaunchAnimationSequence(global::ResourceType.Cash, SwrveConfig.Get<TournamentConfig>().PlayForCashPrice, resourceIconPosition, position, null, true, null, null, null, null);
				ResourcesHelper.SpendResource(global::ResourceType.Cash, "Tournament", SwrveConfig.Get<TournamentConfig>().PlayForCashPrice, 1, true);
				TournamentUtils.CurrentRank = this.mNewRank;
				string eventName = "Tournament;HoPlayed";
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("type", "Paid");
				FenteRaAnalytics.LogEvent(eventName, dictionary, TargetedAnalytics.Both);
				TournamentUtils.LaunchHO();
			}
		}

		public void OnInviteFriendClicked()
		{
			FenteRaAnalytics.LogEvent("Tournament;InviteFriendClicked", null, TargetedAnalytics.Both);
			FriendAppInviteModel.LaunchAppInvite(null);
		}

		public void OnDownloadClicked()
		{
			this.mDownloadButton.SetActive(false);
			this.mDownloadProgressBar.SetActive(true);
			this.OnDownloadRequest(TournamentUtils.CurrentTournament.mTournamentName);
		}

		private void OnDownloadRequest(string caseName)
		{
			// Checks run in order: downloads off while on a full connection over mobile data, then
			// no full network or no bundles for the case, then not enough disk space. Each check
			// opens an error popup and returns before anything is queued.
			if (!TaldavexSingleton.Context.CurrentSettings.Get().DownloadOn.Get() && NetworkStatusWatcher.NetworkStatus == NetworkStatusWatcher.Status.Full && Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
			{
				this.mWorldMapController.OpenErrorMessageFromTournament("POPUP_ERROR_MOBILE_OFF", true, this);
				return;
			}
			if (NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full || NavigationController.ListCaseBundles(caseName).Count == 0)
			{
				this.mWorldMapController.OpenErrorMessageFromTournament(null, true, this);
				return;
			}
			if (!DiskSpaceUtils.SpaceRequirementIsMet)
			{
				this.mWorldMapController.OpenErrorMessageFromTournament("POPUP_ERROR_NOT_ENOUGH_SPACE", false, this);
				return;
			}
			IEnumerator progressRefreshCoroutine = ChallengeFriendView.CaseDownloadWatcherCoroutine(this.mDownloadProgressBarImage, caseName);
			base.StartCoroutine(progressRefreshCoroutine);
			// Downloads run one at a time. Each request adds its deferred to the queue, and only
			// the head is resolved at once; Finally dequeues it and resolves the next one.
			Taldavex.Promise.Deferred deferred = new Taldavex.Promise.Deferred();
			this.mDownloadQueue.Enqueue(deferred);
			if (this.mDownloadQueue.Peek() == deferred)
			{
				this.mDownloadQueue.Peek().Resolve();
			}
			deferred.ThenAsync<IDictionary<string, IAssetBundle>>(() => NavigationController.RequestCaseDownload(caseName)).Then(delegate(IDictionary<string, IAssetBundle> bundles)
			{
				float fillAmount = 1f;
				foreach (KeyValuePair<string, IAssetBundle> bundle in bundles)
				{
					UnityEngine.Debug.Log(bundle.Key + " / " + bundle.Value.Load("ho_tournament_2", typeof(GameObject)));
					if (bundle.Value == null)
					{
						// Any missing bundle sets the fill to NaN instead of full, while the play
						// button is still enabled.
						fillAmount = float.NaN;
					}
				}
				this.mDownloadProgressBarImage.fillAmount = fillAmount;
				this.mBundleDownloaded = true;
				this.mPlayButton.SetActive(true);
			}).Catch(delegate(Exception e)
			{
				this.mDownloadButton.SetActive(true);
				this.mWorldMapController.OpenErrorMessageFromTournament(null, true, this);
				UnityEngine.Debug.LogException(e);
			}).Finally(delegate
			{
				this.mDownloadQueue.Dequeue();
				// Stops the progress watcher started for this request and hides the bar, whether
				// the download succeeded or failed.
				base.StopCoroutine(progressRefreshCoroutine);
				if (this.mDownloadQueue.Count > 0)
				{
					this.mDownloadQueue.Peek().Resolve();
				}
				this.mDownloadProgressBar.SetActive(false);
			}).Done();
		}

		/// <summary>
		/// Copies the case download progress into the image every frame until it is stopped. A
		/// progress of exactly 0 is written as 0.001.
		/// </summary>
		private static IEnumerator CaseDownloadWatcherCoroutine(Image downloadProgress, string caseName)
		{
			while (true)
			{
				float progress = NavigationController.CaseDownloadProgress(caseName);
				downloadProgress.fillAmount = (progress == 0f) ? 0.001f : progress;
				yield return null;
			}
		}

		private void UpdateProgress()
		{
			float fillAmount = this.mDownloadProgressBarImage.fillAmount;
			// Turns the bar fill into megabytes of the bundle size. A half-full bar with 20971520
			// bytes gives 10485760 bytes and the text "10/20MB".
			int downloadedBytes = Mathf.CeilToInt(fillAmount * this.mBundleSize);
			this.mDownloadProgressBarText.text = string.Format("{0}/{1}MB", downloadedBytes / 1024 / 1024, this.mBundleSize / 1024L / 1024L);
		}

		private void SaveTournamentData(int progress, int playerRank, int playerCount)
		{
			TournamentConfig.Tournament currentTournament = TournamentUtils.CurrentTournament;
			if (currentTournament == null)
			{
				return;
			}
			SaveData.TournamentData tournamentData = TaldavexSingleton.Context.CurrentUser.Get().GetTournamentData(currentTournament.mTournamentName);
			int target = currentTournament.Target(playerCount);
			bool hasEnded = currentTournament.EndDate <= TaldavexSingleton.CurrentTime;
			tournamentData.RewardType.Set(currentTournament.RewardData(playerCount).RewardType);
			tournamentData.PlayerRank.Set(playerRank);
			// The raw rank is saved first. The copy used for reward lookup is clamped to 1–5 and
			// then to the reward array length. Rank 7 with four rewards picks index 3, and rank 0
			// picks index 0.
			playerRank = Mathf.Clamp(playerRank, 1, 5);
			int rewardIndex = Mathf.Min(playerRank - 1, currentTournament.RewardData(playerCount).Rewards.Length - 1);
			tournamentData.RewardAmmount.Set(currentTournament.RewardData(playerCount).Rewards[rewardIndex]);
			// The tournament is recorded as last completed only once it has ended and the saved
			// rank is positive.
			if (hasEnded && tournamentData.PlayerRank.Get() > 0)
			{
				tournamentData.LastCompletedID.Set(currentTournament.UniqueID);
			}
			tournamentData.IsCompleted.Set(hasEnded);
			tournamentData.Progress.Set(progress);
			tournamentData.Target.Set(target);
			TaldavexSaveExtensions.Save(TaldavexSingleton.Context, false);
		}

		private const string LocalePlay = "Tournament_Play";

		private const string LocalePlayForCash = "Tournament_Play_For_Cash";

		private const float GodRayFadeAmount = 0.1f;

		[SerializeField]
		private RawImage mThumbnail;

		[SerializeField]
		private Text mHOLabel;

		[SerializeField]
		private Text mLeaderboardRank;

		[SerializeField]
		private ProgressBar mProgressBar;

		[SerializeField]
		private Text mProgressBarCurrentScore;

		[SerializeField]
		private Text mChallengeTimerLabel;

		[SerializeField]
		private Text mNextFreePlayLabel;

		[SerializeField]
		private TournamentLeaderboardView mLeaderboardView;

		[SerializeField]
		private Image mDownloadProgressBarImage;

		/// <summary>
		/// Set in the scene and increased in Start by each bundle's TotalBytes.
		/// </summary>
		[SerializeField]
		private long mBundleSize;

		[SerializeField]
		private Text mDownloadProgressBarText;

		[SerializeField]
		private GameObject mPlayButton;

		[SerializeField]
		private GameObject mDownloadButton;

		[SerializeField]
		private GameObject mPlayForCashButton;

		[SerializeField]
		private GameObject mDownloadProgressBar;

		[SerializeField]
		private Text mPlayForCashButtonText;

		[SerializeField]
		private Text mCashAmountButtonText;

		[SerializeField]
		private UISpriteOutline mSpriteOutline;

		[SerializeField]
		private Animation mGiftAnimation;

		[SerializeField]
		private GameObject mPreciousFX;

		[SerializeField]
		private GameObject mGiftIcon;

		[SerializeField]
		private GameObject mRewardLock;

		[SerializeField]
		private RectTransform mScoreTextContainer;

		private bool mIsPlayingAnimation;

		public WorldMapController mWorldMapController;

		[SerializeField]
		private TournamentReward mRewards1;

		[SerializeField]
		private TournamentReward mRewards2;

		[SerializeField]
		private TournamentReward mRewards3;

		[SerializeField]
		private TournamentReward mRewards4;

		[SerializeField]
		private TournamentReward mRewards5;

		[SerializeField]
		private UnityEngine.UI.Mask mMask;

		[SerializeField]
		private RawImage mFadingMask;

		[SerializeField]
		private PopupFadeEffect mPopupFadeEffect;

		[SerializeField]
		private Text mCongrats;

		[SerializeField]
		private Text mBarText;

		[SerializeField]
		private Image[] mVIPCoinsRewardIcons;

		[SerializeField]
		private Text[] mVIPCoinsRewardAmounts;

		[SerializeField]
		private GameObject[] mLockIcons;

		/// <summary>
		/// Stays 0 when the user has no leaderboard entry, which selects the alone layout and free
		/// play.
		/// </summary>
		private long mNewRank;

		private long mLastPlayedTime;

		private int mPlayersCount;

		private bool mAlone;

		private CountdownTimer mNextFreeTimer;

		/// <summary>
		/// Starts true and is cleared only when Start finds the bundle absent. The download promise
		/// sets it again.
		/// </summary>
		private bool mBundleDownloaded = true;

		private Queue<Taldavex.Promise.Deferred> mDownloadQueue = new Queue<Taldavex.Promise.Deferred>();

		private bool mPopupOpened;
	}
}
