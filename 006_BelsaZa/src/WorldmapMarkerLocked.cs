/*
 * Locked state: base layout with the case number shown; forwards clicks while active and bound.
 */
using BelsaZa;


public class WorldmapMarkerLocked : WorldmapMarkerState {
	public override void EnterState(IWorldmapMarkerView view) {
		base.EnterState(view);
		
		mCaseNumber.gameObject.SetActive(true);
	}

	public override void OnClick() {
		if (gameObject.activeSelf && mView != null) {
			mView.OnClicked();
		}
	}
}
