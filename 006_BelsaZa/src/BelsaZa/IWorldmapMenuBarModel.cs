using System;
using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Worldmap upper menu bar presentation model.
/// </summary>
public interface IWorldmapMenuBarModel : IDisposable, IGUIModel
{
	/// <summary>
	/// Gets a value indicating whether or not the friend referral popup is port of this game.
	/// </summary>
	/// <value><c>true</c> if friend referral is on; otherwise, <c>false</c>.</value>
	bool IsFriendReferralOn{ get; }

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
	/// Raised when the daily quest button is clicked.
	/// </summary>
	void OnDailyQuestClicked();

    /// <summary>
    /// Shows the friends referral popup.
    /// </summary>
    void ShowFriendReferralPopup(Action onClose);

    /// <summary>
    /// Raised when the new application purpose button is clicked.
    /// </summary>
    void OnClarificationBrandClicked();

    /// <summary>
    /// Raised when the new application purpose button is clicked.
    /// </summary>
    void OnVideoAdsClicked();

	/// <summary>
	/// Init this instance.
	/// </summary>
	void Init();

	/// <summary>
	/// Checks if the message button is available for interaction.
	/// </summary>
	/// <returns>If the message button is available then true; otherwise false.</returns>
	bool MessageButtonAvailable();

	/// <summary>
	/// Gets the etc messages amount.
	/// </summary>
	/// <returns>The etc messages amount.</returns>
	int GetMessagesAmount();

    /// <summary>
    /// Register and unregister must be given the same delegate instance, or the handler stays
    /// attached after the menu bar is gone.
    /// </summary>
    void RegisterOnDailyChallengeClose(Action onClose);
    void UnregisterOnDailyChallengeClose(Action onClose);

    /// <summary>
    /// Same pairing rule as the daily challenge hooks: unregister with the very delegate that was
    /// registered.
    /// </summary>
    void RegisterOnAchievementClose(Action onClose);
    void UnregisterOnAchievementClose(Action onClose);
}
}
