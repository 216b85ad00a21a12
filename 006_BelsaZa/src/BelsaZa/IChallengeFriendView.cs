/// <summary>
/// For the challenge friend's scene
/// It asks to the models to create all the graphics elements in the scene
/// and initializes the model when it's done.
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Drives the challenge friend screen on top of the world map, which it gets from its
    /// presenter.
    /// </summary>
    public interface IChallengeFriendView : IGUIView
    {
        void SetWorldMapController(WorldMapController worldMapController);

        /// <summary>
        /// Stops the map background from moving while this screen is on top of it.
        /// </summary>
        void LockWorldMapBackgroundMovement();
    }
}
