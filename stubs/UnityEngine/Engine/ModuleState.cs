// Reset of the static state kept by the stand-in's input, screen, rendering, layer and UI parts (called by EngineHost.Reset).
namespace UnityEngine
{
	internal static class ModuleState
	{
		internal static void Reset()
		{
			Screen.width = 1280;
			Screen.height = 720;
			Screen.dpi = 160f;
			Screen.fullScreen = true;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Input.mousePosition = Vector3.zero;
			RenderTexture.active = null;
			RenderTexture.ClearPool();
			Gizmos.color = Color.white;
			QualitySettings.vSyncCount = 1;
			UnityEngine.EventSystems.EventSystem.current = null;
		}
	}
}
