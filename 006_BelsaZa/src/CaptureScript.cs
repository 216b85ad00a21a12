/*
 * Records gameplay to numbered PNG files at a fixed capture frame rate and quits after a set
 * number of frames. Awake adds two child cameras copied from a reference camera. Start gives them
 * white and black backgrounds and their own temporary render textures, and feeds both textures to
 * a material using the "Capture/Compose Shader". On each repaint, OnGUI draws that material into a
 * third texture, reads it back, PNG-encodes it and writes it to mCaptureFolder.
 */
using UnityEngine;
using System;

public class CaptureScript : MonoBehaviour
{
	public Camera mReferenceCamera;
	public int mCaptureFrameRate;
	public int mNbFrames;
	public string mCaptureFolder;
	public string mCapturePrefix;

	private Camera mWhiteCamera;
	private Camera mBlackCamera;
	private RenderTexture mComposedTexture;
	private Material mComposeMat;

	private int mFrameCount;

	public void Awake ()
	{
		GameObject whiteCameraGO = new GameObject ();
		whiteCameraGO.transform.parent = transform;
		mWhiteCamera = whiteCameraGO.AddComponent<Camera> ();
		// CopyFrom makes each new camera match the reference camera's settings; only the
		// background colour and target texture differ after Start.
		mWhiteCamera.CopyFrom (mReferenceCamera);

		GameObject blackCameraGO = new GameObject ();
		blackCameraGO.transform.parent = transform;
		mBlackCamera = blackCameraGO.AddComponent<Camera> ();
		mBlackCamera.CopyFrom (mReferenceCamera);
	}

	// Use this for initialization
	public void Start ()
	{
		// A fixed capture frame rate makes game time advance by the same step per rendered frame,
		// whatever the real time taken to save each image.
		Time.captureFramerate = mCaptureFrameRate;

		RenderTexture whiteRT = RenderTexture.GetTemporary (Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
		mWhiteCamera.targetTexture = whiteRT;
		mWhiteCamera.backgroundColor = Color.white;

		RenderTexture blackRT = RenderTexture.GetTemporary (Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
		mBlackCamera.targetTexture = blackRT;
		mBlackCamera.backgroundColor = Color.black;

		mComposedTexture = RenderTexture.GetTemporary (Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);

		Shader ComposeShader = Shader.Find ("Capture/Compose Shader");

		mComposeMat = new Material (ComposeShader);
		mComposeMat.SetTexture ("_Black", mBlackCamera.targetTexture);
		mComposeMat.SetTexture ("_White", mWhiteCamera.targetTexture);

		mFrameCount = 0;
	}

	public void OnDestroy ()
	{
		RenderTexture.ReleaseTemporary (mWhiteCamera.targetTexture);
		RenderTexture.ReleaseTemporary (mBlackCamera.targetTexture);
	}

	// Update is called once per frame
	public void Update ()
	{
		// Compares with Unity's global frame counter, which counts frames since startup.
		if (Time.frameCount >= mNbFrames)
			Application.Quit ();
	}

	private void OnGUI ()
	{
		// Repaint runs once per frame, so exactly one file is written per frame.
		if (Event.current.type != EventType.Repaint)
			return;

		RenderTexture previousRT = RenderTexture.active;

		// The read-back below reads from the active render texture, so the composed texture must
		// stay active until the save finishes; the previous target is restored afterwards.
		RenderTexture.active = mComposedTexture;
		Graphics.Blit (null, mComposeMat);

		// The counter is padded to three digits: frame 7 with prefix "shot" becomes "shot-007.png"
		// in mCaptureFolder.
		SaveRenderTarget (Screen.width, Screen.height, string.Format ("{0}/{1}-{2:000}.png", mCaptureFolder, mCapturePrefix, mFrameCount++));

		RenderTexture.active = previousRT;
	}

	private static void SaveRenderTarget (int width, int height, string file)
	{
		SaveRenderTarget (0, 0, width, height, file);
	}

	private static void SaveRenderTarget (int x, int y, int width, int height, string file)
	{
		byte[] bytes = ReadRenderTarget (x, y, width, height);
		// Creates the folder first so the write succeeds on first use.
		System.IO.Directory.CreateDirectory (System.IO.Path.GetDirectoryName (file));
		System.IO.File.WriteAllBytes (file, bytes);
	}

	private static byte[] ReadRenderTarget (int x, int y, int width, int height)
	{
		Texture2D targetRT = ReadRenderTexture (x, y, width, height);
		byte[] bytes = targetRT.EncodeToPNG ();
		// The temporary texture is destroyed once it is encoded, so each frame does not leave a
		// texture behind.
		DestroyImmediate (targetRT);
		return bytes;
	}
	
	private static Texture2D ReadRenderTexture(int x, int y, int width, int height)
	{
		if (SystemInfo.graphicsDeviceVersion.StartsWith("Direct"))
			y = RenderTexture.active.height - y - height;

		Texture2D tex = new Texture2D (width, height, TextureFormat.ARGB32, false);
		tex.ReadPixels (new Rect (x, y, width, height), 0, 0, false);
		tex.filterMode = FilterMode.Bilinear;
		tex.wrapMode = TextureWrapMode.Clamp;
		tex.Apply ();
		return tex;
	}
}
