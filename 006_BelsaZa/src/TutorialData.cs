/*
 * Turns either an authored tutorial record or code-supplied values into one read-only shape the
 * tutorials consume. Explanation text is localized under a mobile or desktop key, chosen by
 * platform.
 */
using System;
using ArticyEngine.Structures;

public class TutorialData
{
	private const string ExplanationLocalId = "explanation";
	private const string ExplanationDesktopLocalId = "explanation_desktop";

	public string Explanation { get; private set; }
	public bool IsPointingHandVisible { get; private set; }
	public bool IsFocusHaloVisible { get; private set; }
	public string TargetObjectAssetName { get; private set; }
	public sbyte Type { get; private set; }

	public TutorialData(ArticyEngine.Structures.Tutorial data)
	{
		// Without source text Explanation stays null, and Tutorial then shows no box.
		if (!string.IsNullOrEmpty(data.Explanation))
		{
			if(PlatformConfig.IsMobile)
				Explanation = LocalizationManager.GetLocal(ExplanationLocalId, data);
			else
				Explanation = LocalizationManager.GetLocal(ExplanationDesktopLocalId, data);
				
		}
		// Stored as numbers; only exactly 1 counts as visible.
		IsPointingHandVisible = data.PointingHand == 1;
		IsFocusHaloVisible = data.FocusHalo == 1;
		TargetObjectAssetName = data.TargetObjectAssetName;
		Type = data.Type;
	}

	public TutorialData(string explanationId, Tutorial.Type type, bool isPointingHandVisible = false, bool isFocusHaloVisible = false)
	{
		if (!string.IsNullOrEmpty(explanationId))
		{
			if(PlatformConfig.IsMobile)
				Explanation = LocalizationManager.GetLocal(ExplanationLocalId, explanationId);
			else
				Explanation = LocalizationManager.GetLocal(ExplanationDesktopLocalId, explanationId);
		}
		// Kept as sbyte; TutorialFactory casts it back to Tutorial.Type.
		Type = (sbyte)type;
		IsPointingHandVisible = isPointingHandVisible;
		IsFocusHaloVisible = isFocusHaloVisible;
	}

	/// <summary>
	/// Chains to the constructor above, then adds the target name that UseHelperTutorial uses to
	/// reserve a hint.
	/// </summary>
	public TutorialData(string explanationId, Tutorial.Type type, string targetObjectAssetName, bool isPointingHandVisible = false, bool isFocusHaloVisible = false)
		: this(explanationId, type, isPointingHandVisible, isFocusHaloVisible)
	{
		TargetObjectAssetName = targetObjectAssetName;
	}
}
