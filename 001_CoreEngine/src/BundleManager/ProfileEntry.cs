/*
 * Empty ScriptableObject type that ProfileConfig lists in ProfileEntries.
 */
using UnityEngine;

namespace CoreEngine.BundleManager {
	public class ProfileEntry : ScriptableObject {
	}
}
