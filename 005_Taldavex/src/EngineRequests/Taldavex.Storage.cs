using System;
using System.Collections.Generic;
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
    [GeneratedCode("Taldavex:entity-storage", "0.0.1")]
    public static class Storage
    {
        public static Request<Dictionary<string, object>> GetEntitiesRequest( ICollection<string> entityIds, bool strip = false )
        {
            var url = String.Join("", new String[]{"/r/data/", Uri.EscapeDataString(MiniJSON.Json.Serialize(entityIds))});
            Dictionary<string, object> data = new Dictionary<string, object> {
                { "strip", strip },
            };
            return new Request<Dictionary<string, object>>(
                "GET",
                url,
                data,
                Request.DoNotParse
            );
        }

        public static IPromise<Response<Dictionary<string, object>>> SendGetEntitiesRequest( IContext ctx, ICollection<string> entityIds, bool strip = false )
        {
            var request = GetEntitiesRequest(entityIds, strip);
            request.Send(ctx);
            return request.P;
        }

        public static Request<Dictionary<string, object>> GetDiffRequest( Dictionary<string, object> versionsById )
        {
            var url = String.Join("", new String[]{"/r/diff/", Uri.EscapeDataString(MiniJSON.Json.Serialize(versionsById))});
            return new Request<Dictionary<string, object>>(
                "GET",
                url,
                null,
                Request.DoNotParse
            );
        }

        public static IPromise<Response<Dictionary<string, object>>> SendGetDiffRequest( IContext ctx, Dictionary<string, object> versionsById )
        {
            var request = GetDiffRequest(versionsById);
            request.Send(ctx);
            return request.P;
        }

        public static Request<TrySaveResponse> TrySaveRequest( Dictionary<string, object> entity )
        {
            var url = String.Join("", new String[]{"/r/data"});
            Dictionary<string, object> data = new Dictionary<string, object> {
                { "entity", entity },
            };
            return new Request<TrySaveResponse>(
                "POST",
                url,
                data,
                TrySaveResponse.ParseJson
            );
        }

        public static IPromise<Response<TrySaveResponse>> SendTrySaveRequest( IContext ctx, Dictionary<string, object> entity )
        {
            var request = TrySaveRequest(entity);
            request.Send(ctx);
            return request.P;
        }

        public static Request<ForceSaveResponse> ForceSaveRequest( Dictionary<string, object> entity )
        {
            var url = String.Join("", new String[]{"/r/data"});
            Dictionary<string, object> data = new Dictionary<string, object> {
                { "entity", entity },
            };
            return new Request<ForceSaveResponse>(
                "PUT",
                url,
                data,
                ForceSaveResponse.ParseJson
            );
        }

        public static IPromise<Response<ForceSaveResponse>> SendForceSaveRequest( IContext ctx, Dictionary<string, object> entity )
        {
            var request = ForceSaveRequest(entity);
            request.Send(ctx);
            return request.P;
        }

        public static Request<Dictionary<string, object>> RemoveRequest( string entityId )
        {
            var url = String.Join("", new String[]{"/r/data/", Uri.EscapeDataString(entityId)});
            return new Request<Dictionary<string, object>>(
                "DELETE",
                url,
                null,
                Request.DoNotParse
            );
        }

        public static IPromise<Response<Dictionary<string, object>>> SendRemoveRequest( IContext ctx, string entityId )
        {
            var request = RemoveRequest(entityId);
            request.Send(ctx);
            return request.P;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TrySaveResponse
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private bool _saved;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Dictionary<string, object> _entity;
            public bool Saved { get { return _saved; } set { _saved = value; } }
            public Dictionary<string, object> Entity { get { return _entity; } set { _entity = value; } }

            public static TrySaveResponse ParseJson(Dictionary<string, object> json)
            {
                var output = new TrySaveResponse();
                output.Saved = (bool)json["saved"];
                output.Entity = (Dictionary<string, object>)json["entity"];
                return output;
            }

            // This function should never be called (hence it is private), it is to ensure that
            // the AOT compiler compiles the types properly for Promise<T> used for network responses
            // its required because all platform (especially iOS) can only function properly out
            // of the box if everything is statically analyzable.
            private static void AOT_Fix() {
                Deferred<TrySaveResponse> deferred = null;
                Func<Exceptional<TrySaveResponse>, Exceptional<Response<TrySaveResponse>>> handler = null;
                deferred.Finally<Response<TrySaveResponse>>(handler);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ForceSaveResponse
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Dictionary<string, object> _entity;
            public Dictionary<string, object> Entity { get { return _entity; } set { _entity = value; } }

            public static ForceSaveResponse ParseJson(Dictionary<string, object> json)
            {
                var output = new ForceSaveResponse();
                output.Entity = (Dictionary<string, object>)json["entity"];
                return output;
            }

            // This function should never be called (hence it is private), it is to ensure that
            // the AOT compiler compiles the types properly for Promise<T> used for network responses
            // its required because all platform (especially iOS) can only function properly out
            // of the box if everything is statically analyzable.
            private static void AOT_Fix() {
                Deferred<ForceSaveResponse> deferred = null;
                Func<Exceptional<ForceSaveResponse>, Exceptional<Response<ForceSaveResponse>>> handler = null;
                deferred.Finally<Response<ForceSaveResponse>>(handler);
            }
        }
    }
}
