using System;
using System.Collections.Generic;
using UnityEngine;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Linq;
using Taldavex.Contexts;
using Taldavex.Promise;
using Taldavex.Functional;
using Taldavex.Networking;

namespace Taldavex.HardcodedNetworkServiceSample.Network
{
    [GeneratedCode("Taldavex:network-test", "0.0.1")]
    public static class Test
    {
        // This request was triggered by server macro ROUTE GET time /r/time *noauth*
        public static Request<TimeResponse> TimeRequest( Dictionary<string, object> data )
        {
            var url = String.Join("", new String[]{"/r/time"});
            return new Request<TimeResponse>(
                "GET",
                url,
                data,
                TimeResponse.ParseJson
            );
        }

        public static IPromise<Response<TimeResponse>> SendTimeRequest( IContext ctx, Dictionary<string, object> data )
        {
            var request = TimeRequest(data);
            request.Send(ctx);
            return request.P;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TimeResponse
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private DateTime _time;
            public DateTime Time { get { return _time; } set { _time = value; } }

            public static TimeResponse ParseJson(Dictionary<string, object> json)
            {
                var output = new TimeResponse();
                output.Time = DateTime.Parse((string)json["time"]);
                return output;
            }

            // This function should never be called (hence it is private), it is to ensure that
            // the AOT compiler compiles the types properly for Promise<T> used for network responses
            // its required because all platform (especially iOS) can only function properly out
            // of the box if everything is statically analyzable.
            private static void AOT_Fix() {
                Deferred<TimeResponse> deferred = null;
                Func<Exceptional<TimeResponse>, Exceptional<Response<TimeResponse>>> handler = null;
                deferred.Finally<Response<TimeResponse>>(handler);
            }
        }

        // This request was triggered by server macro ROUTE POST echo /r/echo *noauth*
        public static Request<Dictionary<string, object>> EchoRequest( Dictionary<string, object> data )
        {
            var url = String.Join("", new String[]{"/r/echo"});
            return new Request<Dictionary<string, object>>(
                "POST",
                url,
                data,
                Request.DoNotParse
            );
        }

        public static IPromise<Response<Dictionary<string, object>>> SendEchoRequest( IContext ctx, Dictionary<string, object> data )
        {
            var request = EchoRequest(data);
            request.Send(ctx);
            return request.P;
        }
        // This request was triggered by server macro ROUTE POST test-msg /r/{user-id}/notify/{target-user-id} *noauth*
        public static Request<Dictionary<string, object>> MsgRequest( string userId, string targetUserId, string text )
        {
            var url = String.Join("", new String[]{"/r/", Uri.EscapeDataString(userId), "/notify/", Uri.EscapeDataString(targetUserId)});
            Dictionary<string, object> data = new Dictionary<string, object> {
                { "text", text },
            };
            return new Request<Dictionary<string, object>>(
                "POST",
                url,
                data,
                Request.DoNotParse
            );
        }

        public static IPromise<Response<Dictionary<string, object>>> SendMsgRequest( IContext ctx, string userId, string targetUserId, string text )
        {
            var request = MsgRequest(userId, targetUserId, text);
            request.Send(ctx);
            return request.P;
        }
        // This request was triggered by server macro ROUTE GET session /r/session 
        public static Request<ShowSessionResponse> ShowSessionRequest(  )
        {
            var url = String.Join("", new String[]{"/r/session"});
            return new Request<ShowSessionResponse>(
                "GET",
                url,
                null,
                ShowSessionResponse.ParseJson
            );
        }

        public static IPromise<Response<ShowSessionResponse>> SendShowSessionRequest( IContext ctx)
        {
            var request = ShowSessionRequest();
            request.Send(ctx);
            return request.P;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ShowSessionResponse
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private String _session;
            public String Session { get { return _session; } set { _session = value; } }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private int _ttl;
            public int Ttl { get { return _ttl; } set { _ttl = value; } }

            public static ShowSessionResponse ParseJson(Dictionary<string, object> json)
            {
                var output = new ShowSessionResponse();
                output.Session = (String)json["session"];
                output.Ttl = Convert.ToInt32(json["ttl"]);
                return output;
            }

            // This function should never be called (hence it is private), it is to ensure that
            // the AOT compiler compiles the types properly for Promise<T> used for network responses
            // its required because all platform (especially iOS) can only function properly out
            // of the box if everything is statically analyzable.
            private static void AOT_Fix() {
                Deferred<ShowSessionResponse> deferred = null;
                Func<Exceptional<ShowSessionResponse>, Exceptional<Response<ShowSessionResponse>>> handler = null;
                deferred.Finally<Response<ShowSessionResponse>>(handler);
            }
        }

        // This request was triggered by server macro ROUTE GET config /r/config 
        public static Request<Dictionary<string, object>> ShowConfigRequest(  )
        {
            var url = String.Join("", new String[]{"/r/config"});
            return new Request<Dictionary<string, object>>(
                "GET",
                url,
                null,
                Request.DoNotParse
            );
        }

        public static IPromise<Response<Dictionary<string, object>>> SendShowConfigRequest( IContext ctx)
        {
            var request = ShowConfigRequest();
            request.Send(ctx);
            return request.P;
        }
    }
}
