using System;
using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Spam Click Feedback presentation model.
/// </summary>
public interface ISpamClickFeedbackModel : IDisposable, IGUIModel
{
	/// <summary>
	/// Gets or sets the dummy.
	/// </summary>
	/// <value>The dummy.</value>
	string Dummy{ get; set; }
}
}
