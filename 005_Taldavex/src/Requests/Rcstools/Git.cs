/* AUTO GENERATED. ANY CHANGES WILL BE OVERWRITTEN. */
using Taldavex;

namespace Taldavex.Requests.Rcstools
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Taldavex:rcstools-git", "0.0.1")]
	static public class Git
	{
		static public Request<System.Collections.Generic.Dictionary<string, object>> VersionRequest()
		{
			string uri;
			uri = string.Join(string.Empty, new string[] { "/r/git/version" });
			return new Request<System.Collections.Generic.Dictionary<string, object>>("GET", uri, null, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendVersionRequest(IContext ctx)
		{
			var request = VersionRequest();
			request.Send(ctx);
			return request.P;
		}
	}
}
