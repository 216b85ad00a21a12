using System;

/// <summary>
/// For the achievements cheat menu
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Read-only access; the cheat view gets this object through Init.
    /// </summary>
    public interface ICheatAchievementsModel : IDisposable, IGUIModel
    {
        GameAchievements GameAchievements { get; }
    }
}
