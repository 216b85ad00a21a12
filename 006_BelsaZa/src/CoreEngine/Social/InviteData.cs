/*
 * Carries the message, recipient ids and title that InviteFriends passes to an app request.
 */
namespace CoreEngine.Social
{
	public class InviteData
	{
		string mMessage = string.Empty;
		public string Message { get { return mMessage; } }

		string[] mRecipients;
		public string[] Recipients { get { return mRecipients; } }

		string mTitle = string.Empty;
		public string Title { get { return mTitle; } }

	    /// <summary>
	    /// Recipients defaults to null.
	    /// </summary>
	    public InviteData(string message = "", string[] recipients = null, string title = "")
		{
	        mMessage = message;
	        mRecipients = recipients;
	        mTitle = title;
	    }
	}
}
