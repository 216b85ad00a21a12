/*
 * While Drag is true, reports this object's position to the assigned cursor every frame, and
 * raises begin or end drag callbacks whenever Drag changes value.
 */
using UnityEngine;

public class CursorManipulator : MonoBehaviour {
	private IManipulableCursor mCursor;
	private Transform mTransform;
	private bool mDrag = false;

	public IManipulableCursor Cursor {
		set {
			mCursor = value;
		}
	}

	public bool Drag {
		get {
			return mDrag;
		}

		set {
			if (mDrag != value) {
				// Notified before the field changes, and only on an actual change.
				OnDragChanged (value);
				mDrag = value;
			}
		}
	}

	// Use this for initialization
	void Start () {
		mTransform = transform;
	}

	// Update is called once per frame
	void Update () {
		if (Drag) {
			mCursor.OnDrag (mTransform.position);
		}
	}

	private void OnDragChanged(bool drag){
		if (drag) {
			mCursor.OnBeginDrag ();
		} else {
			mCursor.OnEndDrag ();
		}
	}
}
