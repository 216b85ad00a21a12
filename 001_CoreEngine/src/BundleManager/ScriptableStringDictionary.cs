/*
 * String-to-string dictionary asset. All reads and writes go to an in-memory Dictionary, while a
 * parallel list of key/value entries is what Unity serializes. OnBeforeSerialize copies the
 * dictionary into the list, and OnEnable and OnAfterDeserialize rebuild the dictionary from the
 * list. A change on either side therefore shows on the other only at the next serialization step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CoreEngine.BundleManager
{

    public class ScriptableStringDictionary : ScriptableObject, IEnumerable, IDictionary<string, string>, ISerializationCallbackReceiver {
		private readonly IDictionary<string, string> mContent = new Dictionary<string, string>();

		#region Inspector fields

		[Serializable]
		internal struct KVPairEntry {
			public string mKey;
			public string mValue;
		}

		[SerializeField]
		internal List<KVPairEntry> mEntries = new List<KVPairEntry>();
		#endregion

		#region IEnumerable implementation

		/// <summary>
		/// Non-generic enumeration also yields KeyValuePair&lt;string, string&gt; items.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() {
			return mContent.GetEnumerator();
		}

		#endregion

		#region IDictionary<string,string> implementation

		public void Add(string key, string value) {
			mContent.Add(key, value);
		}

		public bool ContainsKey(string key) {
			return mContent.ContainsKey(key);
		}

		public bool Remove(string key) {
			return mContent.Remove(key);
		}

		public bool TryGetValue(string key, out string value) {
			return mContent.TryGetValue(key, out value);
		}

		public string this[string index] {
			get {
				return mContent[index];
			}

			set {
				mContent[index] = value;
			}
		}

		public ICollection<string> Keys {
			get {
				return mContent.Keys;
			}
		}

		public ICollection<string> Values {
			get {
				return mContent.Values;
			}
		}

		#endregion
		#region ICollection<KeyValuePair<string,string>> implementation

		public void Add(KeyValuePair<string, string> item) {
			mContent.Add(item);
		}

		public void Clear() {
			mContent.Clear();
		}

		public bool Contains(KeyValuePair<string, string> item) {
			return mContent.Contains(item);
		}

		public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex) {
			mContent.CopyTo(array, arrayIndex);
		}

		public bool Remove(KeyValuePair<string, string> item) {
			return mContent.Remove(item);
		}

		public int Count {
			get {
				return mContent.Count;
			}
		}

		public bool IsReadOnly {
			get {
				return mContent.IsReadOnly;
			}
		}

		#endregion

		#region IEnumerable<KeyValuePair<string,string>> implementation

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() {
			return mContent.GetEnumerator();
		}

		#endregion

		#region ScriptableObject implementation

		public void OnEnable() {
			LoadFromSerialized();
		}

		public void OnBeforeSerialize() {
			// Clearing first makes the list an exact copy, so keys removed from mContent lose
			// their entries.
			mEntries.Clear();
			foreach(KeyValuePair<string, string> kvp in mContent) {
				mEntries.Add(new KVPairEntry { mKey = kvp.Key, mValue = kvp.Value });
			}
		}

		public void OnAfterDeserialize() {
			LoadFromSerialized();
		}

		public void LoadFromSerialized() {
			mContent.Clear();
			foreach(KVPairEntry entry in mEntries) {
				// The indexer is used, so a key repeated in the list keeps its last value instead
				// of throwing.
				mContent[entry.mKey] = entry.mValue;
			}
		}

		#endregion
	}
}
