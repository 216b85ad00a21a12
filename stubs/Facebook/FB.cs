// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB, AccessToken, result types): a sign-in service that is never logged in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	/// <summary>
	/// Init answers at once with the SDK initialized. Nobody is ever logged in: a log-in answers
	/// cancelled, and every request that needs a user answers the error "not logged in".
	/// Callbacks run before the call returns.
	/// </summary>
	public static class FB
	{
		public const string NotLoggedInError = "not logged in";

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return false; } }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Answer(callback, FacebookResult.Cancel());
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Answer(callback, FacebookResult.Cancel());
		}

		public static void LogOut()
		{
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Answer(callback, FacebookResult.Fail(NotLoggedInError));
		}

		public static void AppRequest(
			string message,
			IEnumerable<string> to = null,
			IEnumerable<object> filters = null,
			IEnumerable<string> excludeIds = null,
			int? maxRecipients = null,
			string data = "",
			string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			Answer(callback, FacebookResult.Fail(NotLoggedInError));
		}

		public static void FeedShare(
			string toId = "",
			Uri link = null,
			string linkName = "",
			string linkCaption = "",
			string linkDescription = "",
			Uri picture = null,
			string mediaSource = "",
			FacebookDelegate<IShareResult> callback = null)
		{
			Answer(callback, FacebookResult.Fail(NotLoggedInError));
		}

		static void Answer<T>(FacebookDelegate<T> callback, FacebookResult result) where T : IResult
		{
			if (callback != null)
			{
				callback((T)(object)result);
			}
		}
	}

	/// <summary>
	/// The token of the logged-in user; there is none.
	/// </summary>
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; private set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
	}

	public interface IAppInviteResult : IResult
	{
	}

	public interface IFacebook
	{
	}

	public interface IFacebookCallbackHandler
	{
	}

	/// <summary>
	/// One answer of the stand-in, usable as each result kind the callers ask for.
	/// </summary>
	internal class FacebookResult : ILoginResult, IGraphResult, IAppRequestResult, IShareResult, IAppInviteResult
	{
		FacebookResult(string error, bool cancelled)
		{
			Error = error;
			Cancelled = cancelled;
			ResultDictionary = new Dictionary<string, object>();
			if (error != null)
			{
				ResultDictionary["error"] = error;
			}
			if (cancelled)
			{
				ResultDictionary["cancelled"] = true;
			}
			RawResult = MiniJSON.Json.Serialize(ResultDictionary);
		}

		internal static FacebookResult Cancel() { return new FacebookResult(null, true); }
		internal static FacebookResult Fail(string error) { return new FacebookResult(error, false); }

		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; private set; }

		public AccessToken AccessToken { get { return null; } }
		public IList<object> ResultList { get { return null; } }
		public Texture2D Texture { get { return null; } }
		public string RequestID { get { return null; } }
		public IEnumerable<string> To { get { return null; } }
		public string PostId { get { return null; } }
	}
}
