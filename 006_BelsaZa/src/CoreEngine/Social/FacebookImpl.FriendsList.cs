using System;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;

using MiniJson;

namespace CoreEngine.Social
{
	public partial class FacebookImpl
	{
		/// <summary>
		/// Fills the list from a Graph reply one frame per section: the "data" array is added with
		/// FillListWithFriendsFromQuery, and a "paging.next" link is fetched the same way (without
		/// its host part) until the last page, when friendsListCallback gets an empty result.
		/// </summary>
		IEnumerator FriendsListIterativeCallback(IResult result, Dictionary<string, UserDetail> friendListToFill, Action<SocialResult> friendsListCallback)
		{
			Dictionary<string, object> reply = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
			string nextQuery = null;

			if (reply != null)
			{
				foreach (KeyValuePair<string, object> section in reply)
				{
					if (section.Key == "data")
					{
						FillListWithFriendsFromQuery(section, friendListToFill);
						yield return null;
					}
					else if (section.Key == "paging")
					{
						Dictionary<string, object> paging = section.Value as Dictionary<string, object>;
						object next;
						if (paging != null && paging.TryGetValue("next", out next) && next is string && ((string)next).Length > QueryNumberToRemove)
						{
							nextQuery = ((string)next).Substring(QueryNumberToRemove);
						}
					}
				}
			}

			if (nextQuery != null)
			{
				FB.API(nextQuery, HttpMethod.GET, (IGraphResult nextResult) => { FriendsListCallback(nextResult, ref friendListToFill, friendsListCallback); });
				yield break;
			}

			friendsListCallback(new SocialResult());
		}
	}
}
