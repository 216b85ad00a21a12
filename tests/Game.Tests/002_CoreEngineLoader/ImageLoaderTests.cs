using System;
using System.IO;
using CoreEngine;
using CoreEngine.Loader;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.CoreEngineLoader
{
	[Collection("Engine")]
	public class ImageLoaderTests
	{
		public ImageLoaderTests()
		{
			TestEngine.Reset("ImageLoaderTests");
		}

		[Fact]
		public void LoadsAPictureFromItsUrlThenFromTheCache()
		{
			var file = Path.Combine(Application.persistentDataPath, "avatar.png");
			File.WriteAllBytes(file, new Texture2D(16, 4).EncodeToPNG());
			var url = new Uri(file).AbsoluteUri;
			var loader = new ImageLoader(new LruCache<ImageLoaderElement>());
			var first = new GameObject("Avatar").AddComponent<RawImage>();
			var second = new GameObject("Avatar").AddComponent<RawImage>();

			loader.LoadAsync(url, new SimpleRawImageDownloadCallback(first));
			Assert.True(EngineHost.RunUntil(() => first.texture != null, 100));
			// Deleting the file here means the second load can only succeed from the cache.
			File.Delete(file);
			loader.LoadAsync(url, new SimpleRawImageDownloadCallback(second));
			Assert.True(EngineHost.RunUntil(() => second.texture != null, 100));

			Assert.Equal(16, first.texture.width);
			Assert.Equal(4, first.texture.height);
			Assert.Same(first.texture, second.texture);
		}
	}
}
