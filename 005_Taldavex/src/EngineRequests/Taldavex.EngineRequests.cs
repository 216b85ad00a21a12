using System;
using System.Collections.Generic;
using UnityEngine;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Linq;
using Taldavex.Contexts;
using Taldavex.Functional;
using Taldavex.Promise;
using Taldavex.Networking;

namespace Taldavex.EngineRequests
{
    [GeneratedCode("Taldavex:entity-alias", "0.0.1")]
    public static class Alias
    {
        public static Request<Dictionary<string, object>> AddAliasRequest( string group, string alias, string aliasOf )
        {
            var url = String.Join("", new String[]{"/r/alias/", Uri.EscapeDataString(group), "/", Uri.EscapeDataString(alias), "/", Uri.EscapeDataString(aliasOf)});
            return new Request<Dictionary<string, object>>(
                "PUT",
                url,
                null,
                Request.DoNotParse
            );
        }

        public static IPromise<Response<Dictionary<string, object>>> SendAddAliasRequest( IContext ctx, string group, string alias, string aliasOf )
        {
            var request = AddAliasRequest(group, alias, aliasOf);
            request.Send(ctx);
            return request.P;
        }

        public static Request<Dictionary<string, object>> RemoveAliasRequest( string group, string alias )
        {
            var url = String.Join("", new String[]{"/r/alias/", Uri.EscapeDataString(group), "/", Uri.EscapeDataString(alias)});
            return new Request<Dictionary<string, object>>(
                "DELETE",
                url,
                null,
                Request.DoNotParse
            );
        }

        public static IPromise<Response<Dictionary<string, object>>> SendRemoveAliasRequest( IContext ctx, string group, string alias )
        {
            var request = RemoveAliasRequest(group, alias);
            request.Send(ctx);
            return request.P;
        }

        public static Request<GetAliasesResponse> GetAliasesRequest( string group, ICollection<string> aliases )
        {
            var url = String.Join("", new String[]{"/r/alias/", Uri.EscapeDataString(group), "/", Uri.EscapeDataString(MiniJSON.Json.Serialize(aliases))});
            return new Request<GetAliasesResponse>(
                "GET",
                url,
                null,
                GetAliasesResponse.ParseJson
            );
        }

        public static IPromise<Response<GetAliasesResponse>> SendGetAliasesRequest( IContext ctx, string group, ICollection<string> aliases )
        {
            var request = GetAliasesRequest(group, aliases);
            request.Send(ctx);
            return request.P;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct GetAliasesResponse
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Dictionary<string, object> _aliases;
            public Dictionary<string, object> Aliases { get { return _aliases; } set { _aliases = value; } }

            public static GetAliasesResponse ParseJson(Dictionary<string, object> json)
            {
                var output = new GetAliasesResponse();
                output.Aliases = (Dictionary<string, object>)json["aliases"];
                return output;
            }
        }
    }
}
