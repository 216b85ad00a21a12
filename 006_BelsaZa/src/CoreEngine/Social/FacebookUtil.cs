/*
 * Static helpers for the Facebook layer. They build Graph picture paths and hash user ids into the
 * MD5 hex keys used by the friend dictionaries. They also turn MiniJson-parsed responses into
 * UserDetail objects or plain lists, and log to the Unity console and, in the web player, to the
 * browser console. The parsers cast JSON nodes directly, so an unexpected shape throws.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;

using MiniJson;

namespace CoreEngine.Social
{
	public class FacebookUtil
	{
		/// <summary>
		/// Appends only the options that are given. The query always ends with &amp;redirect=false,
		/// so the "?g" prefix is always added; ("42", 50) gives
		/// /42/picture?g&amp;width=50&amp;redirect=false.
		/// </summary>
		public static string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
	    {
	        string url = string.Format("/{0}/picture", facebookID);
	        string query = width != null ? "&width=" + width.ToString() : string.Empty;
	        query += height != null ? "&height=" + height.ToString() : string.Empty;
	        query += type != null ? "&type=" + type : string.Empty;
	        query += "&redirect=false";
	        if (query != string.Empty)
	        {
	            url = string.Concat(url, "?g", query);
	        }

	        return url;
	    }

		/// <summary>
		/// Returns the 32-character lowercase hex MD5 of the UTF-8 id, so the same id always gives
		/// the same key. A null id makes GetBytes throw.
		/// </summary>
		public static string HashFacebookID(string facebookID)
	    {
	        StringBuilder sBuilder = new StringBuilder();
	        using (MD5 md5Hash = MD5.Create())
	        {
                byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(facebookID));
	            for (int i = 0; i < data.Length; i++)
	            {
	                sBuilder.Append(data[i].ToString("x2"));
	            }
	        }
	
	        return sBuilder.ToString();
	    }


		/// <summary>
		/// Random.Range(0, Count) excludes Count, so every drawn index is valid; an empty list
		/// makes index 0 throw. Each friend must carry id, first_name and picture.data.url as
		/// strings.
		/// </summary>
		public static Dictionary<string, string> RandomFriend(List<object> friends)
	    {
	        // Get a random friend
			Dictionary<string, object> friend = (Dictionary<string, object>)friends[UnityEngine.Random.Range(0, friends.Count)];
	        Dictionary<string, string> friendMap = new Dictionary<string, string>();
	        friendMap["id"] = (string)friend["id"];
	        friendMap["first_name"] = (string)friend["first_name"];
	        Dictionary<string, object> anyPictureObj = (Dictionary<string, object>)friend["picture"];
	        Dictionary<string, object> anyPictureData =
	            (Dictionary<string, object>)anyPictureObj["data"];
	        friendMap["image_url"] = (string)anyPictureData["url"];
	
	        return friendMap;
	    }

	    /// <summary>
	    /// Copies only the keys that are present, leaves missing fields at their defaults, and
	    /// always sets Network to Facebook. The picture URL and silhouette flag come from
	    /// picture.data, and the currency from currency.user_currency. value is reused as the out
	    /// variable, so the nested lookup overwrites it.
	    /// </summary>
	    public static UserDetail ExtractJSONProfile(Dictionary<string, object> profile)
	    {
	        UserDetail user = new UserDetail();
	        object value;
	        if (profile.TryGetValue("first_name", out value))
	        {
	            user.FirstName = (string)value;
	        }
	        if (profile.TryGetValue("last_name", out value))
	        {
	            user.LastName = (string)value;
	        }
	        if (profile.TryGetValue("gender", out value))
	        {
	            user.Gender = (string)value;
	        }
	        if (profile.TryGetValue("birthday", out value))
	        {
	            user.Birthday = (string)value;
	        }
	        if (profile.TryGetValue("id", out value))
	        {
	            user.UserId = (string)value;
	        }
	        user.Network = SocialNetwork.Facebook;

	        object pictureData;
	        if (profile.TryGetValue("picture", out value) && (value as Dictionary<string, object>).TryGetValue("data", out pictureData))
	        {
	            if ((pictureData as Dictionary<string, object>).TryGetValue("url", out value))
	            {
	                user.PictureUrl = (string)value;
	            }
	            if ((pictureData as Dictionary<string, object>).TryGetValue("is_silhouette", out value))
	            {
	                user.IsSilhouhette = (bool)value;
	            }
	        }
	        if (profile.TryGetValue("currency", out value) && (value as Dictionary<string, object>).TryGetValue("user_currency", out value))
	        {
	            user.Currency = (string)value;
	        }
	        if (profile.TryGetValue("locale", out value))
	        {
	            user.Locale = (string)value;
	        }

	        return user;
	    }

		/// <summary>
		/// The as cast gives null when the response is not a JSON object, and ExtractJSONProfile
		/// then throws.
		/// </summary>
		public static UserDetail DeserializeJSONProfile(string response)
	    {
			Dictionary<string, object> profile = Json.Deserialize(response) as Dictionary<string, object>;
	        return ExtractJSONProfile(profile);
	    }

	    /// <summary>
	    /// Returns the data array, or an empty list when that key is absent.
	    /// </summary>
	    public static List<object> DeserializeScores(string response)
	    {
			Dictionary<string, object> scores = Json.Deserialize(response) as Dictionary<string, object>;
			object temp;
	        List<object> scoresList = new List<object>();
	        if (scores.TryGetValue("data", out temp))
	        {
	            scoresList = (List<object>)temp;
	        }

	        return scoresList;
	    }

	    /// <summary>
	    /// Invitable friends come first and app-using friends are appended after them; with neither
	    /// key the list is empty. When invitable_friends exists, the returned list is that parsed
	    /// data array itself, extended in place.
	    /// </summary>
	    public static List<object> DeserializeJSONFriends(string response)
	    {
			Dictionary<string, object> dict = Json.Deserialize(response) as Dictionary<string, object>;
	        object friendsH;
	        List<object> friendsList = new List<object>();
	        // Friends you can invite
            if (dict.TryGetValue("invitable_friends", out friendsH))
            {
                friendsList = (List<object>)((Dictionary<string, object>)friendsH)["data"];
            }

            // Friends using the app
            if (dict.TryGetValue("friends", out friendsH))
            {
                friendsList.AddRange((List<object>)((Dictionary<string, object>)friendsH)["data"]);
            }
	
	        return friendsList;
	    }

	    public static string DeserializePictureURLString(string response)
	    {
		    return DeserializePictureURLObject(Json.Deserialize(response));
	    }

	    /// <summary>
	    /// Expects an object shaped {"data":{"url":...}} and returns null when url is missing.
	    /// </summary>
	    public static string DeserializePictureURLObject(object pictureObj)
	    {
			Dictionary<string, object> picture = (Dictionary<string, object>)((Dictionary<string, object>)pictureObj)["data"];
	
	        object urlH = null;
	        if (picture.TryGetValue("url", out urlH))
	        {
	            return (string)urlH;
	        }
	
	        return null;
	    }

	    static void JavascriptLog(string msg)
	    {
	        UnityEngine.Application.ExternalCall("console.log", msg);
	    }
	    
	    /// <summary>
	    /// Both loggers also forward the message to the browser console through ExternalCall when
	    /// running as a Unity web player.
	    /// </summary>
	    public static void Log(string message) 
	    {
		UnityEngine.Debug.Log(message);
		
	        if (UnityEngine.Application.isWebPlayer)
	        {
	            JavascriptLog(message);
	        }
	    }

	    public static void LogError(string message) 
	    {
		UnityEngine.Debug.LogError(message);
		
	        if (UnityEngine.Application.isWebPlayer)
	        {
	            JavascriptLog(message);
	        }
	    }
	}
}
