// Stand-in for the movie-texture plugins (MobileMovieTexture, WebGLMovieTexture): no video is decoded; a movie finishes as soon as it plays.
using System;
using UnityEngine;

/// <summary>
/// A movie player component. Play finishes on the next frame (while the component is active),
/// which runs onFinished.
/// </summary>
public class MobileMovieTexture : MonoBehaviour
{
	bool mPlaying;

	public string Path { get; set; }
	public bool AbsolutePath { get; set; }

	public event Action<MobileMovieTexture> onFinished;

	public void Init()
	{
	}

	public void Play()
	{
		mPlaying = true;
	}

	public void Stop()
	{
		mPlaying = false;
	}

	void Update()
	{
		if (mPlaying)
		{
			mPlaying = false;
			if (onFinished != null)
			{
				onFinished(this);
			}
		}
	}
}

/// <summary>
/// A browser video shown through a texture. It is ready at once with no length, so its player
/// sees it ended on its first update.
/// </summary>
public class WebGLMovieTexture
{
	readonly Texture2D mTexture = new Texture2D(1, 1);

	public WebGLMovieTexture(string url)
	{
	}

	public bool loop { get; set; }
	public bool isReady { get { return true; } }
	public bool hasError { get { return false; } }
	public float time { get { return 0f; } }
	public float duration { get { return 0f; } }

	public void Play() { }
	public void Pause() { }
	public void Update() { }

	public static implicit operator Texture2D(WebGLMovieTexture movie)
	{
		return movie.mTexture;
	}
}
