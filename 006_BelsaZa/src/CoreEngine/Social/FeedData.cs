/*
 * Holds the recipient, link, link name, description and picture for a feed post, all set once by
 * the constructor and read-only afterwards.
 */
using System.Collections.Generic;

namespace CoreEngine.Social
{
	public class FeedData
	{
	    
	    string mRecipient = string.Empty;
		public string Recipient { get { return mRecipient; } }
	    
	    string mLink = string.Empty;
		public string Link { get { return mLink; } }

	    string mLinkName = string.Empty;
		public string LinkName { get { return mLinkName; } }

	    string mLinkDescription  = string.Empty;
		public string LinkDescription { get { return mLinkDescription; } }
	    
	    string mPicture  = string.Empty;
		public string Picture { get { return mPicture; } }

		/// <summary>
		/// May stay null; FacebookImpl's posting methods do not read it.
		/// </summary>
		Dictionary<string, string[]> mProperties;
		public Dictionary<string, string[]> Properties { get { return mProperties; } }

		/// <summary>
		/// Every string defaults to empty, so Feed needs Link and Picture supplied as absolute
		/// URIs.
		/// </summary>
		public FeedData(string recipient = "", string link = "", string linkName = "",  
						  string linkDescription = "", string picture = "", 
						  Dictionary<string, string[]> properties = null)
		{
			mRecipient = recipient;
			mLink = link;
		    mLinkName = linkName;
			mLinkDescription = linkDescription;
			mPicture = picture;
			mProperties = properties;
		}
	}
}
