/*
 * Holds the list of share-feed templates loaded from the FeedData_config Swrve class. Each
 * FeedData keeps link, link name, description, picture and share-comment text for six languages.
 * Its accessors pick the field for the language that is current at read time. ReplaceTags fills
 * bracketed placeholders in place, so a caller that needs the stored template again should run it
 * on a Clone. GetInstance and GetAllInstance are the SwrveConfig hooks that find, create or list
 * entries by UID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[SwrveClass("FeedData_config")]
public sealed class FeedDataConfig : SwrveConfig {

	[Serializable]
	public class FeedData : SwrveClassItem {
		/// <summary>
		/// Each name is written in template text inside square brackets, so SCORE is matched as
		/// "[SCORE]".
		/// </summary>
		public enum TAGS
		{
			SCORE,
			HO_NAME,
			HO_IMAGE,
			RANK,
			USER_NAME,
			LEVEL,
			CASE_ID,
			CASE_NAME,
			CLUE_IMAGE,
			CLUE_NAME,
			CASE_IMAGE
		}

		#region Feed data
		/// <summary>
		/// Each field is filled from the Swrve resource key named in its attribute, one group per
		/// language code. CommentShare fields are private and can only be read through the
		/// CommentShare accessor.
		/// </summary>
		[SerializeField, SwrveResource("Link_fr")]
		public string mLink_fr = string.Empty;
		[SerializeField, SwrveResource("LinkName_fr")]
		public string mLinkName_fr = string.Empty;
		[SerializeField, SwrveResource("LinkDescription_fr")]
		public string mLinkDescription_fr = string.Empty;
		[SerializeField, SwrveResource("Picture_fr")]
		public string mPicture_fr = string.Empty;
		[SerializeField, SwrveResource("CommentShare_fr")]
		private string mCommentShare_fr = string.Empty;

		[SerializeField, SwrveResource("Link_en")]
		public string mLink_en = string.Empty;
		[SerializeField, SwrveResource("LinkName_en")]
		public string mLinkName_en = string.Empty;
		[SerializeField, SwrveResource("LinkDescription_en")]
		public string mLinkDescription_en = string.Empty;
		[SerializeField, SwrveResource("Picture_en")]
		public string mPicture_en = string.Empty;
		[SerializeField, SwrveResource("CommentShare_en")]
		private string mCommentShare_en = string.Empty;

		[SerializeField, SwrveResource("Link_it")]
		public string mLink_it = string.Empty;
		[SerializeField, SwrveResource("LinkName_it")]
		public string mLinkName_it = string.Empty;
		[SerializeField, SwrveResource("LinkDescription_it")]
		public string mLinkDescription_it = string.Empty;
		[SerializeField, SwrveResource("Picture_it")]
		public string mPicture_it = string.Empty;
		[SerializeField, SwrveResource("CommentShare_it")]
		private string mCommentShare_it = string.Empty;

		[SerializeField, SwrveResource("Link_es")]
		public string mLink_es = string.Empty;
		[SerializeField, SwrveResource("LinkName_es")]
		public string mLinkName_es = string.Empty;
		[SerializeField, SwrveResource("LinkDescription_es")]
		public string mLinkDescription_es = string.Empty;
		[SerializeField, SwrveResource("Picture_es")]
		public string mPicture_es = string.Empty;
		[SerializeField, SwrveResource("CommentShare_es")]
		private string mCommentShare_es = string.Empty;

		[SerializeField, SwrveResource("Link_de")]
		public string mLink_de = string.Empty;
		[SerializeField, SwrveResource("LinkName_de")]
		public string mLinkName_de = string.Empty;
		[SerializeField, SwrveResource("LinkDescription_de")]
		public string mLinkDescription_de = string.Empty;
		[SerializeField, SwrveResource("Picture_de")]
		public string mPicture_de = string.Empty;
		[SerializeField, SwrveResource("CommentShare_de")]
		private string mCommentShare_de = string.Empty;

		[SerializeField, SwrveResource("Link_pt")]
		public string mLink_pt = string.Empty;
		[SerializeField, SwrveResource("LinkName_pt")]
		public string mLinkName_pt = string.Empty;
		[SerializeField, SwrveResource("LinkDescription_pt")]
		public string mLinkDescription_pt = string.Empty;
		[SerializeField, SwrveResource("Picture_pt")]
		public string mPicture_pt = string.Empty;
		[SerializeField, SwrveResource("CommentShare_pt")]
		private string mCommentShare_pt = string.Empty;
		#endregion

		#region Accessors
		/// <summary>
		/// Reads the current language on every call, so the result follows a language change
		/// without reloading. Any language outside the six listed falls back to the English field.
		/// LinkName, LinkDescription, Picture and CommentShare below follow the same rule.
		/// </summary>
		public string Link {
			get
			{
				switch (LanguageManager.GetCurrentLanguage ())
				{
				case LanguageManager.LanguageList.fr:
					return mLink_fr;
				case LanguageManager.LanguageList.en:
					return mLink_en;
				case LanguageManager.LanguageList.it:
					return mLink_it;
				case LanguageManager.LanguageList.es:
					return mLink_es;
				case LanguageManager.LanguageList.de:
					return mLink_de;
				case LanguageManager.LanguageList.pt:
					return mLink_pt;
				default:
					return mLink_en;
				}
			}
		}
		public string LinkName {
			get
			{
				switch (LanguageManager.GetCurrentLanguage ())
				{
				case LanguageManager.LanguageList.fr:
					return mLinkName_fr;
				case LanguageManager.LanguageList.en:
					return mLinkName_en;
				case LanguageManager.LanguageList.it:
					return mLinkName_it;
				case LanguageManager.LanguageList.es:
					return mLinkName_es;
				case LanguageManager.LanguageList.de:
					return mLinkName_de;
				case LanguageManager.LanguageList.pt:
					return mLinkName_pt;
				default:
					return mLinkName_en;
				}
			}
		}
		public string LinkDescription {
			get
			{
				switch (LanguageManager.GetCurrentLanguage ())
				{
				case LanguageManager.LanguageList.fr:
					return mLinkDescription_fr;
				case LanguageManager.LanguageList.en:
					return mLinkDescription_en;
				case LanguageManager.LanguageList.it:
					return mLinkDescription_it;
				case LanguageManager.LanguageList.es:
					return mLinkDescription_es;
				case LanguageManager.LanguageList.de:
					return mLinkDescription_de;
				case LanguageManager.LanguageList.pt:
					return mLinkDescription_pt;
				default:
					return mLinkDescription_en;
				}
			}
		}
		public string Picture {
			get
			{
				switch (LanguageManager.GetCurrentLanguage ())
				{
				case LanguageManager.LanguageList.fr:
					return mPicture_fr;
				case LanguageManager.LanguageList.en:
					return mPicture_en;
				case LanguageManager.LanguageList.it:
					return mPicture_it;
				case LanguageManager.LanguageList.es:
					return mPicture_es;
				case LanguageManager.LanguageList.de:
					return mPicture_de;
				case LanguageManager.LanguageList.pt:
					return mPicture_pt;
				default:
					return mPicture_en;
				}
			}
		}
		public string CommentShare {
			get
			{
				switch (LanguageManager.GetCurrentLanguage ())
				{
				case LanguageManager.LanguageList.fr:
					return mCommentShare_fr;
				case LanguageManager.LanguageList.en:
					return mCommentShare_en;
				case LanguageManager.LanguageList.it:
					return mCommentShare_it;
				case LanguageManager.LanguageList.es:
					return mCommentShare_es;
				case LanguageManager.LanguageList.de:
					return mCommentShare_de;
				case LanguageManager.LanguageList.pt:
					return mCommentShare_pt;
				default:
					return mCommentShare_en;
				}
			}
		}
		#endregion

		#region Virtuals
		/// <summary>
		/// MemberwiseClone makes a shallow copy. Because ReplaceTags assigns new strings to the
		/// clone's own fields, the source entry keeps its placeholders.
		/// </summary>
		public FeedData Clone()
		{
			return this.MemberwiseClone() as FeedData;
		}
		#endregion

		#region Public functions
		public void ReplaceTags( TAGS tag, string value)
		{
			// Replace for each fields links
			mLinkName_en = mLinkName_en.Replace("[" + tag.ToString() + "]", value);
			mLinkName_fr = mLinkName_fr.Replace("[" + tag.ToString() + "]", value);
			mLinkName_it = mLinkName_it.Replace("[" + tag.ToString() + "]", value);
			mLinkName_es = mLinkName_es.Replace("[" + tag.ToString() + "]", value);
			mLinkName_de = mLinkName_de.Replace("[" + tag.ToString() + "]", value);
			mLinkName_pt = mLinkName_pt.Replace("[" + tag.ToString() + "]", value);
			// Replace for each link-description
			mLinkDescription_fr = mLinkDescription_fr.Replace("[" + tag.ToString() + "]", value);
			mLinkDescription_en = mLinkDescription_en.Replace("[" + tag.ToString() + "]", value);
			mLinkDescription_it = mLinkDescription_it.Replace("[" + tag.ToString() + "]", value);
			mLinkDescription_es = mLinkDescription_es.Replace("[" + tag.ToString() + "]", value);
			mLinkDescription_de = mLinkDescription_de.Replace("[" + tag.ToString() + "]", value);
			mLinkDescription_pt = mLinkDescription_pt.Replace("[" + tag.ToString() + "]", value);
			// Replace for each picture
			mPicture_fr = mPicture_fr.Replace("[" + tag.ToString() + "]", value);
			mPicture_en = mPicture_en.Replace("[" + tag.ToString() + "]", value);
			mPicture_it = mPicture_it.Replace("[" + tag.ToString() + "]", value);
			mPicture_es = mPicture_es.Replace("[" + tag.ToString() + "]", value);
			mPicture_de = mPicture_de.Replace("[" + tag.ToString() + "]", value);
			mPicture_pt = mPicture_pt.Replace("[" + tag.ToString() + "]", value);
			// Replace for each comment
			mCommentShare_fr = mCommentShare_fr.Replace("[" + tag.ToString() + "]", value);
			mCommentShare_en = mCommentShare_en.Replace("[" + tag.ToString() + "]", value);
			mCommentShare_it = mCommentShare_it.Replace("[" + tag.ToString() + "]", value);
			mCommentShare_es = mCommentShare_es.Replace("[" + tag.ToString() + "]", value);
			mCommentShare_de = mCommentShare_de.Replace("[" + tag.ToString() + "]", value);
			mCommentShare_pt = mCommentShare_pt.Replace("[" + tag.ToString() + "]", value);
		}
		#endregion
	}

	#region Members
	/// <summary>
	/// Each entry is looked up by its inherited mUID in GetInstance.
	/// </summary>
	[SerializeField]
	private List<FeedData> mFeedData = new List<FeedData>();
	#endregion

	#region Virtuals
	/// <summary>
	/// Returns the first entry whose mUID equals uid. If none matches, it appends a new default
	/// FeedData and returns it. It does not set mUID, so unless the caller sets it on the returned
	/// object, every later call with that uid appends another entry.
	/// </summary>
	public override object GetInstance(string uid)
	{
		foreach (FeedData feedData in mFeedData)
		{
			if (feedData.mUID == uid)
			{
				return feedData;
			}
		}

		FeedData newData = new FeedData();
		mFeedData.Add(newData);

		return newData;
	}

	/// <summary>
	/// Builds a new list on each call holding the same FeedData references. Changes to the items
	/// show through, but adding to the returned list does not change mFeedData.
	/// </summary>
	public override List<object> GetAllInstance()
	{
		return mFeedData.ConvertAll<object>((FeedData o) => 
		{
			return o;
		});
	}
	#endregion
}
