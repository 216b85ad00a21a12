/*
 * Animated step between two marker states. SetTranstion with a clip name must run first, because
 * EnterState uses the stored view, previous state and clip rather than its argument. Entering
 * shows the previous state and plays the clip on the marker node. When ActionAnimEnd fires, or at
 * once if the clip is missing, the handler unsubscribes and asks the view to change to the next
 * state.
 */
using BelsaZa;
using UnityEngine;
using Animation = UnityEngine.Animation;


public class WorldmapMarkerTransition : WorldmapMarkerState {
    // Transition vars
    private WorldmapMarkerState mPreviousState;
    private WorldmapMarkerState mNextState;
	private string mTransitionAnimationName;
	private string mAnimName;

	public void SetTranstion(IWorldmapMarkerView view, WorldmapMarkerState previousState, WorldmapMarkerState nextState, string animName) {
        // Transition vars
        mPreviousState = previousState;
        mNextState = nextState;
		mView = view;
		mAnimName = animName;
    }
	
	public override void EnterState(IWorldmapMarkerView view) {
        mPreviousState.EnterState(view);
        mView.MarkerNode.GetComponent<ActionAnimEnd>().OnAnimEnd += OnAnimEnd;
        Animation anim = mView.MarkerNode.GetComponent<Animation>();
        if (anim.GetClip(mAnimName) != null) {
            anim.Play(mAnimName);
        } else {
			OnAnimEnd();
        }
	}
	
	public override void LeaveState(IWorldmapMarkerView view) {
		mPreviousState.LeaveState(view);
	}

	public void OnAnimEnd() {
        mView.MarkerNode.GetComponent<ActionAnimEnd>().OnAnimEnd -= OnAnimEnd;
        mView.ChangeState(mNextState);
	}
}
