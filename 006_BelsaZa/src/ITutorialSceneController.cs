using UnityEngine;

/// <summary>
/// Tutorial scene contract exposing the GameObject that holds the tutorial boxes.
/// </summary>
public interface ITutorialSceneController
{
	GameObject TutorialBoxContainer
	{
		get;
	}
}
