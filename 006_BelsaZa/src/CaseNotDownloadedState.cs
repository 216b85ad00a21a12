/// <summary>
/// Shows only the not-downloaded image, choosing the selected variant when the parent marker is
/// selected.
/// </summary>
public class CaseNotDownloadedState : CaseDownloadState {
    public override void EnterState(WorldmapMarkerUnlocked parent) {
        base.EnterState(parent);

        if (mParent.IsSelected) {
            mParent.NotDownloadedSelectedObj.SetActive(true);
        } else {
            mParent.NotDownloadedObj.SetActive(true);
            
        }
    }
}
