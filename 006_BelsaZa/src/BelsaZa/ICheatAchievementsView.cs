/// <summary>
/// For the achievements cheat menu
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// View for the achievements cheat menu; Init gives it the data it edits.
    /// </summary>
    public interface ICheatAchievementsView : IGUIView
    {
        /// <summary>
        /// Request to start the progress with the given achievements data
        /// </summary>
        /// <param name="gameAchievements">Data used to set the achievements data.</param>
        void Init (GameAchievements gameAchievements);
    }
}
