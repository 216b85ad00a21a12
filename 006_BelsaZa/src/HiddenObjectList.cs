/*
 * Holds the scene's hidden-object pools and clue objects as inspector lists and answers two scene
 * queries. CheckForMissingSprite only writes Debug logs and changes no state.
 * FindEveryAnimatedObjects collects the Animation and ParticleSystem components found under this
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HiddenObjectList : MonoBehaviour
{
	[SerializeField]
	public List<HiddenObjectPool> mHiddenObjectsPools = new List<HiddenObjectPool>();

	[SerializeField]
	public List<ClueObject> mClues = new List<ClueObject>();

	//Juste pour avoir des logs sur les missing sprite
	public void CheckForMissingSprite()
	{
		int nbPresentHiddenObject = 0;
		foreach (HiddenObjectPool pool in mHiddenObjectsPools)
		{
			pool.CheckForMissingSprite();
			nbPresentHiddenObject += pool.mHiddenObjects.Count;
		}
		Debug.Log("HiddenObject presents : " + nbPresentHiddenObject);

		foreach (ClueObject clu in mClues)
		{
			if (clu.Sprite.sprite == null)
            {
				Debug.LogError("sprite null pour " + clu.gameObject.name);
            }
		}
		Debug.Log("Clues presentes : " + mClues.Count);

		// Covers are found by type across the whole loaded scene, not only under this object, so
		// the logged count includes covers held elsewhere.
		CoverElement[] covers = GameObject.FindObjectsOfType<CoverElement>();
		foreach(CoverElement clu in covers)
        {
			if (clu.GetComponent<SpriteRenderer>().sprite == null)
			{
				Debug.LogError("sprite null pour " + clu.gameObject.name);
			}
		}
		Debug.Log("cover elements presents : " + covers.Length);
		Debug.Log("Check de sprites termine.");
	}

	public AnimatedObjectsInHOScene FindEveryAnimatedObjects()
	{
		// Passing false skips inactive objects, and the search also includes components on this
		// object itself.
		return new AnimatedObjectsInHOScene {
			Animations = gameObject.GetComponentsInChildren<Animation>(false),
			fxs = gameObject.GetComponentsInChildren<ParticleSystem>(false)
		};
	}
}
