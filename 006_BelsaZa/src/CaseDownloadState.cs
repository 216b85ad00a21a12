/*
 * Base of the per-marker download sub-states: EnterState records the unlocked marker, and
 * LeaveState hides all eight download images on it, so each subclass only turns on its own images
 * after calling the base. Before any EnterState, mParent is null and LeaveState does nothing.
 */
using UnityEngine;


public class CaseDownloadState {
	public const string SelectAnimName = "SelectWorldmapMarker";
	public const string DeselectAnimName = "DeselectWorldmapMarker";
	protected WorldmapMarkerUnlocked mParent;


    public virtual void EnterState(WorldmapMarkerUnlocked parent) {
        mParent = parent;
    }

    public virtual void LeaveState() {
		if (mParent != null) {
			mParent.DownloadedObj.SetActive(false);
			mParent.DownloadedSelectedObj.SetActive(false);
			mParent.NotDownloadedObj.SetActive(false);
			mParent.NotDownloadedSelectedObj.SetActive(false);
			mParent.Downloading.gameObject.SetActive(false);
            mParent.DownloadingSelected.gameObject.SetActive(false);
            mParent.DownloadError.gameObject.SetActive(false);
            mParent.DownloadErrorSelected.gameObject.SetActive(false);
        }
    }
}
