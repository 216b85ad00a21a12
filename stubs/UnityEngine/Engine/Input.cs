// Stand-in for UnityEngine's Input (no touches, no keys or buttons held; a host may place the mouse), Touch, KeyCode, Screen (fixed size a host may change) and SleepTimeout.
using System;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum KeyCode
	{
		None, Escape, Hash, Minus, Slash, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, At, A, B, C, D, E, F, G, H,
		I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete, Keypad0, Keypad9, UpArrow, DownArrow, RightArrow, LeftArrow,
		Insert, End, PageUp, PageDown, F9, F10, F11, F12, Mouse0
	}

	public partial struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public sealed partial class Input
	{
		static readonly Touch[] sNoTouches = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		public static bool mousePresent { get { return true; } }
		/// <summary>
		/// Always an empty array here, so touchCount is zero and GetTouch always throws, whereas
		/// Unity reports the touches of the current frame.
		/// </summary>
		public static Touch[] touches { get { return (Touch[])sNoTouches.Clone(); } }
		public static int touchCount { get { return sNoTouches.Length; } }
		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= sNoTouches.Length) throw new ArgumentException("Index out of bounds.");
			return sNoTouches[index];
		}

		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		/// <summary>
		/// Every axis reads 0 here, even an undefined name, which Unity rejects with an exception.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }
	}

	public partial struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public sealed partial class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed partial class Screen
	{
		static int sWidth = 1280, sHeight = 720;

		public static int width { get { return sWidth; } set { sWidth = value; } }
		public static int height { get { return sHeight; } set { sHeight = value; } }
		public static float dpi { get; set; } = 160f;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static Resolution currentResolution
		{
			get { Resolution r = new Resolution(); r.width = sWidth; r.height = sHeight; return r; }
		}
	}
}
