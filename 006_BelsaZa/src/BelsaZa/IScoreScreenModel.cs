/*
 * Model contract for the score screen's animated sequence. Events announce when to show the final
 * score, stars, rewards and the bottom GUI, and completion calls exist for the score, final score,
 * star and reward animations. It holds the score data, the replay flag and an energy check for
 * replay, and offers replay, going back to the case, sharing or ignoring the share, and a fifth
 * star filled by an ad.
 */
using System;

/// <summary>
/// This model handles the score screen
/// </summary>
namespace BelsaZa
{
    public interface IScoreScreenModel : IDisposable, IGUIModel
    {
        event Action OnScoreAnimationShowed;

        event Action OnStarAnimationShowed;

        event Action OnRewardAnimationShowed;

        event Action ShowFinalScore;

        event Action ShowStars;

        event Action ShowRewards;

        event Action ShowBottomGUI;

		event Action OnQuitScoreScreen;

		ScoreScreenModel.ScoreData GetScoreData ();

		void SetScoreData (ScoreScreenModel.ScoreData scores);

		bool CanReplay { get; set; }

		bool UserHasEnoughtEnergyForReplay { get; }

		void OnScoreAnimationCompleted ();

		void OnFinalScoreAnimationCompleted ();

		void OnStarAnimationCompleted ();

		void OnRewardsAnimationCompleted ();

		void FifthStarFilledByAd ();

		void BackToCase ();

		void ShowContinueButtons ();

		void IgnoreShare ();

		void ShareScoreScreen ();

		void Replay ();

		bool IsVideoAdsEnable ();

    }
}
