/*
 * Profile asset listing ProfileEntry assets; its name fills $(Profile).
 */
using UnityEngine;

namespace CoreEngine.BundleManager {
	public class ProfileConfig : ScriptableObject {
		[SerializeField]
		public ProfileEntry[] ProfileEntries = new ProfileEntry[0];
	}
}
