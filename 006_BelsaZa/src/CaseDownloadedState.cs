/// <summary>
/// Shows the downloaded image, choosing the selected variant when the parent marker is selected.
/// </summary>
public class CaseDownloadedState : CaseDownloadState {
    public override void EnterState(WorldmapMarkerUnlocked parent) {
        base.EnterState(parent);
        if (!mParent.IsSelected) {
            mParent.DownloadedObj.SetActive(true);
        } else {
            mParent.DownloadedSelectedObj.SetActive(true);
        }
    }
}
