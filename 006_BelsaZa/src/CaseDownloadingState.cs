/*
 * Shows the not-downloaded base with the downloading image on top, both in the selected or
 * unselected variant according to the parent's IsSelected.
 */
using UnityEngine;


public class CaseDownloadingState : CaseDownloadState {
	public override void EnterState(WorldmapMarkerUnlocked parent) {
        base.EnterState(parent);
        if (mParent.IsSelected) {
            mParent.NotDownloadedSelectedObj.SetActive(true);
            mParent.DownloadingSelected.gameObject.SetActive(true);
        } else {
            mParent.NotDownloadedObj.SetActive(true);
            mParent.Downloading.gameObject.SetActive(true);
        }
        
    }
    
}
