/* AUTO GENERATED. ANY CHANGES WILL BE OVERWRITTEN. */
using System;
using Taldavex;

namespace Taldavex.Requests.Social
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Taldavex:social-leaderboard", "0.0.1")]
	static public class Leaderboard
	{
		static public Request<System.Collections.Generic.Dictionary<string, object>> HighscoreRequest(string userId, System.Collections.Generic.ICollection<string> friendIds, long score, string boardId, bool reverse)
		{
			string uri;
			System.Collections.Generic.Dictionary<string, object> bodyObject;
			uri = string.Join(string.Empty, new string[] { "/leaderboard/", Uri.EscapeDataString(userId), "/", Uri.EscapeDataString(boardId), "/", Uri.EscapeDataString(MiniJSON.Json.Serialize(score)) });
			bodyObject = new System.Collections.Generic.Dictionary<string, object>();
			bodyObject.Add("friendIds", friendIds);
			bodyObject.Add("reverse", reverse);
			return new Request<System.Collections.Generic.Dictionary<string, object>>("PUT", uri, bodyObject, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendHighscoreRequest(IContext ctx, string userId, System.Collections.Generic.ICollection<string> friendIds, long score, string boardId, bool reverse)
		{
			var request = HighscoreRequest(userId, friendIds, score, boardId, reverse);
			request.Send(ctx);
			return request.P;
		}
		/// <summary>
		/// The batch form the game calls: one highscore request per entry of friendIds, score, boardId and reverse.
		/// </summary>
		static public Taldavex.Promise.IPromise SendHighscoreBatchRequest(IContext ctx, string userId, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> requests)
		{
			var promises = new System.Collections.Generic.List<Taldavex.Promise.IPromise>();
			foreach (var args in requests)
				promises.Add(SendHighscoreRequest(ctx, userId, (System.Collections.Generic.ICollection<string>)args["friendIds"], Convert.ToInt64(args["score"]), (string)args["boardId"], (bool)args["reverse"]));
			return Taldavex.Promise.Deferred<object>.When(promises.ToArray());
		}
		static public Request<GetRangeByRankResponse> GetRangeByRankRequest(string userId, string boardId, long first, long last, bool reverse)
		{
			string uri;
			System.Collections.Generic.Dictionary<string, object> bodyObject;
			uri = string.Join(string.Empty, new string[] { "/leaderboard/", Uri.EscapeDataString(userId), "/", Uri.EscapeDataString(boardId), "/ranks/", Uri.EscapeDataString(MiniJSON.Json.Serialize(first)), "/", Uri.EscapeDataString(MiniJSON.Json.Serialize(last)) });
			bodyObject = new System.Collections.Generic.Dictionary<string, object>();
			bodyObject.Add("reverse", reverse);
			return new Request<GetRangeByRankResponse>("GET", uri, bodyObject, GetRangeByRankResponse.ParseJson);
		}
		static public Taldavex.Promise.IPromise<Response<GetRangeByRankResponse>> SendGetRangeByRankRequest(IContext ctx, string userId, string boardId, long first, long last, bool reverse = false)
		{
			var request = GetRangeByRankRequest(userId, boardId, first, last, reverse);
			request.Send(ctx);
			return request.P;
		}
		static public Request<System.Collections.Generic.Dictionary<string, object>> GetRangeByScoreRequest(string userId, string boardId, long first, long last, bool reverse)
		{
			string uri;
			System.Collections.Generic.Dictionary<string, object> bodyObject;
			uri = string.Join(string.Empty, new string[] { "/leaderboard/", Uri.EscapeDataString(userId), "/", Uri.EscapeDataString(boardId), "/scores/", Uri.EscapeDataString(MiniJSON.Json.Serialize(first)), "/", Uri.EscapeDataString(MiniJSON.Json.Serialize(last)) });
			bodyObject = new System.Collections.Generic.Dictionary<string, object>();
			bodyObject.Add("reverse", reverse);
			return new Request<System.Collections.Generic.Dictionary<string, object>>("GET", uri, bodyObject, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendGetRangeByScoreRequest(IContext ctx, string userId, string boardId, long first, long last, bool reverse)
		{
			var request = GetRangeByScoreRequest(userId, boardId, first, last, reverse);
			request.Send(ctx);
			return request.P;
		}
		static public Request<System.Collections.Generic.Dictionary<string, object>> GetNearMultiRequest(string userId, System.Collections.Generic.ICollection<string> boardIds, bool reverse)
		{
			string uri;
			System.Collections.Generic.Dictionary<string, object> bodyObject;
			uri = string.Join(string.Empty, new string[] { "/leaderboard/", Uri.EscapeDataString(userId), "/near/", Uri.EscapeDataString(MiniJSON.Json.Serialize(boardIds)) });
			bodyObject = new System.Collections.Generic.Dictionary<string, object>();
			bodyObject.Add("reverse", reverse);
			return new Request<System.Collections.Generic.Dictionary<string, object>>("GET", uri, bodyObject, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendGetNearMultiRequest(IContext ctx, string userId, System.Collections.Generic.ICollection<string> boardIds, bool reverse = false)
		{
			var request = GetNearMultiRequest(userId, boardIds, reverse);
			request.Send(ctx);
			return request.P;
		}
		static public Request<GetNearResponse> GetNearRequest(string userId, string boardId, bool reverse)
		{
			string uri;
			System.Collections.Generic.Dictionary<string, object> bodyObject;
			uri = string.Join(string.Empty, new string[] { "/leaderboard/", Uri.EscapeDataString(userId), "/", Uri.EscapeDataString(boardId), "/near" });
			bodyObject = new System.Collections.Generic.Dictionary<string, object>();
			bodyObject.Add("reverse", reverse);
			return new Request<GetNearResponse>("GET", uri, bodyObject, GetNearResponse.ParseJson);
		}
		static public Taldavex.Promise.IPromise<Response<GetNearResponse>> SendGetNearRequest(IContext ctx, string userId, string boardId, bool reverse)
		{
			var request = GetNearRequest(userId, boardId, reverse);
			request.Send(ctx);
			return request.P;
		}
		static public Request<System.Collections.Generic.Dictionary<string, object>> RemoveRequest(string userId, string boardId, System.Collections.Generic.ICollection<string> idsToRemove)
		{
			string uri;
			uri = string.Join(string.Empty, new string[] { "/leaderboard/", Uri.EscapeDataString(userId), "/", Uri.EscapeDataString(boardId), "/", Uri.EscapeDataString(MiniJSON.Json.Serialize(idsToRemove)) });
			return new Request<System.Collections.Generic.Dictionary<string, object>>("DELETE", uri, null, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendRemoveRequest(IContext ctx, string userId, string boardId, System.Collections.Generic.ICollection<string> idsToRemove)
		{
			var request = RemoveRequest(userId, boardId, idsToRemove);
			request.Send(ctx);
			return request.P;
		}
		public struct GetRangeByRankResponse
		{
			public System.Collections.Generic.Dictionary<string, object> Data { get; set; }
			static public GetRangeByRankResponse ParseJson(System.Collections.Generic.Dictionary<string, object> json)
			{
				return new GetRangeByRankResponse {
					Data = (System.Collections.Generic.Dictionary<string, object>)json["data"]
				};
			}
			static void AOT_Fix()
			{
				Taldavex.Promise.Deferred<GetRangeByRankResponse> deferred = null;
				System.Func<Taldavex.Functional.Exceptional<GetRangeByRankResponse>, Taldavex.Functional.Exceptional<Response<GetRangeByRankResponse>>> map = null;
				deferred.Finally<Response<GetRangeByRankResponse>>(map);
			}
		}
		public struct GetNearResponse
		{
			public long Rank { get; set; }
			public long Score { get; set; }
			public string NearId { get; set; }
			public long NearRank { get; set; }
			public long NearScore { get; set; }
			static public GetNearResponse ParseJson(System.Collections.Generic.Dictionary<string, object> json)
			{
				return new GetNearResponse {
					Rank = (long)json["rank"],
					Score = (long)json["score"],
					NearId = (string)json["nearId"],
					NearRank = (long)json["nearRank"],
					NearScore = (long)json["nearScore"]
				};
			}
			static void AOT_Fix()
			{
				Taldavex.Promise.Deferred<GetNearResponse> deferred = null;
				System.Func<Taldavex.Functional.Exceptional<GetNearResponse>, Taldavex.Functional.Exceptional<Response<GetNearResponse>>> map = null;
				deferred.Finally<Response<GetNearResponse>>(map);
			}
		}
	}
}
