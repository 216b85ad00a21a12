/*
 * Gives static access to the scene singleton's GameObject.
 */
using UnityEngine;
using CoreEngine;

public class TutorialContainer : SceneSingleton<TutorialContainer>
{
	public static GameObject GameObject
	{
		get
		{
			return Instance.gameObject;
		}
	}
}
