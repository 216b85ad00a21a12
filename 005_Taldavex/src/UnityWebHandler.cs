/*
 * Sends each Request to one fixed host through Unity's WWW and reports the outcome on the Request
 * itself. The constructor fixes scheme, host and port in a shared UriBuilder, adds apiKey and
 * clientVersion headers, and changes process-wide thread pool, connection and certificate
 * settings. Send is a coroutine that polls the WWW once per frame, then fills IsDone, Stream and
 * Length before calling ParseError or ParseResponse.
 */
using System.Net;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using UnityEngine;

namespace Taldavex {
  /// <summary>
  /// Unity Web handler.
  /// <summary>
  public class UnityWebHandler : WebHandler {
    private static RemoteCertificateValidationCallback mValidationCallback;

    private System.UriBuilder mUriBuilder = new System.UriBuilder();

    public readonly WebHeaderCollection Headers = new WebHeaderCollection();

    public UnityWebHandler(
      string host,
      int port,
      bool secure = false,
      bool anyCertificate = true,
      string apiKey = "YOUR_API_KEY",
      string version = "unknownVersion") {
      Headers.Add("apiKey", apiKey);
      Headers.Add("clientVersion", version);

      mUriBuilder.Scheme = secure ? "https" : "http";
      mUriBuilder.Host = host;
      mUriBuilder.Port = port;

      ThreadPool.SetMinThreads(100, 4);
      ServicePointManager.DefaultConnectionLimit = 100;

      if (anyCertificate) {
        // This replaces the callback for the whole process; it accepts a certificate only when
        // sslPolicyErrors is None.
        ServicePointManager.ServerCertificateValidationCallback = 
          (s, certificate, chain, sslPolicyErrors) => {
            return sslPolicyErrors == SslPolicyErrors.None;
          };
      }
    }

    /// <summary>
    /// Sends the coroutine request to the web server.
    /// </summary>
    /// <param name="rq">A request to be answered by the web server.</param>
    public override IEnumerator Send(Request rq) {
      /* Log. */
      rq.mContext.Logger.Debug("Sending Request: " + rq.Path);

      /* Initialize Path. */
      mUriBuilder.Path = rq.Path;
      mUriBuilder.Query = rq.Query;

      // The Uri is read before the first yield, so a later Send that resets Path and Query cannot
      // change this request.
      var uri = mUriBuilder.Uri;
      var hasData = rq.Data != null && rq.Data.Length > 0;

      /* Initialize a generic dictionary type of string. */
      var headerDictionary = new Dictionary<string, string>();
      /* Initializing the Request Parameters. */
      if (hasData) {
        headerDictionary.Add("Content-Length", rq.Data.Length.ToString());
        headerDictionary.Add("Content-Type", "application/json");
      }
      headerDictionary.Add("X-HTTP-Method-Override", rq.Method);
      /* Initialization of the Request Header. */
      foreach (var header in Headers.AllKeys) {
        var value = Headers[header];
        // Dictionary.Add throws if a key from Headers is already present, such as Content-Type
        // added above.
        headerDictionary.Add(header, value);
      }
      var www = new WWW(uri.AbsoluteUri, rq.Data, headerDictionary);
      
      rq.State = www;
      var time = System.DateTime.Now;
      while (!www.isDone) {
        // Only paths containing "receipt" stop waiting, after 10000 ms; all others wait until the
        // WWW finishes.
        if (System.DateTime.Now.Subtract(time).TotalMilliseconds > 10000 && rq.Path.Contains("receipt"))
          break;
        yield return null;
      }
      rq.IsDone = true;

      if (www.bytes != null) {
        rq.Stream = new System.IO.MemoryStream(www.bytes);
        rq.Length = www.bytes.Length;
      }
      // A non-empty error wins; an unfinished receipt request without error text is reported as
      // "Server down".
      if (!string.IsNullOrEmpty(www.error))
        rq.ParseError(new System.Exception(www.error));
      else if (!www.isDone)
        rq.ParseError(new System.Exception("Server down"));
      else
        rq.ParseResponse();
    }
  }
}
