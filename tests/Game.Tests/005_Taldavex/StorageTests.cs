/*
 * Writes encrypted data through the game context's save helpers and through FileCache, then reads
 * it back. Reading back uses the right key, the wrong key, or a new cache instance. The raw files
 * are checked so that plain text never appears in them.
 */
using System.Collections.Generic;
using System.IO;
using Taldavex;
using Taldavex.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part005
{
	/// <summary>
	/// FileUtil's encrypted saves and the encrypted FileCache, under the engine's persistent path, through the game's context.
	/// </summary>
	[Collection("Engine")]
	public class StorageTests
	{
		/// <summary>
		/// Test entity with four datums, each created on first access. The factory supplies the
		/// value while the datum is unset.
		/// </summary>
		public class Profile : DataEntity
		{
			public Profile(string entityId, IDictionary<string, object> data = null) : base(entityId, data)
			{
			}

			public Datum<long> Coins { get { return GetOrCreateCachedDatum(0, "Coins", () => 0L); } }
			public Datum<string> Nick { get { return GetOrCreateCachedDatum(0, "Nick", () => ""); } }
			public Datum<bool> TutorialDone { get { return GetOrCreateCachedDatum(1, "TutorialDone", () => false); } }
			/// <summary>
			/// A null default: this datum reads null until it is set.
			/// </summary>
			public Datum<string> Referrer { get { return GetOrCreateCachedDatum(1, "Referrer", () => (string)null); } }
		}

		readonly GameContext mContext;
		readonly string mCacheFolder;

		public StorageTests()
		{
			TestEngine.Reset("StorageTests");
			// FileCache keeps one file per entity id in this folder, named by the id.
			mCacheFolder = Path.Combine(Application.persistentDataPath, "entities");
			mContext = Part006.TestGame.Context();
		}

		[Fact]
		public void EncryptedSaveReadsBackOnlyWithItsKey()
		{
			mContext.SaveEncrypted("{\"coins\":250,\"nick\":\"Ann\"}", "secret", "right-key");

			var right = mContext.LoadEncryptedJson("secret", "right-key");
			var wrong = mContext.LoadEncryptedJson("secret", "wrong-key");

			// The saved file must not hold the nickname as plain text.
			Assert.DoesNotContain("Ann", File.ReadAllText(mContext.GetAbsolutePath("secret")));
			// JSON integers come back as long, so the expected value is 250L.
			Assert.Equal(250L, right.RightValue["coins"]);
			Assert.Equal("Ann", right.RightValue["nick"]);
			// The wrong key gives a failure (Left) instead of throwing.
			Assert.True(wrong.IsLeft);
		}

		[Fact]
		public void EncryptedFileCacheGivesEntityBackToFreshCache()
		{
			var profile = new Profile("usr_9");
			profile.Coins.Set(1200L);
			profile.Nick.Set("Ann");
			profile.TutorialDone.Set(true);
			// A new cache instance does the reading, so the entity must come from the file, not
			// from state held by the writer.
			new FileCache(mCacheFolder, true).Set(mContext, "usr_9", profile);

			var back = new FileCache(mCacheFolder, true).Get<Profile>(mContext, "usr_9").ThrowOrExtract();

			// The cache file itself must not show the nickname in plain text.
			Assert.DoesNotContain("Ann", File.ReadAllText(Path.Combine(mCacheFolder, "usr_9")));
			Assert.Equal("usr_9", back.EntityId.Get());
			Assert.Equal(1200L, back.Coins.Get());
			Assert.Equal("Ann", back.Nick.Get());
			Assert.True(back.TutorialDone.Get());
		}

		[Fact]
		public void UnsetTextWithNoDefaultReadsNullFromCachedEntity()
		{
			// A text with a null default reads null until it is set, also on an entity read back from the cache.
			var profile = new Profile("usr_4");
			profile.Coins.Set(30L);
			new FileCache(mCacheFolder, true).Set(mContext, "usr_4", profile);

			var back = new FileCache(mCacheFolder, true).Get<Profile>(mContext, "usr_4").ThrowOrExtract();

			// The datum was never set, so the cached entity must still read null rather than an
			// empty string.
			Assert.Null(back.Referrer.Get());
			Assert.Equal(30L, back.Coins.Get());
			back.Referrer.Set("Bob");
			Assert.Equal("Bob", back.Referrer.Get());
		}
	}
}
