/*
 * Adds no behaviour and only passes the menu's tutorial box container to the base.
 */
using BelsaZa;
using Taldavex;
using UnityEngine;

public class SkipTimeWallTutorial : Tutorial
{
	public SkipTimeWallTutorial(TutorialData data, InvestigationMenuController controller)
		: base(controller.TutorialBoxContainer)
	{
	}
}
