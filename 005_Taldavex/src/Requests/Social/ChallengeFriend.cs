/* AUTO GENERATED. ANY CHANGES WILL BE OVERWRITTEN. */
using System;
using Taldavex;

namespace Taldavex.Requests.Social
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Taldavex:social-challengeFriend", "0.0.1")]
	static public class ChallengeFriend
	{
		static public Request<System.Collections.Generic.Dictionary<string, object>> HighscoreRequest(string userId, System.Collections.Generic.ICollection<string> friendIds, long score, string boardId)
		{
			string uri;
			System.Collections.Generic.Dictionary<string, object> bodyObject;
			uri = string.Join(string.Empty, new string[] { "/challenge/", Uri.EscapeDataString(userId), "/", Uri.EscapeDataString(boardId), "/", Uri.EscapeDataString(MiniJSON.Json.Serialize(score)) });
			bodyObject = new System.Collections.Generic.Dictionary<string, object>();
			bodyObject.Add("friendIds", friendIds);
			return new Request<System.Collections.Generic.Dictionary<string, object>>("PUT", uri, bodyObject, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendHighscoreRequest(IContext ctx, string userId, System.Collections.Generic.ICollection<string> friendIds, long score, string boardId)
		{
			var request = HighscoreRequest(userId, friendIds, score, boardId);
			request.Send(ctx);
			return request.P;
		}
		static public Request<System.Collections.Generic.Dictionary<string, object>> GetRangeByRankRequest(string userId, string boardId, long first, long last)
		{
			string uri;
			uri = string.Join(string.Empty, new string[] { "/challenge/", Uri.EscapeDataString(userId), "/", Uri.EscapeDataString(boardId), "/ranks/", Uri.EscapeDataString(MiniJSON.Json.Serialize(first)), "/", Uri.EscapeDataString(MiniJSON.Json.Serialize(last)) });
			return new Request<System.Collections.Generic.Dictionary<string, object>>("GET", uri, null, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendGetRangeByRankRequest(IContext ctx, string userId, string boardId, long first, long last)
		{
			var request = GetRangeByRankRequest(userId, boardId, first, last);
			request.Send(ctx);
			return request.P;
		}
		static public Request<System.Collections.Generic.Dictionary<string, object>> RemoveRequest(string userId, string boardId, System.Collections.Generic.ICollection<string> idsToRemove)
		{
			string uri;
			uri = string.Join(string.Empty, new string[] { "/challenge/", Uri.EscapeDataString(userId), "/", Uri.EscapeDataString(boardId), "/", Uri.EscapeDataString(MiniJSON.Json.Serialize(idsToRemove)) });
			return new Request<System.Collections.Generic.Dictionary<string, object>>("DELETE", uri, null, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendRemoveRequest(IContext ctx, string userId, string boardId, System.Collections.Generic.ICollection<string> idsToRemove)
		{
			var request = RemoveRequest(userId, boardId, idsToRemove);
			request.Send(ctx);
			return request.P;
		}
	}
}
