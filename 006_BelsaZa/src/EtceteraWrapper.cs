/*
 * Wraps Android native dialogs, the preloader and a Java web-view call behind static methods. The
 * result of each alert is reported through one static event that carries the text of the button
 * pressed, so listeners can tell the buttons apart only by their labels.
 */
using System;
using UnityEngine;

public class EtceteraWrapper
{
	public static event Action<string> alertButtonClickedEvent;

	static void OnAlertButtonClickedEvent(string textOfButton)
	{
		if (alertButtonClickedEvent != null)
		{
			alertButtonClickedEvent(textOfButton);
		}
	}

	public static void showActivityView(string text, bool showOnAndroid)
	{
		if (showOnAndroid)
		{
			// The preloader is shown only when showOnAndroid is true, but hideActivityView always
			// calls hide.
			AndroidNativeUtility.ShowPreloader("", text);
		}
	}

	public static void hideActivityView()
	{
		AndroidNativeUtility.HidePreloader();
	}

	public static void showAlert(string title, string message, string positiveButton)
	{
		var d = AndroidMessage.Create(title, message, positiveButton);
		d.OnComplete += () => OnAlertButtonClickedEvent(positiveButton);
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		var d = AndroidDialog.Create(title, message, positiveButton, negativeButton);
		// A result other than YES is reported as the negative button.
		d.OnComplete += (AndroidDialogResult res) => OnAlertButtonClickedEvent(res == AndroidDialogResult.YES ? positiveButton : negativeButton);
	}

	public static void showWebView(string dialogTitle, string url, bool showControls = false)
	{
		// On any platform other than Android the call does nothing.
		if (Application.platform != RuntimePlatform.Android) return;

		AndroidJavaClass jc = new AndroidJavaClass("com.fentera.javamug.BBJavamugPlugin");
		jc.CallStatic("showWebView", url);
	}
}
