/* AUTO GENERATED. ANY CHANGES WILL BE OVERWRITTEN. */
using System;
using Taldavex;

namespace Taldavex.Requests.Entity
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Taldavex:entity-storage", "0.0.1")]
	static public class Storage
	{
		static public Request<System.Collections.Generic.Dictionary<string, object>> GetEntitiesRequest(System.Collections.Generic.ICollection<string> entityIds, bool strip = false)
		{
			string uri;
			System.Collections.Generic.Dictionary<string, object> bodyObject;
			uri = string.Join(string.Empty, new string[] { "/r/data/", Uri.EscapeDataString(MiniJSON.Json.Serialize(entityIds)) });
			bodyObject = new System.Collections.Generic.Dictionary<string, object>();
			bodyObject.Add("strip", strip);
			return new Request<System.Collections.Generic.Dictionary<string, object>>("GET", uri, bodyObject, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendGetEntitiesRequest(IContext ctx, System.Collections.Generic.ICollection<string> entityIds, bool strip = false)
		{
			var request = GetEntitiesRequest(entityIds, strip);
			request.Send(ctx);
			return request.P;
		}
		static public Request<System.Collections.Generic.Dictionary<string, object>> GetDiffRequest(System.Collections.Generic.Dictionary<string, object> versionsById)
		{
			string uri;
			uri = string.Join(string.Empty, new string[] { "/r/diff/", Uri.EscapeDataString(MiniJSON.Json.Serialize(versionsById)) });
			return new Request<System.Collections.Generic.Dictionary<string, object>>("GET", uri, null, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendGetDiffRequest(IContext ctx, System.Collections.Generic.Dictionary<string, object> versionsById)
		{
			var request = GetDiffRequest(versionsById);
			request.Send(ctx);
			return request.P;
		}
		static public Request<TrySaveResponse> TrySaveRequest(System.Collections.Generic.Dictionary<string, object> entity)
		{
			string uri;
			System.Collections.Generic.Dictionary<string, object> bodyObject;
			uri = string.Join(string.Empty, new string[] { "/r/data" });
			bodyObject = new System.Collections.Generic.Dictionary<string, object>();
			bodyObject.Add("entity", entity);
			return new Request<TrySaveResponse>("POST", uri, bodyObject, TrySaveResponse.ParseJson);
		}
		static public Taldavex.Promise.IPromise<Response<TrySaveResponse>> SendTrySaveRequest(IContext ctx, System.Collections.Generic.Dictionary<string, object> entity)
		{
			var request = TrySaveRequest(entity);
			request.Send(ctx);
			return request.P;
		}
		// The forms the game calls add a number (always 1) that the save itself does not read.
		static public Taldavex.Promise.IPromise<Response<TrySaveResponse>> SendTrySaveRequest(IContext ctx, System.Collections.Generic.Dictionary<string, object> entity, long unused)
		{
			return SendTrySaveRequest(ctx, entity);
		}
		static public Taldavex.Promise.IPromise<Response<ForceSaveResponse>> SendForceSaveRequest(IContext ctx, System.Collections.Generic.Dictionary<string, object> entity, long unused)
		{
			return SendForceSaveRequest(ctx, entity);
		}
		static public Request<ForceSaveResponse> ForceSaveRequest(System.Collections.Generic.Dictionary<string, object> entity)
		{
			string uri;
			System.Collections.Generic.Dictionary<string, object> bodyObject;
			uri = string.Join(string.Empty, new string[] { "/r/data" });
			bodyObject = new System.Collections.Generic.Dictionary<string, object>();
			bodyObject.Add("entity", entity);
			return new Request<ForceSaveResponse>("PUT", uri, bodyObject, ForceSaveResponse.ParseJson);
		}
		static public Taldavex.Promise.IPromise<Response<ForceSaveResponse>> SendForceSaveRequest(IContext ctx, System.Collections.Generic.Dictionary<string, object> entity)
		{
			var request = ForceSaveRequest(entity);
			request.Send(ctx);
			return request.P;
		}
		static public Request<System.Collections.Generic.Dictionary<string, object>> RemoveRequest(string entityId)
		{
			string uri;
			uri = string.Join(string.Empty, new string[] { "/r/data/", Uri.EscapeDataString(entityId) });
			return new Request<System.Collections.Generic.Dictionary<string, object>>("DELETE", uri, null, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendRemoveRequest(IContext ctx, string entityId)
		{
			var request = RemoveRequest(entityId);
			request.Send(ctx);
			return request.P;
		}
		public struct TrySaveResponse
		{
			public bool Saved { get; set; }
			public System.Collections.Generic.Dictionary<string, object> Entity { get; set; }
			static public TrySaveResponse ParseJson(System.Collections.Generic.Dictionary<string, object> json)
			{
				return new TrySaveResponse {
					Saved = (bool)json["saved"],
					Entity = (System.Collections.Generic.Dictionary<string, object>)json["entity"]
				};
			}
			static void AOT_Fix()
			{
				Taldavex.Promise.Deferred<TrySaveResponse> deferred = null;
				System.Func<Taldavex.Functional.Exceptional<TrySaveResponse>, Taldavex.Functional.Exceptional<Response<TrySaveResponse>>> map = null;
				deferred.Finally<Response<TrySaveResponse>>(map);
			}
		}
		public struct ForceSaveResponse
		{
			public System.Collections.Generic.Dictionary<string, object> Entity { get; set; }
			static public ForceSaveResponse ParseJson(System.Collections.Generic.Dictionary<string, object> json)
			{
				return new ForceSaveResponse {
					Entity = (System.Collections.Generic.Dictionary<string, object>)json["entity"]
				};
			}
			static void AOT_Fix()
			{
				Taldavex.Promise.Deferred<ForceSaveResponse> deferred = null;
				System.Func<Taldavex.Functional.Exceptional<ForceSaveResponse>, Taldavex.Functional.Exceptional<Response<ForceSaveResponse>>> map = null;
				deferred.Finally<Response<ForceSaveResponse>>(map);
			}
		}
	}
}
