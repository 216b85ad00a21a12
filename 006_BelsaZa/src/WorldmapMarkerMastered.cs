/*
 * Unlocked state that also records and logs the model's Mastered flag after the unlocked setup
 * runs.
 */
using BelsaZa;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class WorldmapMarkerMastered : WorldmapMarkerUnlocked {
    private bool mIsMastered;

	public override void EnterState(IWorldmapMarkerView view) {
		base.EnterState(view);
		mIsMastered = view.Model.Mastered;
        Debug.Log("Is case mastered? " + mIsMastered);
	}
}
