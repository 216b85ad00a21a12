/*
 * Flies a child Image along a curved path between two screen positions while spinning it, then
 * runs the queued callbacks and destroys its object. Awake finds the GUI and FX cameras by object
 * name and puts the canvas on the FX camera. InitializeAnimation must then set the endpoints and
 * start playback, and Update advances the motion each frame until the end.
 */
using UnityEngine;
using DesignPattern;
using UnityEngine.UI;

public class SmoothTranslationAnimation : MonoBehaviour {

	/// <summary>
	/// It starts as an empty delegate so it can be invoked safely; callbacks are appended with +=
	/// and never removed.
	/// </summary>
	public System.Action EndAnim = () => {};

	private Bezier mCurve;
	/// <summary>
	/// Duration in seconds: mTime grows by deltaTime/mLength, so it reaches 1 after 2 seconds.
	/// </summary>
	private float mLength = 2f;

	private Image mPicture;

	private bool isPlaying = false;
	private float mTime = 0f;

	private Vector2 mTargetPosition;
	private Vector2 mStartPosition;

	private Camera mGUICamera;
	private Camera mFXCamera;
	
	void Awake()
	{
		mPicture = GetComponentInChildren<Image>();
		Canvas canvas = GetComponent<Canvas>();
		mFXCamera = GameObject.Find("GUI_FX_Camera").GetComponent<Camera>();
		mGUICamera = GameObject.Find("GUI_Camera").GetComponent<Camera>();
		canvas.worldCamera = mFXCamera;
	}

	public void InitializeAnimation(Vector3 startPosition, Vector3 targetPosition, System.Action callback = null, Color color = new Color())
	{
		isPlaying = true;
		mTime = 0f;
		mStartPosition = mGUICamera.ScreenToWorldPoint(startPosition);
		mTargetPosition = mGUICamera.ScreenToWorldPoint(targetPosition);
		if (callback != null)
			EndAnim += callback;

		// The default Color() is transparent black, so only a colour that differs from it is
		// applied.
		if (color != new Color ())
			mPicture.color = color;

	}

	void Update () 
	{

		if (isPlaying)
		{

			if(!mPicture.enabled)
				mPicture.enabled = true;

			// The control point is the midpoint pushed by (200,200); from (0,0) to (100,0) it is
			// (250,200), which bows the path.
			mPicture.transform.position =  mFXCamera.WorldToScreenPoint(Bezier.Bezier2D(
				mStartPosition, 
				Vector2.Lerp(mStartPosition, mTargetPosition, 0.5f) + new Vector2(200, 200), 
				mTargetPosition, 
				mTime));

			mPicture.transform.position = new Vector3(mPicture.transform.position.x, mPicture.transform.position.y, 0f);
			mTime += Time.deltaTime / mLength;

			// Adds 5 degrees per frame, so the spin speed depends on the frame rate.
			mPicture.transform.localEulerAngles = new Vector3(mPicture.transform.localEulerAngles.x, mPicture.transform.localEulerAngles.y, mPicture.transform.localEulerAngles.z + 5f);

			if (IsAnimationFinished())
			{
				// Snaps to the target, since the last step can push mTime past 1.
				mPicture.transform.position = mTargetPosition;
				isPlaying = false;
				EndAnimation();
			}
		}
	}

	bool IsAnimationFinished()
	{
		return mTime >= 1f;
	}

	void EndAnimation()
	{
		EndAnim();
		Destroy(gameObject);
	}

	public static void CreateAnimation(Vector3 startPosition, Vector3 targetPosition, System.Action callback = null, Color color = new Color())
	{
	}
}
