/*
 * Shows the not-downloaded base image plus the download error image, choosing the selected or
 * unselected pair from the parent's IsSelected.
 */
using UnityEngine;


public class CaseDownloadErrorState : CaseDownloadState {
    public override void EnterState(WorldmapMarkerUnlocked parent) {
        base.EnterState(parent);
		if (mParent.IsSelected) {
			mParent.NotDownloadedSelectedObj.SetActive(true);
			mParent.DownloadErrorSelected.gameObject.SetActive(true);
		} else {
			mParent.NotDownloadedObj.SetActive(true);
			mParent.DownloadError.gameObject.SetActive(true);
		}
    }
}
