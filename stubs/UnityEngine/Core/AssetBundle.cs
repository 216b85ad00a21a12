// Stand-in for UnityEngine.AssetBundle, AssetBundleRequest, AssetBundleCreateRequest, Caching, TextAsset and Resources.
// A stand-in bundle is a plain text file listing asset names, one per line; loading a listed asset gives a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public partial class TextAsset : Object
	{
		byte[] mBytes;
		public TextAsset() { mBytes = new byte[0]; }
		public TextAsset(string text) { mBytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { mBytes = bytes ?? new byte[0]; }
		public string text { get { return Encoding.UTF8.GetString(mBytes); } }
		public byte[] bytes { get { return mBytes; } }
		public override string ToString() { return text; }
	}

	public sealed partial class AssetBundle : Object
	{
		readonly List<string> mNames = new List<string>();
		readonly Dictionary<string, string> mTexts = new Dictionary<string, string>();
		readonly Dictionary<string, Object> mLoaded = new Dictionary<string, Object>();
		bool mUnloaded;

		AssetBundle() { }

		/// <summary>
		/// Unlike Unity's binary bundle format, only UTF-8 text is accepted here: null data, bytes
		/// that are not valid UTF-8, or any NUL character give null.
		/// </summary>
		internal static AssetBundle FromBytes(byte[] data, string source)
		{
			if (data == null) return null;
			string text;
			try { text = new UTF8Encoding(false, true).GetString(data); }
			catch (ArgumentException) { return null; }
			if (text.IndexOf('\0') >= 0) return null;
			AssetBundle b = new AssetBundle();
			foreach (string line in text.Split('\n'))
			{
				// A line is an asset name, optionally followed by a tab and the text a TextAsset of that name holds.
				string l = line.TrimEnd('\r').TrimStart('\uFEFF');
				int tab = l.IndexOf('\t');
				string n = (tab >= 0 ? l.Substring(0, tab) : l).Trim();
				if (n.Length == 0 || b.mNames.Contains(n)) continue;
				b.mNames.Add(n);
				if (tab >= 0) b.mTexts[n] = l.Substring(tab + 1).Replace("\\n", "\n");
			}
			b.name = source != null ? Path.GetFileNameWithoutExtension(source) : "";
			return b;
		}

		public static AssetBundle CreateFromFile(string path) { return LoadFromFile(path); }
		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
			return FromBytes(File.ReadAllBytes(path), path);
		}

		public bool Contains(string name) { return !mUnloaded && Find(name) != null; }

		string Find(string name)
		{
			if (name == null) return null;
			foreach (string n in mNames)
				if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(n), name, StringComparison.OrdinalIgnoreCase)) return n;
			return null;
		}

		public Object Load(string name, Type type)
		{
			string n = mUnloaded ? null : Find(name);
			if (n == null) return null;
			string key = n + "|" + type.FullName;
			Object o;
			if (mLoaded.TryGetValue(key, out o) && o != null) return o;
			string text;
			mTexts.TryGetValue(n, out text);
			o = Runtime.MakePlaceholder(Path.GetFileNameWithoutExtension(n), type, text);
			if (o != null) mLoaded[key] = o;
			return o;
		}
		/// <summary>
		/// The asset is loaded before this returns, and only the request's isDone and asset wait
		/// for the next frame step, while Unity loads in the background.
		/// </summary>
		public AssetBundleRequest LoadAsync(string name, Type type) { return AssetBundleRequest.Make(Load(name, type)); }

		public void Unload(bool unloadAllLoadedObjects)
		{
			mUnloaded = true;
			if (unloadAllLoadedObjects)
				foreach (Object o in mLoaded.Values) if (o != null) Object.DestroyImmediate(o);
			mLoaded.Clear();
		}
	}

	public sealed partial class AssetBundleRequest : AsyncOperation
	{
		Object mAsset;
		internal static AssetBundleRequest Make(Object asset) { AssetBundleRequest r = new AssetBundleRequest(); r.mAsset = asset; r.CompleteNextFrame(null); return r; }
		public Object asset { get { return isDone ? mAsset : null; } }
	}

	public sealed partial class AssetBundleCreateRequest : AsyncOperation
	{
		AssetBundle mBundle;
		internal static AssetBundleCreateRequest Make(AssetBundle b) { AssetBundleCreateRequest r = new AssetBundleCreateRequest(); r.mBundle = b; r.CompleteNextFrame(null); return r; }
	}

	public sealed partial class Caching
	{
		static readonly object sLock = new object();
		static readonly Dictionary<string, int> sVersions = new Dictionary<string, int>();
		static readonly Dictionary<string, long> sSizes = new Dictionary<string, long>();

		internal static void Record(string url, int version, long size)
		{
			lock (sLock) { sVersions[url] = version; sSizes[url + "#" + version] = size; }
		}

		public static bool ready { get { return true; } }
		public static bool enabled { get; set; } = true;
		public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;
		public static long spaceOccupied { get { lock (sLock) { long s = 0; foreach (long v in sSizes.Values) s += v; return s; } } }
		public static long spaceFree { get { return Math.Max(0L, maximumAvailableDiskSpace - spaceOccupied); } }

		public static bool IsVersionCached(string url, int version)
		{
			lock (sLock) return sSizes.ContainsKey(url + "#" + version);
		}
		public static bool MarkAsUsed(string url, int version) { return IsVersionCached(url, version); }
		public static bool CleanCache() { lock (sLock) { sVersions.Clear(); sSizes.Clear(); } return true; }
	}

	public sealed partial class Resources
	{
		/// <summary>
		/// Unloads nothing, unlike Unity, which frees assets that are no longer referenced; the
		/// operation just completes on the next frame step.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.CompleteNextFrame(null); return op; }
	}
}
