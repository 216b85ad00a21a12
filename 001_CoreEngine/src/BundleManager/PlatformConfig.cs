/*
 * ServerConfig picks the first PlatformConfig whose MatchingTargets contains the running platform,
 * then reads its ProfileConfigs.
 */
using UnityEngine;

namespace CoreEngine.BundleManager {

	public class PlatformConfig : ScriptableObject {
		[SerializeField]
		internal RuntimePlatform[] MatchingTargets = new RuntimePlatform[0];
		[SerializeField]
		internal RuntimePlatform DefaultTarget = RuntimePlatform.WindowsPlayer;
		[SerializeField]
		public ProfileConfig[] ProfileConfigs = new ProfileConfig[0];
	}

}
