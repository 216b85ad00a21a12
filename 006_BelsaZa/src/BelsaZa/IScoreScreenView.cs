/// <summary>
/// This view presents the score screen
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// View contract for the score screen. It displays scores, the final score, stars and rewards,
    /// shows a normal or tournament bottom GUI, and has the same CanReplay flag as the model.
    /// </summary>
    public interface IScoreScreenView : IGUIView
    {
        void DisplayScores (ScoreScreenModel.ScoreData scores);

        void DisplayFinalScore ();

        void DisplayStars ();

        void DisplayRewards ();

        void OnShareClicked ();

        void ShowBottomGUI ();

		void ShowTournamentBottomGUI ();

		void SetScores (ScoreScreenModel.ScoreData scores);

		bool CanReplay { get; set; }
    }
}
