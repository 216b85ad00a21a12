/// <summary>
/// For the Beneficies Facebook connexion proposal popup
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Init takes the message text the model provides.
    /// </summary>
    public interface IFacebookConnectView : IGUIView
    {
        /// <summary>
        /// Requests the view to init its elements
        /// </summary>
        void Init (string connectMessage);
    }
}
