/*
 * Caches remote per-user resources, delivered as maps from UID to a property map, and serves typed
 * lookups through the scene singleton. Start runs SelfInit on each SwrveConfig, indexes the
 * configs by runtime type, and registers RetrieveDataImpl as SwrveWrapper's update callback.
 * Retrieval calls GetUserResources, which answers through onResult or onError. onResult stores the
 * data, groups entries by their "item_class" value, sets both flags, calls Init on each config and
 * raises DataReceived. onError sets only the initialized flag and raises DataError. Until data
 * arrives, the getters return null or the caller's default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using SimpleJSON;

using Taldavex.Promise;

using UnityEngine;

using CoreEngine;
using System.Diagnostics;

public class SwrveDataManager : PersistentSceneSingleton<SwrveDataManager>
{
		/// <summary>
		/// Static delegates, null-checked before each call. Subscribers are not removed here.
		/// </summary>
		public static Action DataReceived;
		public static Action DataError;

		/// <summary>
		/// Set by either callback, while mDataReceived is set only on success. Initialized but not
		/// received therefore means the last request failed.
		/// </summary>
		private bool mIsInitialized = false;
		private bool mDataReceived = false;
		/// <summary>
		/// Null until the first onResult and replaced wholesale by each later one.
		/// </summary>
		private Dictionary<string,Dictionary<string,string>> mSwrveDataByUID = null;
		/// <summary>
		/// Maps item_class to uid to property map. The inner maps are the same objects held in
		/// mSwrveDataByUID. Entries are added or overwritten per uid and never removed.
		/// </summary>
		private Dictionary< string,Dictionary< string, Dictionary<string,string> > > mSwrveDataByClass = new Dictionary< string,Dictionary< string, Dictionary<string,string> > > ();

		/// <summary>
		/// Holds one config per concrete type. Dictionary.Add throws if two list entries share a
		/// type.
		/// </summary>
		private Dictionary< Type, SwrveConfig> mConfigsDict = new Dictionary< Type, SwrveConfig>();

		public TextAsset dataOverride;

		public List<SwrveConfig> SwrveConfigs;

    public void Start()
    {
			foreach (SwrveConfig item in SceneSingleton<SwrveDataManager>.Instance.SwrveConfigs) {
				item.SelfInit ();
				
				// A duplicate config type throws here and stops the rest of Start.
				mConfigsDict.Add(item.GetType(), item);
			}
	
			// Every resources-updated notification from the wrapper now triggers a fresh
			// retrieval.
			SwrveWrapper.ResourcesUpdatedCallback = RetrieveDataImpl;
    }

		private IEnumerator CallOnReceivedLater()
		{
				yield return new WaitForSeconds(0.0f);
		
				UnityEngine.Debug.LogWarning ("Swrve override not implemented");
		}


		//---------------------------------------
		// PUBLIC API - STATIC
		//---------------------------------------

		public static T GetSwrveConfigs<T>() where T : SwrveConfig {
			// Lookup uses the exact runtime type, so asking for a base class of a registered
			// config throws. Before Start runs the dictionary is empty, so every call throws.
			if (!SceneSingleton<SwrveDataManager>.Instance.mConfigsDict.ContainsKey(typeof(T))) {
				throw new Exception("Invalid Swrve config requested (" + typeof(T).ToString() + ")");
			}
			
			return SceneSingleton<SwrveDataManager>.Instance.mConfigsDict[typeof(T)] as T;
		}

		public static bool UsesDataOverride
		{
				get
				{
						// Checks HasInstance first, so with no instance it reports false.
						if (!SceneSingleton<SwrveDataManager>.HasInstance) {
								return false;
						}

						return SceneSingleton<SwrveDataManager>.Instance.dataOverride != null;
						
				}
		}

		public static void RetrieveData()
		{
				SceneSingleton<SwrveDataManager>.Instance.RetrieveDataImpl ();
		}

		private void RetrieveDataImpl()
		{
				if (dataOverride == null) {
						SwrveWrapper.GetUserResources (onResult, onError);

				} else {
						StartCoroutine (CallOnReceivedLater ());
				}
		}

		public static bool IsInstanciated {
				get {
						return SceneSingleton<SwrveDataManager>.HasInstance;
				}
		}
		
		public static bool IsInitialized ()
		{
				if (SceneSingleton<SwrveDataManager>.Instance) {
						return SceneSingleton<SwrveDataManager>.Instance.mIsInitialized;
				}
		
				return false;
		}

		public static bool IsDataReceived ()
		{
				if (SceneSingleton<SwrveDataManager>.Instance) {
						return SceneSingleton<SwrveDataManager>.Instance.mDataReceived;
				}
				
				return false;
		}

		/// <summary>
		/// Example: an entry {"item_class":"weapon","uid":"a1"} lands in
		/// mSwrveDataByClass["weapon"]["a1"]. The inner key is the "uid" property, not the outer
		/// key, so every classed entry must carry "uid". Entries with a missing or empty item_class
		/// are kept only by UID.
		/// </summary>
		public void onResult(Dictionary<string,Dictionary<string,string>> data, string DD) {
			mSwrveDataByUID = data;

			foreach(KeyValuePair<string, Dictionary<string,string> > pairs in mSwrveDataByUID)
			{

				if(pairs.Value.ContainsKey("item_class") && pairs.Value["item_class"] != string.Empty)
				{
					string item_class = pairs.Value["item_class"];
					if(!mSwrveDataByClass.ContainsKey(item_class))
					{
						mSwrveDataByClass.Add(item_class, new Dictionary<string, Dictionary<string, string>>());
					}
					
					mSwrveDataByClass[item_class][pairs.Value["uid"]] = pairs.Value;
				}
			}
			
			// Flags are set before Init and DataReceived, so configs and listeners can already
			// query the data.
			mDataReceived = true;
			mIsInitialized = true;

			foreach (SwrveConfig item in SwrveConfigs) {
				item.Init();
			}

			if (DataReceived != null)
			{
					DataReceived ();
			}
		}

		public void onError(Exception e) {
				UnityEngine.Debug.LogError ("Error receiveing data from Swrve : " + e);
				mDataReceived = false;
				mIsInitialized = true;
				
				if (DataError != null)
				{
						DataError ();
				}
		}

		public static Dictionary<string,Dictionary<string,string>> GetResourcesByClass(string itemClass)
		{
			// Returns the live inner dictionary, not a copy, or null for an unknown class.
			if (!SceneSingleton<SwrveDataManager>.Instance.mDataReceived) {
				UnityEngine.Debug.LogWarning ("Data not received yet");
				return null;
			}
			
			if (SceneSingleton<SwrveDataManager>.Instance.mSwrveDataByClass.ContainsKey(itemClass))
			{
				return SceneSingleton<SwrveDataManager>.Instance.mSwrveDataByClass[itemClass];
			}
			
			return null;
		}

		// return value can be null
		public static Dictionary<string,string> GetResourcesByUID(string uid)
		{
			if (!SceneSingleton<SwrveDataManager>.Instance.mDataReceived) {
				UnityEngine.Debug.LogWarning ("Data not received yet");
				return null;
			}

			if (SceneSingleton<SwrveDataManager>.Instance.mSwrveDataByUID.ContainsKey(uid))
			{
				return SceneSingleton<SwrveDataManager>.Instance.mSwrveDataByUID[uid];
			}

			return null;
		}

		// Returns the property correspondng to the type or the defaultvalue if it was inexistant or not convertible
		public static string GetStringProperty(string resourceUID, string properyName, string defaultValue)
		{
			Dictionary<string, string> dic = GetResourcesByUID (resourceUID);

			if (dic != null && dic.ContainsKey (properyName))
			{
				return dic[properyName];
			}
		
			return defaultValue;
		}
	

		// Returns the property correspondng to the type or the defaultvalue if it was inexistant or not convertible
		public static bool GetBoolProperty(string resourceUID, string properyName, bool defaultValue)
		{
			Dictionary<string, string> dic = GetResourcesByUID (resourceUID);
		
			if (dic != null && dic.ContainsKey (properyName))
			{
				bool value = defaultValue;
	
				// bool.TryParse accepts "true" or "false" in any letter case; "1" or "yes" falls
				// back to the default.
				if (bool.TryParse(dic[properyName], out value))
				{
					return value;
				}
			
				return defaultValue;
			}
				
			return defaultValue;
		}
	
		// Returns the property correspondng to the type or the defaultvalue if it was inexistant or not convertible
		public static float GetFloatProperty(string resourceUID, string properyName, float defaultValue)
		{
			Dictionary<string, string> dic = GetResourcesByUID (resourceUID);
		
			if (dic != null && dic.ContainsKey (properyName))
			{
				float value = defaultValue;

				// Uses the invariant culture, like the array variant, so "1.5" parses the same
				// on every device locale.
				if (float.TryParse(dic[properyName], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				{
						return value;
				}

				return defaultValue;
			}
				
			return defaultValue;
		}

		// Returns the property correspondng to the type or the defaultvalue if it was inexistant or not convertible
		public static int GetIntProperty(string resourceUID, string properyName, int defaultValue)
		{
			Dictionary<string, string> dic = GetResourcesByUID (resourceUID);
		
			if (dic != null && dic.ContainsKey (properyName))
			{
				int value = defaultValue;

				// Uses the current culture with integer styles, so "1.5" or "1e3" returns the
				// default.
				if (int.TryParse(dic[properyName], out value))
				{
						return value;
				}

				return defaultValue;
			}
				
			return defaultValue;
		}

		// Returns the property correspondng to the type or the defaultvalue if it was inexistant or not convertible
		public static TEnum GetEnumProperty<TEnum>(string resourceUID, string properyName, TEnum defaultValue)
		{
			Dictionary<string, string> dic = GetResourcesByUID (resourceUID);
		
			if (dic != null && dic.ContainsKey (properyName))
			{
				string value = dic[properyName];

				// Enum.IsDefined with a string matches names only and is case-sensitive, so "2" or
				// a wrongly cased name returns the default.
				if (!string.IsNullOrEmpty(value) && Enum.IsDefined(typeof(TEnum), value))
				{
					return (TEnum)Enum.Parse(typeof(TEnum), value);
				}

				return defaultValue;
			}
				
			return defaultValue;
		}
	
		public static object GetProperty(string resourceUID, string propertyName, object defaultValue, Type valueType)
		{
			Dictionary<string, string> dic = GetResourcesByUID (resourceUID);
	
			if (dic != null && dic.ContainsKey (propertyName))
			{
				// The result is used only if it is non-null and an instance of valueType.
				// Otherwise the default is returned.
				object value = TypeUtils.Cast(dic[propertyName], valueType);

				if (value == null || !valueType.IsInstanceOfType(value))
				{
					return defaultValue;
				}

				return value;
			}
			
			return defaultValue;
		}

		// Returns the property correspondng to the type or the defaultvalue if it was inexistant or not convertible
		public static int[] GetIntArrayProperty(string resourceUID, string propertyName, int[] defaultValue)
		{
			Dictionary<string, string> dic = GetResourcesByUID (resourceUID);

			if (dic != null && dic.ContainsKey (propertyName))
			{
					// Example: "1, 2,3" gives [1,2,3] because int.TryParse allows surrounding
					// whitespace. "1,,3" or an empty value yields an unparsable piece, so the
					// whole default array is returned.
					string[] strs = dic[propertyName].Split(',');
				
					int[] ints = new int[strs.Length];
					for (int i = 0; i < strs.Length; i++)
					{
							int val;
							if (int.TryParse(strs[i], out val))
							{
									ints[i] = val;
							}
							else
							{
									return defaultValue;
							}
					}

					return ints;
			}
				
			return defaultValue;
		}

		// Returns the property correspondng to the type or the defaultvalue if it was inexistant or not convertible
		public static float[] GetFloatArrayProperty(string resourceUID, string propertyName, float[] defaultValue)
		{
			Dictionary<string, string> dic = GetResourcesByUID (resourceUID);

			if (dic != null && dic.ContainsKey (propertyName))
			{
					string[] strs = dic[propertyName].Split(',');
				
					float[] floats = new float[strs.Length];
					for (int i = 0; i < strs.Length; i++)
					{
							float val;
							// Invariant culture, as in GetFloatProperty: "0.5,1.5" gives [0.5,
							// 1.5] on any device locale. One bad piece returns the whole default.
							if (float.TryParse(strs[i], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
							{
									floats[i] = val;
							}
							else
							{
									return defaultValue;
							}
					}

					return floats;
			}
				
			return defaultValue;
		}
}
