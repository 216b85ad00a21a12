// Stand-in for UnityEngine.WWW and WWWForm: HTTP over HttpClient and file:// reads, polled through isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed partial class WWW : IDisposable
	{
		static readonly HttpClient sClient = new HttpClient();
		static int sPending;
		internal static bool AnyPending { get { return Volatile.Read(ref sPending) > 0; } }

		readonly object mLock = new object();
		readonly string mUrl;
		volatile bool mDone;
		readonly int mReadyFrame;
		string mError;
		byte[] mBytes = new byte[0];
		Dictionary<string, string> mResponseHeaders = new Dictionary<string, string>();
		float mProgress;
		readonly CancellationTokenSource mCancel = new CancellationTokenSource();
		Texture2D mTexture;
		AssetBundle mAssetBundle;
		readonly int mCacheVersion;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, -1) { }
		WWW(string url, byte[] postData, Dictionary<string, string> headers, int cacheVersion)
		{
			mUrl = url;
			mCacheVersion = cacheVersion;
			// as in Unity, a request is never seen done before the next frame
			mReadyFrame = Runtime.sInFrame ? Time.frameCount : Time.frameCount - 1;
			Interlocked.Increment(ref sPending);
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) ReadFile(url);
			else Task.Run(() => Fetch(url, postData, headers));
		}

		void ReadFile(string url)
		{
			try
			{
				string path = Uri.UnescapeDataString(url.Substring(7));
				if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
				if (File.Exists(path)) mBytes = File.ReadAllBytes(path);
				else mError = "Couldn't open file " + path;
			}
			catch (Exception e) { mError = e.Message; }
			Finish();
		}

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage rq = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
				if (postData != null) rq.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
						if (!rq.Headers.TryAddWithoutValidation(h.Key, h.Value) && rq.Content != null)
						{
							rq.Content.Headers.Remove(h.Key);
							rq.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
				if (postData != null && rq.Content.Headers.ContentType == null)
					rq.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				using (HttpResponseMessage resp = await sClient.SendAsync(rq, mCancel.Token).ConfigureAwait(false))
				{
					Dictionary<string, string> rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					rh["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					lock (mLock)
					{
						mResponseHeaders = rh;
						mBytes = body;
						if (!resp.IsSuccessStatusCode) mError = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				lock (mLock) mError = mCancel.IsCancellationRequested ? "Aborted" : (e.InnerException != null ? e.InnerException.Message : e.Message);
			}
			Finish();
		}

		void Finish()
		{
			if (mCacheVersion >= 0 && mError == null) Caching.Record(mUrl, mCacheVersion, mBytes.Length);
			mProgress = 1f;
			mDone = true;
			Interlocked.Decrement(ref sPending);
		}

		public string url { get { return mUrl; } }
		bool Done { get { return mDone && Time.frameCount > mReadyFrame; } }
		public bool isDone { get { return Done; } }
		public float progress { get { return Done ? 1f : mProgress; } }
		public string error { get { lock (mLock) return Done ? mError : null; } }
		public byte[] bytes { get { lock (mLock) return Done ? mBytes : new byte[0]; } }
		public int size { get { return bytes.Length; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
				return Encoding.UTF8.GetString(b);
			}
		}
		public Dictionary<string, string> responseHeaders { get { lock (mLock) return Done ? mResponseHeaders : new Dictionary<string, string>(); } }

		public Texture2D texture
		{
			get
			{
				if (!Done) return new Texture2D(2, 2);
				if (mTexture == null) { mTexture = new Texture2D(2, 2); mTexture.LoadImage(bytes); }
				return mTexture;
			}
		}
		public void LoadImageIntoTexture(Texture2D tex) { if (tex != null && Done) tex.LoadImage(bytes); }

		public AssetBundle assetBundle
		{
			get
			{
				if (!Done || !string.IsNullOrEmpty(mError)) return null;
				if (mAssetBundle == null)
				{
					mAssetBundle = AssetBundle.FromBytes(bytes, mUrl);
					if (mAssetBundle == null) Debug.LogError("The asset bundle '" + mUrl + "' can't be loaded because it is not a valid asset bundle.");
				}
				return mAssetBundle;
			}
		}

		public void Dispose() { if (!mDone) mCancel.Cancel(); }

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(((int)b).ToString("x2"));
			}
			return sb.ToString();
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return LoadFromCacheOrDownload(url, version, 0u); }
		/// <summary>
		/// This stub always starts a new request and ignores crc; it only records the version once
		/// the download succeeds. Unity's LoadFromCacheOrDownload instead loads the bundle from the
		/// cache when that version is already cached, and with a nonzero crc it checks the data and
		/// fails on a mismatch.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			return new WWW(url, null, null, version);
		}
	}

	public sealed partial class WWWForm
	{
		readonly List<string> mNames = new List<string>(), mValues = new List<string>();

		public void AddField(string fieldName, string value) { mNames.Add(fieldName); mValues.Add(value ?? ""); }

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream ms = new MemoryStream();
				for (int i = 0; i < mNames.Count; i++)
				{
					string part = (i > 0 ? "&" : "") + WWW.EscapeURL(mNames[i]) + "=" + WWW.EscapeURL(mValues[i]);
					byte[] b = Encoding.UTF8.GetBytes(part);
					ms.Write(b, 0, b.Length);
				}
				return ms.ToArray();
			}
		}
	}
}
