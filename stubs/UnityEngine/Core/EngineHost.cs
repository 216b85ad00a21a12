// The stand-in's host hook (not Unity API): data root, reset, the frame loop, the scene registry and host-side events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class EngineHost
	{
		static string sDataRoot;

		// As in the engine's player, an exception thrown on another thread (the game's saves on pool threads) is
		// logged and that work ends, while the game goes on.
		static EngineHost() { System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e => { Debug.LogException(e); return true; }); }
		static readonly List<KeyValuePair<string, Action>> sScenes = new List<KeyValuePair<string, Action>>();

		public static float FrameDeltaTime { get; set; } = 1f / 30f;
		public static bool LogToConsole { get; set; } = true;
		public static Action<LogType, string> LogSink { get; set; }
		public static bool QuitRequested { get; internal set; }

		public static string DataRoot
		{
			get { if (sDataRoot == null) Reset(); return sDataRoot; }
		}

		internal static string PathUnder(string sub) { return Path.Combine(DataRoot, sub); }

		public static void Reset(string dataRoot = null)
		{
			string root = dataRoot ?? Environment.GetEnvironmentVariable("GAME_DATA_ROOT");
			if (string.IsNullOrEmpty(root)) root = Path.Combine(Directory.GetCurrentDirectory(), ".data");
			root = Path.GetFullPath(root);
			// Objects being torn down still see the old root; on the first reset there is none yet.
			if (sDataRoot == null) sDataRoot = root;
			Runtime.ResetAll();
			sDataRoot = root;
			foreach (string sub in new[] { "persistent", "cache", "StreamingAssets", "data" })
				Directory.CreateDirectory(Path.Combine(sDataRoot, sub));
			Time.Reset();
			Caching.CleanCache();
			QuitRequested = false;
			Application.platform = RuntimePlatform.LinuxPlayer;
			Application.isEditor = false;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Application.systemLanguage = SystemLanguage.English;
			Debug.isDebugBuild = false;
			ModuleState.Reset();
			PlayerPrefs.Load();
		}

		public static void Step() { if (sDataRoot == null) Reset(); Runtime.Step(FrameDeltaTime); }

		public static void RunFrames(int frames) { for (int i = 0; i < frames; i++) Step(); }

		public static bool RunUntil(Func<bool> done, int maxFrames = 100000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				if (Runtime.HasPendingWork) Thread.Sleep(1);
				Step();
			}
			return done();
		}

		public static void RegisterScene(string name, Action build)
		{
			for (int i = 0; i < sScenes.Count; i++)
				if (sScenes[i].Key == name) { sScenes[i] = new KeyValuePair<string, Action>(name, build); return; }
			sScenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		internal static Action SceneBuilder(string name)
		{
			foreach (KeyValuePair<string, Action> s in sScenes) if (s.Key == name) return s.Value;
			return null;
		}
		internal static int SceneIndex(string name) { return sScenes.FindIndex(s => s.Key == name); }
		internal static string SceneName(int index) { return index >= 0 && index < sScenes.Count ? sScenes[index].Key : "#" + index; }

		public static void SendApplicationFocus(bool focused) { Runtime.Broadcast("OnApplicationFocus", focused); }

		// A touch landing on hit (nothing is drawn, so the host names what the raycast would find). As the event
		// system does, it counts only with a current event system, an enabled raycaster on hit's canvas and no
		// canvas group from hit up (to one that ignores its parents) blocking raycasts; then pointer down, up and
		// click go to the first object up from hit that handles each. Returns whether the click reached a handler.
		public static bool Press(GameObject hit)
		{
			EventSystem es = EventSystem.current;
			Canvas canvas = hit.GetComponentInParent<Canvas>();
			GraphicRaycaster raycaster = canvas != null ? canvas.GetComponent<GraphicRaycaster>() : null;
			if (es == null || !hit.activeInHierarchy || raycaster == null || !raycaster.enabled) return false;
			for (Transform t = hit.transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && !g.blocksRaycasts) return false;
				if (g != null && g.ignoreParentGroups) break;
			}
			PointerEventData data = new PointerEventData(es) { button = PointerEventData.InputButton.Left };
			SendUpwards<IPointerDownHandler>(hit, h => h.OnPointerDown(data));
			SendUpwards<IPointerUpHandler>(hit, h => h.OnPointerUp(data));
			return SendUpwards<IPointerClickHandler>(hit, h => h.OnPointerClick(data));
		}

		static bool SendUpwards<T>(GameObject hit, Action<T> send)
		{
			for (Transform t = hit.transform; t != null; t = t.parent)
			{
				T[] handlers = Array.FindAll(t.GetComponents<T>(), h => !(h is Behaviour b) || b.isActiveAndEnabled);
				foreach (T h in handlers) send(h);
				if (handlers.Length > 0) return true;
			}
			return false;
		}

		// The vertices a UI graphic produced (OnFillVBO) at its last rebuild, which happens after LateUpdate of a frame.
		public static IList<UIVertex> GetGraphicVertices(Graphic graphic) { return Runtime.GraphicVertices(graphic); }
	}
}
