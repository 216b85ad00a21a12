using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Worldmap upper menu bar view.
/// </summary>
public interface IWorldmapMenuBarView : IGUIView
{
    /// <summary>
	/// Raised when the options button is clicked.
	/// </summary>
	void OnOptionsClicked();

	/// <summary>
	/// Raised when the friend gift button is clicked.
	/// </summary>
	void OnFriendGiftClicked();

	/// <summary>
	/// Raised when the special offer button is clicked.
	/// </summary>
	void OnSpecialOfferClicked();

	/// <summary>
	/// Raised when the mailing button is clicked.
	/// </summary>
	void OnMailingClicked();
    /// <summary>
    /// Raised when the achievements button is clicked.
    /// </summary>
    void OnAchievementsClicked();

	/// <summary>
	/// Raised when the market button is clicked.
	/// </summary>
	void OnMarketClicked();

    /// <summary>
    /// Update the messages button.
    /// </summary>
    void UpdateMessages();
}
}
