// Stand-in for UnityEngine.PlayerPrefs: a key/value store kept as JSON in <data root>/PlayerPrefs.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{

	public sealed partial class PlayerPrefs
	{
		static readonly object sLock = new object();
		static Dictionary<string, object> sValues = new Dictionary<string, object>();

		internal static string FilePath { get { return Path.Combine(EngineHost.DataRoot, "PlayerPrefs.json"); } }

		internal static void Load()
		{
			lock (sLock)
			{
				sValues = new Dictionary<string, object>();
				if (!File.Exists(FilePath)) return;
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
				{
					foreach (JsonProperty p in doc.RootElement.EnumerateObject())
					{
						// Each value is stored as {"t":"i|f|s","v":...}.
						string t = p.Value.GetProperty("t").GetString();
						JsonElement v = p.Value.GetProperty("v");
						if (t == "i") sValues[p.Name] = v.GetInt32();
						else if (t == "f") sValues[p.Name] = v.GetSingle();
						else sValues[p.Name] = v.GetString();
					}
				}
			}
		}

		/// <summary>
		/// Nothing reaches the file unless Save is called, and Load, run on every EngineHost.Reset,
		/// throws away unsaved changes. Unity also writes the store by itself when the application
		/// quits.
		/// </summary>
		public static void Save()
		{
			lock (sLock)
			{
				using (MemoryStream ms = new MemoryStream())
				{
					using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
					{
						w.WriteStartObject();
						foreach (KeyValuePair<string, object> kv in sValues)
						{
							w.WriteStartObject(kv.Key);
							if (kv.Value is int) { w.WriteString("t", "i"); w.WriteNumber("v", (int)kv.Value); }
							else if (kv.Value is float) { w.WriteString("t", "f"); w.WriteNumber("v", (float)kv.Value); }
							else { w.WriteString("t", "s"); w.WriteString("v", (string)kv.Value); }
							w.WriteEndObject();
						}
						w.WriteEndObject();
					}
					Directory.CreateDirectory(EngineHost.DataRoot);
					File.WriteAllBytes(FilePath, ms.ToArray());
				}
			}
		}

		static void Set(string key, object value) { lock (sLock) sValues[key] = value; }
		static bool TryGet(string key, out object value) { lock (sLock) return sValues.TryGetValue(key, out value); }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return TryGet(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { object v; return TryGet(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return TryGet(key, out v) && v is string ? (string)v : defaultValue; }
		public static bool HasKey(string key) { lock (sLock) return sValues.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (sLock) sValues.Remove(key); }
	}
}
