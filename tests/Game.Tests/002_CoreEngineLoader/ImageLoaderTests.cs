using System;
using System.Collections.Generic;
using System.IO;
using CoreEngine;
using CoreEngine.Loader;
using UnityEngine;
using Xunit;

namespace Game.Tests.CoreEngineLoader
{
	[Collection("Engine")]
	public class ImageLoaderTests
	{
		private class Callback : AbstractImageLoaderCallback
		{
			public readonly List<Texture2D> Loaded = new List<Texture2D>();
			public readonly List<string> Errors = new List<string>();

			public override void OnSuccess(string url, Texture2D texture)
			{
				Loaded.Add(texture);
			}

			public override void OnFailure(string url, string error)
			{
				Errors.Add(error);
			}
		}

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
			var callback = new Callback();

			loader.LoadAsync(url, callback);
			Assert.True(EngineHost.RunUntil(() => callback.Loaded.Count == 1, 100));
			File.Delete(file);
			loader.LoadAsync(url, callback);
			Assert.True(EngineHost.RunUntil(() => callback.Loaded.Count == 2, 100));

			Assert.Equal(16, callback.Loaded[0].width);
			Assert.Equal(4, callback.Loaded[0].height);
			Assert.Same(callback.Loaded[0], callback.Loaded[1]);
			Assert.Empty(callback.Errors);
		}
	}
}
