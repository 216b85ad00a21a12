// Stand-in for the small native device plugins (IPodHandler, Sharing, ClipboardUtils): no music app, no share sheet, an in-process clipboard.
using UnityEngine;

/// <summary>
/// Tells whether another app plays music; none does here.
/// </summary>
public static class IPodHandler
{
	public static bool Active { get { return false; } }

	/// <summary>
	/// Asks to be told when outside music starts or stops; it never does.
	/// </summary>
	public static void RegisterUnityIPodCallbackListener()
	{
	}
}

/// <summary>
/// The system share sheet; there is none.
/// </summary>
public static class Sharing
{
	public static bool Available { get { return false; } }

	public static void Share(string title, string subject, string text, Texture2D picture, string mimeType)
	{
	}
}

public static class ClipboardUtils
{
	public static string Text { get; private set; }

	public static void Copy(string text)
	{
		Text = text;
	}
}
