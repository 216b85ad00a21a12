using Taldavex;
using UnityEngine;

namespace Game.Tests.Part005
{
	public class ContextRunner : MonoBehaviour
	{
	}

	/// <summary>
	/// The smallest concrete UnityContext for the local-storage tests (the game's own subclass is in
	/// part 006): an encrypted file cache under the persistent data path.
	/// </summary>
	class FileContext : UnityContext
	{
		readonly FileCache mCache;

		public FileContext(MonoBehaviour runner, string cacheFolder) : base(runner)
		{
			mCache = new FileCache(cacheFolder, true);
		}

		public override AsyncDataEntityCache PersistentCache { get { return mCache; } }
		public override SyncDataEntityCache LocalCache { get { return mCache; } }
		public override string DeviceIdentifier { get { return "test-device-0001"; } }
		public override string EncryptionKey { get { return "file-context-key"; } }

		public static FileContext Create(string cacheFolder)
		{
			return new FileContext(new GameObject("context").AddComponent<ContextRunner>(), cacheFolder);
		}
	}
}
