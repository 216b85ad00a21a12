// Stand-in for UnityEngine.Time: advanced by EngineHost.Step (scaled and unscaled), real time from a stopwatch.
using System.Diagnostics;

namespace UnityEngine
{
	public sealed partial class Time
	{
		internal static float sTime, sUnscaledTime, sDeltaTime, sUnscaledDeltaTime, sLevelLoadTime;
		internal static float sSmoothDeltaTime;
		internal static int sFrameCount;
		/// <summary>
		/// The stopwatch starts when this class is first initialized, so realtimeSinceStartup
		/// counts from then rather than from application start as in Unity.
		/// </summary>
		internal static readonly Stopwatch sClock = Stopwatch.StartNew();
		static float sTimeScale = 1f;

		public static float time { get { return sTime; } }
		public static float deltaTime { get { return sDeltaTime; } }
		public static float unscaledTime { get { return sUnscaledTime; } }
		public static float unscaledDeltaTime { get { return sUnscaledDeltaTime; } }
		public static float smoothDeltaTime { get { return sSmoothDeltaTime; } }
		public static float realtimeSinceStartup { get { return (float)sClock.Elapsed.TotalSeconds; } }
		public static float timeSinceLevelLoad { get { return sTime - sLevelLoadTime; } }
		public static int frameCount { get { return sFrameCount; } }
		public static float timeScale { get { return sTimeScale; } set { sTimeScale = value < 0f ? 0f : value; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int captureFramerate { get; set; }

		internal static void Reset()
		{
			sTime = sUnscaledTime = sDeltaTime = sUnscaledDeltaTime = sLevelLoadTime = sSmoothDeltaTime = 0f;
			sFrameCount = 0;
			sTimeScale = 1f;
			fixedDeltaTime = 0.02f;
			captureFramerate = 0;
		}
	}
}
