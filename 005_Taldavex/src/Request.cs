/*
 * Describes one HTTP call and carries its outcome. The constructor puts data into a query string
 * for GET and DELETE or into a UTF-8 JSON body otherwise. Send hands the request once to the
 * context's WebHandler and runs the coroutine it returns. ParseResponse, ParseError and Fail
 * settle the shared Deferred, and RawResponse and Request<T>.P expose it wrapped in a Response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Taldavex.Functional;
using Taldavex.Promise;
using MiniJSON;

namespace Taldavex
{
	public class Request
	{
		/// <summary>
        /// Request Timeout in milliseconds (ms).
		/// </summary>
		public int Timeout { get; set; }

		/// <summary>
		/// Number of times to re-send the request on any errors.
		/// </summary>
		public int RetryCount { get; set; }

		private const int BufferSize = 32768; //32KB
		private readonly AtomicBoolean Sent = new AtomicBoolean (false);
		internal object State { get; set; }

		internal Stream Stream { get; set; }

		internal long Length { get; set; }

		internal bool IsDone { get; set; }

		private System.Collections.IEnumerator mCoroutine = null;

		/// <summary>
		/// Settled by ParseResponse, ParseError or Fail; RawResponse and the typed P both derive
		/// from it.
		/// </summary>
		protected readonly Deferred<Dictionary<string, object>> Deferred = new Deferred<Dictionary<string, object>>();
        internal Taldavex.IContext mContext = null;

		/// <summary>
        /// Request Path
		/// </summary>
		public readonly string Path;

        /// <summary>
        /// Request Method
        /// </summary>
		public readonly string Method;

        /// <summary>
        /// Request Data
        /// </summary>
		public readonly byte[] Data;
		public readonly string Query;

		public Request (string method, string path, Dictionary<string, object> data)
		{
			this.Timeout = 10000;
			this.Method = method;
			this.Path = path;
			this.RetryCount = 0;

			// With null or empty data both Query and Data stay null.
			if (data != null && data.Keys.Count > 0) {
				// use qs for GET and DELETE
				if (method == "GET" || method == "DELETE") {
					foreach (KeyValuePair<string, object> pair in data) {
						// Values are JSON-serialized and then URI-escaped, so a string "a" becomes
						// a="a" in the decoded query string. The key is URI-escaped as well.
						var param = Uri.EscapeDataString (pair.Key) + "=" + Uri.EscapeDataString (Json.Serialize (pair.Value));

						// The first parameter starts the query and later ones are appended with &,
						// so {"id":5,"name":"a"} gives id=5&name=%22a%22.
						if (this.Query != null && this.Query.Length > 1)
							this.Query += "&" + param;
						else
							this.Query = param;
					}
				} else {
					var payload = Json.Serialize (data);
					this.Data = Encoding.UTF8.GetBytes (payload);
				}
			}
		}

		public Request (string method, string path) : this (method, path, null)
		{

		}

		public void Send (IContext ctx)
		{
			// The Sent flag is set atomically, so only the first call on this request starts a
			// coroutine and repeated calls do nothing.
			if (!this.Sent.GetSet (true)) {
                this.mContext = ctx;
				this.mCoroutine = this.mContext.WebHandler.Send (this);
                ctx.Run (this.mCoroutine);
			}
		}

		internal void ParseResponse ()
		{
			// A missing stream, an empty body, or a body whose JSON is not an object all resolve
			// with an empty dictionary rather than rejecting.
			if (this.Stream == null) {
				this.Deferred.Resolve (new Dictionary<string, object> ());
				return;
			}

			var memoryStream = new MemoryStream ();
			var buffer = new byte[BufferSize];
			int read;
			// Copies the whole stream in BufferSize chunks until Read returns 0.
			while ((read = this.Stream.Read(buffer, 0, BufferSize)) > 0)
				memoryStream.Write (buffer, 0, read);
			if (memoryStream.Length <= 0) {
				this.Deferred.Resolve (new Dictionary<string, object> ());
				return;
			}

			var resp = Encoding.UTF8.GetString (memoryStream.ToArray ());
			var dict = Json.Deserialize (resp) as Dictionary<string, object> ?? new Dictionary<string, object> ();

			this.Deferred.Resolve (dict);
		}

		internal void ParseError (Exception ex)
		{
			try {
				// The promise always rejects with ex; a JSON-object error body only adds its
				// fields to ex.Data.
				if (this.Stream == null) {
					this.Deferred.Reject (ex);
					return;
				}

				var memoryStream = new MemoryStream ();
				var buffer = new byte[BufferSize];
				int read;
				while ((read = this.Stream.Read(buffer, 0, BufferSize)) > 0)
					memoryStream.Write (buffer, 0, read);
				if (memoryStream.Length <= 0) {
					this.Deferred.Reject(ex);
					return;
				}

				var resp = Encoding.UTF8.GetString (memoryStream.ToArray ());
				var dict = Json.Deserialize (resp) as Dictionary<string, object>;

				if (dict != null) {
					// Data.Add throws on a key already in ex.Data; the catch below swallows that
					// and any read error, keeping the fields copied so far.
					foreach (var kv in dict) {
						ex.Data.Add (kv.Key, kv.Value);
					}
				}
			} catch {
			}

			this.Deferred.Reject (ex);
		}

		public void Fail (Exception ex)
		{
			this.Deferred.Reject (ex);
		}

		public IPromise<Response<Dictionary<string, object>>> RawResponse ()
		{
			return this.Deferred.Finally (result => Exceptional<Response<Dictionary<string, object>>>.Value (new Response<Dictionary<string, object>> (this, result)));
		}

		/// <summary>
		/// Identity parser for a Request&lt;Dictionary&lt;string, object&gt;&gt; that keeps the raw
		/// response.
		/// </summary>
		public static readonly Func<Dictionary<string, object>, Dictionary<string, object>> DoNotParse =
			arg => arg;
	}

	public class Request<T> : Request
	{
		private readonly IPromise<Response<T>> PromiseWrapper;

		public Request (string method, string path, Dictionary<string, object> data, Func<Dictionary<string, object>, T> responseParser) : base (method, path, data)
		{
			// Frame 1 is the caller of this constructor, passed to Then along with the parser.
			var trace = new global::System.Diagnostics.StackFrame (1, true);
            // Built once here, so every read of P returns the same promise.
            this.PromiseWrapper = this.Deferred.Then(responseParser, trace).Finally(result => Exceptional<Response<T>>.Value (new Response<T> (this, result)));
		}

		public IPromise<Response<T>> P {
			get {
				return this.PromiseWrapper;
			}
		}
	}
}
