using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CoreEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cheat that checks the labels on screen while it runs: once a second, every shown text that
/// still reads as a localization id (LocalizationManager gives back the id, in lower case, when it
/// has no text for it) is reported once.
/// </summary>
public static class LabelValidator
{
	private const float CheckInterval = 1f;
	private static readonly Regex UntranslatedId = new Regex(@"^[a-z0-9]+(_[a-z0-9]+)+(\.[a-z0-9_]+)*$");

	private static readonly HashSet<string> sReported = new HashSet<string>();

	public static bool IsRunning { get; private set; }

	public static void StartLabelValidation()
	{
		if (IsRunning)
		{
			return;
		}
		IsRunning = true;
		sReported.Clear();
		CoroutineHelper.StartCoroutine(ValidateLabels());
	}

	public static void StopLabelValidation()
	{
		IsRunning = false;
	}

	private static IEnumerator ValidateLabels()
	{
		while (IsRunning)
		{
			foreach (Text label in Object.FindObjectsOfType<Text>())
			{
				string text = label.text;
				if (!string.IsNullOrEmpty(text) && UntranslatedId.IsMatch(text) && sReported.Add(text))
				{
					Debug.LogWarning(string.Format("Label without localization: \"{0}\" on {1}", text, label.gameObject.name));
				}
			}
			yield return new WaitForSeconds(CheckInterval);
		}
	}
}
