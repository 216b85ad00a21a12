/* AUTO GENERATED. ANY CHANGES WILL BE OVERWRITTEN. */
using System;
using Taldavex;

namespace Taldavex.Requests.Entity
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Taldavex:entity-performanceProfiler", "0.0.1")]
	static public class PerformanceProfiler
	{
		static public Request<System.Collections.Generic.Dictionary<string, object>> LogLoadingTimeRequest(string userId, string loadingTime)
		{
			string uri;
			uri = string.Join(string.Empty, new string[] { "/r/log/", Uri.EscapeDataString(userId), "/", Uri.EscapeDataString(loadingTime) });
			return new Request<System.Collections.Generic.Dictionary<string, object>>("PUT", uri, null, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendLogLoadingTimeRequest(IContext ctx, string userId, string loadingTime)
		{
			var request = LogLoadingTimeRequest(userId, loadingTime);
			request.Send(ctx);
			return request.P;
		}
		static public Request<GetAllLoadingTimeResponse> GetAllLoadingTimeRequest()
		{
			string uri;
			uri = string.Join(string.Empty, new string[] { "/r/log" });
			return new Request<GetAllLoadingTimeResponse>("GET", uri, null, GetAllLoadingTimeResponse.ParseJson);
		}
		static public Taldavex.Promise.IPromise<Response<GetAllLoadingTimeResponse>> SendGetAllLoadingTimeRequest(IContext ctx)
		{
			var request = GetAllLoadingTimeRequest();
			request.Send(ctx);
			return request.P;
		}
		static public Request<GetLoadingTimeByTagResponse> GetLoadingTimeByTagRequest(System.Collections.Generic.ICollection<string> tags)
		{
			string uri;
			uri = string.Join(string.Empty, new string[] { "/r/", Uri.EscapeDataString(MiniJSON.Json.Serialize(tags)), "/log" });
			return new Request<GetLoadingTimeByTagResponse>("GET", uri, null, GetLoadingTimeByTagResponse.ParseJson);
		}
		static public Taldavex.Promise.IPromise<Response<GetLoadingTimeByTagResponse>> SendGetLoadingTimeByTagRequest(IContext ctx, System.Collections.Generic.ICollection<string> tags)
		{
			var request = GetLoadingTimeByTagRequest(tags);
			request.Send(ctx);
			return request.P;
		}
		public struct GetAllLoadingTimeResponse
		{
			public string Log { get; set; }
			static public GetAllLoadingTimeResponse ParseJson(System.Collections.Generic.Dictionary<string, object> json)
			{
				return new GetAllLoadingTimeResponse {
					Log = (string)json["log"]
				};
			}
			static void AOT_Fix()
			{
				Taldavex.Promise.Deferred<GetAllLoadingTimeResponse> deferred = null;
				System.Func<Taldavex.Functional.Exceptional<GetAllLoadingTimeResponse>, Taldavex.Functional.Exceptional<Response<GetAllLoadingTimeResponse>>> map = null;
				deferred.Finally<Response<GetAllLoadingTimeResponse>>(map);
			}
		}
		public struct GetLoadingTimeByTagResponse
		{
			public string Log { get; set; }
			static public GetLoadingTimeByTagResponse ParseJson(System.Collections.Generic.Dictionary<string, object> json)
			{
				return new GetLoadingTimeByTagResponse {
					Log = (string)json["log"]
				};
			}
			static void AOT_Fix()
			{
				Taldavex.Promise.Deferred<GetLoadingTimeByTagResponse> deferred = null;
				System.Func<Taldavex.Functional.Exceptional<GetLoadingTimeByTagResponse>, Taldavex.Functional.Exceptional<Response<GetLoadingTimeByTagResponse>>> map = null;
				deferred.Finally<Response<GetLoadingTimeByTagResponse>>(map);
			}
		}
	}
}
