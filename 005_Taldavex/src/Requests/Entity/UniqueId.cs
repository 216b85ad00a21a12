/* AUTO GENERATED. ANY CHANGES WILL BE OVERWRITTEN. */
using System;
using Taldavex;

namespace Taldavex.Requests.Entity
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Taldavex:entity-uniqueId", "0.0.1")]
	static public class UniqueId
	{
		static public Request<AssociateIdResponse> AssociateIdRequest(string aliasOf)
		{
			string uri;
			uri = string.Join(string.Empty, new string[] { "/r/idgenerator/", Uri.EscapeDataString(aliasOf) });
			return new Request<AssociateIdResponse>("GET", uri, null, AssociateIdResponse.ParseJson);
		}
		static public Taldavex.Promise.IPromise<Response<AssociateIdResponse>> SendAssociateIdRequest(IContext ctx, string aliasOf)
		{
			var request = AssociateIdRequest(aliasOf);
			request.Send(ctx);
			return request.P;
		}
		public struct AssociateIdResponse
		{
			public string Id { get; set; }
			static public AssociateIdResponse ParseJson(System.Collections.Generic.Dictionary<string, object> json)
			{
				return new AssociateIdResponse {
					Id = (string)json["id"]
				};
			}
			static void AOT_Fix()
			{
				Taldavex.Promise.Deferred<AssociateIdResponse> deferred = null;
				System.Func<Taldavex.Functional.Exceptional<AssociateIdResponse>, Taldavex.Functional.Exceptional<Response<AssociateIdResponse>>> map = null;
				deferred.Finally<Response<AssociateIdResponse>>(map);
			}
		}
	}
}
