/*
 * New-case state: shows the case number, plays the NewMarkerIdle clip on the marker node's
 * Animation component, and forwards clicks while active.
 */
using BelsaZa;
using UnityEngine;


public class WorldmapMarkerNew : WorldmapMarkerState {
    private const string IdleAnimName = "NewMarkerIdle";
	
	public override void EnterState(IWorldmapMarkerView view) {
		base.EnterState(view);
        mCaseNumber.gameObject.SetActive(true);
        mView.MarkerNode.GetComponent<Animation>().Play(IdleAnimName);
	}

    public override void OnClick() {
        if (gameObject.activeSelf && mView != null) {
			mView.OnClicked();
        }
    }
}
