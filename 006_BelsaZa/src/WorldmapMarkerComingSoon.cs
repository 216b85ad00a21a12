/*
 * Coming-soon state: hides the case number and shadow that the base shows, and forwards clicks
 * while active.
 */
using BelsaZa;


public class WorldmapMarkerComingSoon : WorldmapMarkerState {
	public override void EnterState(IWorldmapMarkerView view) {
		base.EnterState(view);
		mCaseNumber.gameObject.SetActive(false);
		mShadow.gameObject.SetActive(false);
	}

	public override void OnClick() {
		if (gameObject.activeSelf && mView != null) {
			mView.OnClicked();
		}
	}
}
