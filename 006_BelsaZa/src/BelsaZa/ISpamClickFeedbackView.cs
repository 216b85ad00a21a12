using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Spam Click Feedback View Class interface.
/// </summary>
public interface ISpamClickFeedbackView : IGUIView
{
	/// <summary>
	/// Shows the feedback for spamming sequentially.
	/// </summary>
	/// <param name="isBlack">Flag saying if this was performed in a black scene.</param>
	void ShowSpamFeedback (bool isBlack);

	/// <summary>
	/// Init Feedback display
	/// </summary>
	void InitFeedback ();
}
}
