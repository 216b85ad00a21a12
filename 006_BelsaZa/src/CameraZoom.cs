/*
 * Drives an orthographic camera's zoom and panning from mouse wheel, mouse drag, one-finger drag
 * and two-finger pinch, and can also animate a zoom-out over time. Update reads touch first, then
 * mouse, then any running zoom-out animation, then clamps or eases the zoom power back into range.
 * It then sets the orthographic size from the zoom power and pushes the view back inside the world
 * rectangle recorded in Start. Listeners are told when dragging starts or stops and when zoom
 * reaches either limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ease = Equations.Ease;

[RequireComponent(typeof(Camera))]
public class CameraZoom : MonoBehaviour {
	/// <summary>
	/// Each backing delegate starts as an empty lambda so it can be invoked without a null check;
	/// the public events below add to and remove from these fields.
	/// </summary>
	private Action<bool> _TranslatingStatusChangedEvent = a => { };

	private Action<bool> _ZoomEvent = a => { };

	private Action _ZoomToMaximumEvent = () => { };

	private Action _ZoomToMinimumEvent = () => { };

	/// <summary>
	/// A wheel step uses only the sign of the axis, so each frame with scroll input moves the zoom
	/// by exactly 0.1.
	/// </summary>
	private const float ScrollScale = 0.1f;
	private static readonly float Log2 = Mathf.Log(2);
	private const float ZoomDuration = 0.5f;

	/// <summary>
	/// The orthographic size is the Start size times 2^-mZoomPower: power 1 halves the size (2x
	/// magnification) and power -1 doubles it.
	/// </summary>
	public float mZoomPower = 0f;

	[SerializeField]
	private float mMinZoom = 0f;
	[SerializeField]
	private float mMaxZoom = 1f;
	[SerializeField]
	private float mZoomBounceLength = 0.05f;
	[SerializeField]
	private float mBounceSpeed = 0.005f;

	[SerializeField]
	private float mTranslateThreshold = 5f;
	/// <summary>
	/// Start overwrites this with the value computed by CalculThreshold.
	/// </summary>
	[SerializeField]
	private float mCollectDistanceThreshold = 150f;

	/// <summary>
	/// Set in Start: the size that zoom power 0 maps to, and the visible world rectangle that
	/// ClampCameraTranslation keeps the view inside.
	/// </summary>
	private float mOrthoSizeAtZero;
	private float mOrthoMinX;
	private float mOrthoMaxX;
	private float mOrthoMinY;
	private float mOrthoMaxY;

	/// <summary>
	/// Pinch baseline: finger distance and zoom power at the moment a second finger touched down.
	/// </summary>
	private float mOriginalPinchDistance;
	private float mOriginalZoom;

	/// <summary>
	/// Screen position where the press began and where the last pan step was applied.
	/// </summary>
	private Vector3 mStartMousePos;
	private Vector3 mLastMousePos;

	private bool mIsZooming;
	private bool mZoomOut;
	private bool mLockScroll;

	// Used when animating the camera to zoom out.
	private float mCurrentTime;
	private float mDuration;
	private float mInitialZoom;
	private float mTargetZoom;
	private bool _isTranslating;

	public event Action<bool> TranslatingStatusChangedEvent {
		add { _TranslatingStatusChangedEvent += value; }
		remove { _TranslatingStatusChangedEvent -= value; }
	}

	public event Action<bool> ZoomEvent {
		add { _ZoomEvent += value; }
		remove { _ZoomEvent -= value; }
	}

	public event Action ZoomToMaximumEvent {
		add { _ZoomToMaximumEvent += value; }
		remove { _ZoomToMaximumEvent -= value; }
	}

	public event Action ZoomToMinimumEvent {
		add { _ZoomToMinimumEvent += value; }
		remove { _ZoomToMinimumEvent -= value; }
	}

	public static List<Camera> allCameras {
		get {
			var res = new List<Camera>();

			foreach (var cr in Camera.allCameras) {
				var cz = cr.GetComponent<CameraZoom>();
				if (cz != null)
					res.Add(cr);
			}

			return res;
		}
	}

	/// <summary>
	/// The setter raises TranslatingStatusChangedEvent only when the value actually changes.
	/// </summary>
	public bool IsTranslating {
		get { return _isTranslating; }
		private set {
			if (_isTranslating == value)
				return;

			_isTranslating = value;
			_TranslatingStatusChangedEvent(IsTranslating);
		}
	}

	/// <summary>
	/// True while zooming, or once the pointer has moved at least mCollectDistanceThreshold pixels
	/// from where the press began.
	/// </summary>
	public bool IsSignificantlyMoving {
		get {
			return mIsZooming
								|| IsPositionOutsideThreshold(mLastMousePos, mStartMousePos, mCollectDistanceThreshold);
		}
	}

	public bool ZoomEnabled { get; set; }

	public bool TranslateEnabled { get; set; }

	private bool IsPositionOutsideThreshold(Vector3 current, Vector3 start, float threshold) {
		// Squared lengths avoid a square root: with threshold 5 the limit is 25, so a move of
		// (3,4) gives 9+16 = 25 and counts as outside.
		return (current - start).sqrMagnitude >= threshold * threshold;
	}

	public void Start() {
		if (!GetComponent<Camera>().orthographic)
			Debug.LogError("CameraZoom requires an orthographic camera", GetComponent<Camera>());

		// This must run before any zooming, because every later size is computed from this value
		// and the pan limits come from the current view.
		mOrthoSizeAtZero = GetComponent<Camera>().orthographicSize;

		var min = GetComponent<Camera>().ScreenToWorldPoint(Vector3.zero);
		var max = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

		mOrthoMinX = Mathf.Min(min.x, max.x);
		mOrthoMaxX = Mathf.Max(min.x, max.x);
		mOrthoMinY = Mathf.Min(min.y, max.y);
		mOrthoMaxY = Mathf.Max(min.y, max.y);

		TranslateEnabled = true;
		ZoomEnabled = true;
		if (!PlatformConfig.IsMobile)
			mZoomBounceLength = 0f;

		CalculThreshold();
	}

	private void CalculThreshold() {
		var screenHeight = Screen.height;

		var ratio = SwrveConfig.Get<ho_config>().MisclickThresholdInCM;

		// Converts a distance in centimetres to pixels, scaled against a 768-pixel reference
		// height; on a 1536-pixel-high screen the result is half that of a 768-pixel screen.
		mCollectDistanceThreshold = ratio * PlatformConfig.ScreenDpi * HiddenObjectSceneController.InchToCM * 768f / screenHeight;
	}

	/// <summary>
	/// Input is ignored entirely while LockInputManager reports a lock, so neither the size nor the
	/// pan clamp is updated that frame.
	/// </summary>
	public void Update() {
		if (LockInputManager.IsLocked)
			return;

		AdjustCameraFromTouch();
		AdjustCameraFromMouse();
		AdjustCameraFromZoom();

		// While input is zooming, the power may overshoot the limits by up to the bounce length;
		// once input stops, ZoomBounce pulls it back each frame.
		if (mIsZooming)
			mZoomPower = Mathf.Clamp(mZoomPower, mMinZoom - mZoomBounceLength, mMaxZoom + mZoomBounceLength);
		else
			ZoomBounce();

		SetOrthographicSizeAndTranslate();

		if (mIsZooming) {
			// The flag is true while the power is at or below the bounce length, near fully zoomed
			// out.
			_ZoomEvent(mZoomPower <= mZoomBounceLength);
			if (mZoomPower >= mMaxZoom)
				_ZoomToMaximumEvent();
			else if (mZoomPower <= mMinZoom)
				_ZoomToMinimumEvent();
		}
	}

	private void SetOrthographicSizeAndTranslate() {
		// For example, Start size 10 and power 1 give size 5; power -1 gives size 20.
		GetComponent<Camera>().orthographicSize = mOrthoSizeAtZero * Mathf.Pow(2f, -mZoomPower);
		if (mZoomPower >= mMinZoom - mZoomBounceLength)
			ClampCameraTranslation();
	}

	/// <summary>
	/// Starts an eased zoom-out only when the target is below the current power; zoom-in requests
	/// are ignored.
	/// </summary>
	public void SmoothZoomTo(float targetZoom) {
		if (targetZoom < mZoomPower) {
			mZoomOut = true;

			mInitialZoom = mZoomPower;
			mTargetZoom = targetZoom;

			mCurrentTime = 0;

			// Duration scales with the starting power: from power 2 it lasts 2 × 0.5 = 1 second.
			mDuration = mInitialZoom * ZoomDuration;
		}
	}

	/// <summary>
	/// Jumps straight to a lower power and applies it at once; clearing mZoomOut also cancels any
	/// running smooth zoom-out.
	/// </summary>
	public void ZoomTo(float targetZoom) {
		if (targetZoom < mZoomPower) {
			mZoomOut = false;

			mZoomPower = targetZoom;
			mInitialZoom = mZoomPower;
			mTargetZoom = mZoomPower;

			mDuration = 0;

			SetOrthographicSizeAndTranslate();
		}
	}

	private void AdjustCameraFromZoom() {
		if (!mZoomOut)
			return;

		mCurrentTime += Time.deltaTime;
		// Pinning the time to the duration makes the last frame land on the target before the
		// animation stops.
		if (mCurrentTime >= mDuration) {
			mCurrentTime = mDuration;
			mZoomOut = false;
		}

		// Eases mZoomPower from mInitialZoom by (target − initial) over mDuration, using the
		// elapsed time.
		mZoomPower = Equations.ChangeFloat(
			mCurrentTime,
			mInitialZoom,
			mTargetZoom - mInitialZoom,
			mDuration,
			Ease.EaseOutQuad);
	}

	private void AdjustCameraFromMouse() {
		// Mouse input is skipped while any finger is down, so touch handling alone decides that
		// frame.
		if (Input.touchCount > 0)
			return;

		// Handling zoom changes
		float scrollWheel = Input.GetAxis("Mouse ScrollWheel");
		if (scrollWheel != 0.0f && ZoomEnabled && !mLockScroll) {
			mIsZooming = true;

			int dir = Math.Sign(scrollWheel);
			mZoomPower += ScrollScale * dir;
		}

		// Handling translations
		if (Input.GetMouseButtonDown(0) && TranslateEnabled) {
			mStartMousePos = Input.mousePosition;
			mLastMousePos = Input.mousePosition;
		}
		else if (Input.GetMouseButton(0) && TranslateEnabled) {
			Vector3 mousePos = Input.mousePosition;
			// Panning starts only after the pointer leaves a small dead zone around the press
			// point, so a plain click does not move the camera.
			if (((mousePos - mStartMousePos).sqrMagnitude >= mTranslateThreshold * mTranslateThreshold)) {
				IsTranslating = true;

				Vector3 startWorld = GetComponent<Camera>().ScreenToWorldPoint(mousePos);
				Vector3 newWorld = GetComponent<Camera>().ScreenToWorldPoint(mLastMousePos);
				// The world offset from the current pointer back to the previous one, so the
				// camera moves opposite the drag and the scene follows the pointer.
				Vector3 diffVector = newWorld - startWorld;

				// No panning while zoomed out past the minimum.
				if (mZoomPower >= mMinZoom)
					GetComponent<Camera>().transform.Translate(diffVector);

				mLastMousePos = mousePos;
			}
		}
		else if (Input.GetMouseButtonUp(0))
			StartCoroutine(StopTranslatingAtEndOfFrame());
	}

	private void AdjustCameraFromTouch() {
		// One finger pans like the mouse. Two fingers pinch-zoom. With no touch, or two touches
		// while zoom is disabled, the zooming flag is cleared.
		if (Input.touchCount == 1) {
			Touch touch = Input.GetTouch(0);
			Vector2 pos = touch.position;

			if (touch.phase == TouchPhase.Began && TranslateEnabled) {
				mLastMousePos = pos;
				mStartMousePos = pos;
			}
			else if (touch.phase == TouchPhase.Ended)
				StartCoroutine(StopTranslatingAtEndOfFrame());

			if (TranslateEnabled) {
				if ((pos - (Vector2)mStartMousePos).sqrMagnitude >= mTranslateThreshold * mTranslateThreshold) {
					// Moving past the dead zone also ends zoom mode, so lifting one finger of a
					// pinch goes back to panning.
					if (touch.phase == TouchPhase.Moved && !mIsZooming) {
						IsTranslating = true;

						Vector3 startWorld = GetComponent<Camera>().ScreenToWorldPoint(pos);
						Vector3 newWorld = GetComponent<Camera>().ScreenToWorldPoint(mLastMousePos);
						Vector3 diffVector = newWorld - startWorld;

						if (mZoomPower >= mMinZoom)
							GetComponent<Camera>().transform.Translate(diffVector);
					}

					mLastMousePos = pos;
					mIsZooming = false;
				}
			}
		}
		else if (Input.touchCount == 2 && ZoomEnabled) {
			mIsZooming = true;

			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);

			float currentPinchDistance = Vector2.Distance(touchZero.position, touchOne.position);

			// A new finger resets the baseline, so the zoom is always measured against where the
			// current pinch began.
			if (touchZero.phase == TouchPhase.Began || touchOne.phase == TouchPhase.Began) {
				mOriginalPinchDistance = currentPinchDistance;
				mOriginalZoom = mZoomPower;
			}
			else if (touchZero.phase == TouchPhase.Moved || touchOne.phase == TouchPhase.Moved) {
				float scaleFactor = (currentPinchDistance) / mOriginalPinchDistance;
				// Converts the distance ratio to base-2 zoom: spreading from 100 to 200 pixels
				// gives ratio 2, log2 = 1, so the power rises by 1.
				float byAmount = Mathf.Log(scaleFactor) / Log2;

				mZoomPower = mOriginalZoom + byAmount;
			}
		}
		else {
			mIsZooming = false;
		}
	}

	private IEnumerator StopTranslatingAtEndOfFrame() {
		yield return new WaitForEndOfFrame();
		IsTranslating = false;
	}

	/// <summary>
	/// Once input stops, moves an overshoot back toward the limit by mBounceSpeed per frame, first
	/// capping it at the edge of the bounce band.
	/// </summary>
	private void ZoomBounce() {
		if (mZoomPower > mMaxZoom) {
			mZoomPower = Mathf.Min(mZoomPower, mMaxZoom + mZoomBounceLength);
			mZoomPower -= mBounceSpeed;

			// On WebGL, wheel zoom stays locked while the power is out of range, and is unlocked
			// once it is back inside.
			if (PlatformConfig.CurrentPlatform == Platform.WebGL)
				mLockScroll = true;
		}
		else if (mZoomPower < mMinZoom) {
			mZoomPower = Mathf.Max(mZoomPower, mMinZoom - mZoomBounceLength);
			mZoomPower += mBounceSpeed;
			// From below, the power stops exactly at mMinZoom instead of passing it.
			mZoomPower = Mathf.Min(mZoomPower, mMinZoom);

			if (PlatformConfig.CurrentPlatform == Platform.WebGL)
				mLockScroll = true;
		}
		else if (PlatformConfig.CurrentPlatform == Platform.WebGL)
			mLockScroll = false;
	}

	/// <summary>
	/// Measures the current visible world rectangle and moves the camera just enough to bring each
	/// edge back inside the rectangle recorded in Start.
	/// </summary>
	private void ClampCameraTranslation() {
		Vector3 minWorld = GetComponent<Camera>().ScreenToWorldPoint(Vector3.zero);
		Vector3 maxWorld = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
		// When zoomed out below zero, the corners are scaled by 2^power toward the world origin
		// before comparing, which shrinks the rectangle being checked.
		if (mZoomPower < 0) {
			float scale = Mathf.Pow(2f, mZoomPower);
			minWorld = minWorld * scale;
			maxWorld = maxWorld * scale;
		}

		float minX = Mathf.Min(minWorld.x, maxWorld.x);
		float maxX = Mathf.Max(minWorld.x, maxWorld.x);
		float minY = Mathf.Min(minWorld.y, maxWorld.y);
		float maxY = Mathf.Max(minWorld.y, maxWorld.y);

		float translateX = 0f;
		float translateY = 0f;

		// Clamping X
		if (minX < mOrthoMinX)
			translateX += mOrthoMinX - minX;
		if (maxX > mOrthoMaxX)
			translateX += mOrthoMaxX - maxX;

		// Clamping Y
		if (minY < mOrthoMinY)
			translateY += mOrthoMinY - minY;
		if (maxY > mOrthoMaxY)
			translateY += mOrthoMaxY - maxY;

		GetComponent<Camera>().transform.Translate(new Vector3(translateX, translateY));
	}
}
