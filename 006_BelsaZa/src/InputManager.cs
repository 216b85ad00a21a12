/*
 * Turns the first two screen touches into classified gestures (Tap, Touch, Drag, Trace, swipes,
 * Pinch) each frame and routes them either to per-object listeners or to callers that poll for
 * input. Update first copies Unity touch phases into the two InputTouchData slots, then classifies
 * each slot and lets screen zones or raycast-hit listeners claim exclusive ownership of the
 * gesture. While a slot has an owner, its public mCurrentInput reads None, so pollers see nothing
 * and only the owner matches through IsMyExclusiveInput. A global lock blanks polled input for
 * every instance ID not in the never-locked list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InputManager : MonoBehaviour 
{
    /// <summary>
    /// A registered screen area that claims chosen gesture types for itself; the rectangle is
    /// cached, so it must be rebuilt whenever the bounds or the camera projection change.
    /// </summary>
    private class ExclusiveZoneInput
    {
        /// <summary>
        /// Screen-space rectangle derived from _ScreenBounds through BoundsToScreenRect with
        /// Camera.main; this is what hit tests use, not the bounds themselves.
        /// </summary>
        private Rect _ExclusiveRectZone = new Rect();
        private Bounds _ScreenBounds = new Bounds();
		public ExclusiveZoneInputType ExclusiveType = ExclusiveZoneInputType.NoMatterHowIn;
		public List<InputRecorded> ExclusiveInputs = new List<InputRecorded>();

		public ExclusiveZoneInput(Bounds screenBounds, ExclusiveZoneInputType type, List<InputRecorded> exclusiveInputs)
		{
			ExclusiveType = type;
            ScreenBounds = screenBounds;
            _ExclusiveRectZone=screenBounds.BoundsToScreenRect(Camera.main);
			ExclusiveInputs = exclusiveInputs;
		}
		
        public Rect ExclusiveRectZone
        {
            get
            {
                return _ExclusiveRectZone;
            }
        }
		
		/// <summary>
		/// Assigning new bounds also recomputes the cached rectangle, so the two cannot drift apart
		/// through this setter.
		/// </summary>
		public Bounds ScreenBounds
		{
            get
            {
                return _ScreenBounds;
            }
            set
            {
                _ScreenBounds = value;
                UpdateRectZone();
            }
		}

        /// <summary>
        /// Called on its own by OnScreenRatioChange, where the bounds stay the same but the screen
        /// projection may have moved.
        /// </summary>
        public void UpdateRectZone()
        {
            _ExclusiveRectZone=_ScreenBounds.BoundsToScreenRect(Camera.main);
        }
    }

	//All the fallowing variables are serialized for debugging purposes //
	[SerializeField]
	bool mIsStandardInputLocked = false;
	/// <summary>
	/// A finished line whose TraceLength is at or below this counts as a Tap; while the finger is
	/// still down, a length below it counts as Touch.
	/// </summary>
	[SerializeField]
	float mTapMaximalLength = 10f;
	/// <summary>
	/// Largest off-axis drift allowed for a swipe: an x difference under this gives VerticalSwipe,
	/// or failing that a y difference under this gives HorizontalSwipe.
	/// </summary>
	[SerializeField]
	float mSwipeMaximalVariance = 50f;
	/// <summary>
	/// Minimum TraceLength per second of mTraceDuration for a finished line to count as a swipe
	/// rather than a Trace.
	/// </summary>
	[SerializeField]
	float mSwipeMinimalSpeed = 1000f;
	[SerializeField]
	int mRaycastLayerMask = 1;
	[SerializeField]
	float mRaycastLength = 2000f;
	[SerializeField]
	bool mIsDebugBoundingBoxOn = false;
	
	/// <summary>
	/// Every raycast in this class starts at the camera's ScreenToWorldPoint of a screen position
	/// and travels along this fixed world direction, not along a camera ray.
	/// </summary>
	[SerializeField]
	Vector3 mRaycastDirection = Vector3.forward;

	/// <summary>
	/// Exactly two touch slots: slot 0 follows Input.touches[0] and slot 1 follows
	/// Input.touches[1]; any further touches are ignored.
	/// </summary>
	InputTouchData[] mTouchData = new InputTouchData[] {new InputTouchData(), new InputTouchData()};
	/// <summary>
	/// Instance IDs that can still read polled input and match IsMyExclusiveInput while LockInput
	/// is true.
	/// </summary>
	List<int> mNeverLockedIDList = new List<int>();
    /// <summary>
    /// Object currently under the pointer, kept so UpdateOvering can send exit and enter messages
    /// when the object under it changes.
    /// </summary>
    GameObject mCurrentOverObject = null;

    /// <summary>
    /// Exclusive zones keyed by the instance ID given at registration; that key becomes the slot's
    /// mExclusiveInputID when the zone claims a gesture.
    /// </summary>
    Dictionary<int,ExclusiveZoneInput> mExclusiveZoneInput = new Dictionary<int,ExclusiveZoneInput>();

    public int RaycastLayerMask { get; set; }

	/// <summary>
	/// While true, GetInput returns None except for never-locked IDs, no listener or zone can take
	/// a new claim, and SetCurrentExclusivetInput does nothing.
	/// </summary>
	public bool LockInput
	{
		get { return mIsStandardInputLocked; }
		set { mIsStandardInputLocked = value; }
	}

    
    /// <summary>
    /// The serialized layer mask is overwritten here with the interactive, GUI and window layers.
    /// Each slot is told its own index, and its tap, trace, drag and touch listener tables are
    /// emptied, while the end-drag and end-touch tables are left as they are.
    /// </summary>
    public void Awake()
    {
        mRaycastLayerMask = PhysicLayerHelper.GetLayerMask(new PhysicsLayer[] { PhysicsLayer.InteractiveObject, PhysicsLayer.GUI, PhysicsLayer.Windows });
		mTouchData[0].mInputIndex = 0;
		mTouchData[1].mInputIndex = 1;
        for (int i = 0; i < mTouchData.Length; i++)
        {
            mTouchData[i].mTapListeners.Clear();
            mTouchData[i].mTraceListeners.Clear();
            mTouchData[i].mDragListeners.Clear();
            mTouchData[i].mTouchListeners.Clear();
        }
		DontDestroyOnLoad(this);
    }

	/// <summary>
	/// Removes only the exclusive zones; listeners, never-locked IDs and the slots' current
	/// ownership stay in place.
	/// </summary>
	public void ClearAllInputs()
	{ 
		mExclusiveZoneInput.Clear();
    }
    
	/// <summary>
	/// A second registration for the same instance ID is ignored, so changing a zone's bounds needs
	/// UpdateExclusiveBounds, and changing its type or gesture list needs a remove and re-add.
	/// </summary>
	public void AddExclusiveInputZone(int instanceID, Bounds screenBounds, ExclusiveZoneInputType exclusiveType, List<InputRecorded> exclusiveInputs)
    {
        if(!mExclusiveZoneInput.ContainsKey(instanceID)){
			mExclusiveZoneInput.Add(instanceID,new ExclusiveZoneInput(screenBounds,exclusiveType,exclusiveInputs));
		}
    }

    public void RemoveExclusiveInputZone(int instanceID)
    {
		if(mExclusiveZoneInput.ContainsKey(instanceID)){
			mExclusiveZoneInput.Remove(instanceID);
		}
    }

	/// <summary>
	/// Unknown IDs are ignored; for known ones the ScreenBounds setter also rebuilds the screen
	/// rectangle.
	/// </summary>
	public void UpdateExclusiveBounds(int instanceID, Bounds newBounds)
	{
        if (mExclusiveZoneInput.ContainsKey(instanceID))
        {
			mExclusiveZoneInput[instanceID].ScreenBounds = newBounds;
		}
	}

	/// <summary>
	/// The overloads without a touch ID always register on slot 0; touchID must be 0 or 1 or the
	/// array index throws.
	/// </summary>
	public void AddTapListener(int instanceID, Action listenerDelegate)
	{
		AddTapListener(0, instanceID, listenerDelegate);
	}

	/// <summary>
	/// Listeners are keyed by the GameObject instance ID that a raycast will return; delegates for
	/// the same ID are chained, so adding the same delegate twice makes it run twice per tap.
	/// </summary>
	public void AddTapListener(int touchID, int instanceID, Action listenerDelegate)
	{
		if(mTouchData[touchID].mTapListeners.ContainsKey(instanceID))
			mTouchData[touchID].mTapListeners[instanceID] += listenerDelegate;
		else
			mTouchData[touchID].mTapListeners.Add(instanceID, listenerDelegate);
	}

	public void AddTraceListener(int instanceID, Action listenerDelegate)
	{
		AddTraceListener(0, instanceID, listenerDelegate);
	}

	public void AddTraceListener(int touchID, int instanceID, Action listenerDelegate)
	{
		if(mTouchData[touchID].mTraceListeners.ContainsKey(instanceID))
			mTouchData[touchID].mTraceListeners[instanceID] += listenerDelegate;
		else
			mTouchData[touchID].mTraceListeners.Add(instanceID, listenerDelegate);
	}

	public void AddDragListener(int instanceID, Action listenerDelegate, Action endListenerDelegate = null)
	{
		AddDragListener(0, instanceID, listenerDelegate, endListenerDelegate);
	}
	
	/// <summary>
	/// Nothing is registered when listenerDelegate is null, not even a non-null end delegate; the
	/// end delegate is fired once when a drag this object owns stops being a Drag.
	/// </summary>
	public void AddDragListener(int touchID, int instanceID, Action listenerDelegate, Action endListenerDelegate = null)
	{
		if(listenerDelegate!=null)
		{
			if(mTouchData[touchID].mDragListeners.ContainsKey(instanceID))
				mTouchData[touchID].mDragListeners[instanceID] += listenerDelegate;
			else
				mTouchData[touchID].mDragListeners.Add(instanceID, listenerDelegate);
			if(endListenerDelegate!=null)
			{
				if(mTouchData[touchID].mEndDragListeners.ContainsKey(instanceID))
					mTouchData[touchID].mEndDragListeners[instanceID] += endListenerDelegate;
				else
					mTouchData[touchID].mEndDragListeners.Add(instanceID, endListenerDelegate);
			}
		}
	}

	public void AddTouchListener(int instanceID, Action listenerDelegate, Action endListenerDelegate = null)
	{
		AddTouchListener(0, instanceID, listenerDelegate, endListenerDelegate);
	}

	/// <summary>
	/// Same pairing rule as drag: a null main delegate skips the end delegate too, and the end
	/// delegate fires when the object's Touch gesture ends while it still owns the slot.
	/// </summary>
	public void AddTouchListener(int touchID, int instanceID, Action listenerDelegate, Action endListenerDelegate = null)
	{
		if(listenerDelegate!=null)
		{
			if(mTouchData[touchID].mTouchListeners.ContainsKey(instanceID))
				mTouchData[touchID].mTouchListeners[instanceID] += listenerDelegate;
			else
				mTouchData[touchID].mTouchListeners.Add(instanceID, listenerDelegate);
			if(endListenerDelegate!=null)
			{
				if(mTouchData[touchID].mEndTouchListeners.ContainsKey(instanceID))
					mTouchData[touchID].mEndTouchListeners[instanceID] += endListenerDelegate;
				else
					mTouchData[touchID].mEndTouchListeners.Add(instanceID, endListenerDelegate);
			}
		}
	}
	
	public void RemoveTapListener(int instanceID, Action listenerDelegate)
	{
		RemoveTapListener(0, instanceID, listenerDelegate);
	}

	/// <summary>
	/// Delegate subtraction removes the last matching occurrence; once the chain becomes empty the
	/// key is dropped, so the dictionary holds no null entries for TryGetValue to return.
	/// </summary>
	public void RemoveTapListener(int touchID, int instanceID, Action listenerDelegate)
	{
		if (mTouchData[touchID].mTapListeners.ContainsKey(instanceID))
		{
			mTouchData[touchID].mTapListeners[instanceID] -= listenerDelegate;
			if(mTouchData[touchID].mTapListeners[instanceID]==null)
				mTouchData[touchID].mTapListeners.Remove(instanceID);
		}
	}

	public void RemoveTraceListener(int instanceID, Action listenerDelegate)
	{
		RemoveTraceListener(0, instanceID, listenerDelegate);
	}

	public void RemoveTraceListener(int touchID, int instanceID, Action listenerDelegate)
	{
		if (mTouchData[touchID].mTraceListeners.ContainsKey(instanceID))
		{
			mTouchData[touchID].mTraceListeners[instanceID] -= listenerDelegate;
			if(mTouchData[touchID].mTraceListeners[instanceID]==null)
				mTouchData[touchID].mTraceListeners.Remove(instanceID);
		}
	}

	public void RemoveDragListener(int instanceID, Action listenerDelegate, Action endListenerDelegate = null)
	{
		RemoveDragListener(0, instanceID, listenerDelegate, endListenerDelegate);
	}

	/// <summary>
	/// End-drag removal happens only when listenerDelegate is non-null, which matches the way
	/// AddDragListener registers the pair.
	/// </summary>
	public void RemoveDragListener(int touchID, int instanceID, Action listenerDelegate, Action endListenerDelegate = null)
	{
		if(listenerDelegate!=null)
		{
			if (mTouchData[touchID].mDragListeners.ContainsKey(instanceID))
			{
				mTouchData[touchID].mDragListeners[instanceID] -= listenerDelegate;
				if(mTouchData[touchID].mDragListeners[instanceID]==null)
					mTouchData[touchID].mDragListeners.Remove(instanceID);
			}
			if(endListenerDelegate!=null)
				if (mTouchData[touchID].mEndDragListeners.ContainsKey(instanceID))
				{
					mTouchData[touchID].mEndDragListeners[instanceID] -= endListenerDelegate;
					if(mTouchData[touchID].mEndDragListeners[instanceID]==null)
						mTouchData[touchID].mEndDragListeners.Remove(instanceID);
				}
		}
	}

	public void RemoveTouchListener(int instanceID, Action listenerDelegate, Action endListenerDelegate = null)
	{
		RemoveTouchListener(0, instanceID, listenerDelegate, endListenerDelegate);
	}

	/// <summary>
	/// Unlike RemoveDragListener, the end delegate here is removed even when listenerDelegate is
	/// null.
	/// </summary>
	public void RemoveTouchListener(int touchID, int instanceID, Action listenerDelegate, Action endListenerDelegate = null)
	{
		if(listenerDelegate!=null)
		{
			if (mTouchData[touchID].mTouchListeners.ContainsKey(instanceID))
			{
				mTouchData[touchID].mTouchListeners[instanceID] -= listenerDelegate;
				if(mTouchData[touchID].mTouchListeners[instanceID]==null)
					mTouchData[touchID].mTouchListeners.Remove(instanceID);
			}
		}
		if(endListenerDelegate!=null)
			if (mTouchData[touchID].mEndTouchListeners.ContainsKey(instanceID))
			{
				mTouchData[touchID].mEndTouchListeners[instanceID] -= endListenerDelegate;
				if(mTouchData[touchID].mEndTouchListeners[instanceID]==null)
					mTouchData[touchID].mEndTouchListeners.Remove(instanceID);
			}
	}

	/// <summary>
	/// Casts from the current Input.mousePosition, not from the trace start, and calls the tap
	/// chain of the hit object only if the slot is unowned or already owned by that object. It
	/// returns the hit ID when a listener ran and -1 otherwise.
	/// </summary>
	int TapOnListeners(int touchID)
	{
		if (Camera.main != null)
		{
			Vector3 worldRayOrigin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Ray ray = new Ray(worldRayOrigin, mRaycastDirection);
			RaycastHit hit;
			
			if(Physics.Raycast(ray,out hit, mRaycastLength, mRaycastLayerMask))
			{
				int hitID = hit.transform.gameObject.GetInstanceID();
				if (mTouchData[touchID].mExclusiveInputID == -1 || hitID == mTouchData[touchID].mExclusiveInputID)
				{
					Action action = null;
					if(mTouchData[touchID].mTapListeners.TryGetValue(hitID, out action))
					{
						action.Invoke();
						return hitID;
					}
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Same as a tap, but the ray starts at the point where the trace began, so a swipe belongs to
	/// whatever was under the finger when it went down.
	/// </summary>
	int TraceOnListeners(int touchID)
	{
		if (Camera.main != null)
		{
			Vector3 worldRayOrigin = Camera.main.ScreenToWorldPoint(mTouchData[touchID].mTraceStartPosition);
			Ray ray = new Ray(worldRayOrigin, mRaycastDirection);
			RaycastHit hit;
			
			if(Physics.Raycast(ray,out hit, mRaycastLength, mRaycastLayerMask))
			{
				int hitID = hit.transform.gameObject.GetInstanceID();
				if (mTouchData[touchID].mExclusiveInputID == -1 || hitID == mTouchData[touchID].mExclusiveInputID)
				{
					Action action = null;
					if(mTouchData[touchID].mTraceListeners.TryGetValue(hitID, out action))
					{
						action.Invoke();
						return hitID;
					}
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// The raycast happens once per gesture: the first hit sets mIsDragListenerVerified, so later
	/// frames reuse mCurrentDragListener even after the finger leaves the object. A miss leaves the
	/// flag false and the cast is retried next frame.
	/// </summary>
	int DragOnListeners(int touchID)
	{
		if (Camera.main != null)
		{
			if (!mTouchData[touchID].mIsDragListenerVerified)
			{
				Vector3 worldRayOrigin = Camera.main.ScreenToWorldPoint(mTouchData[touchID].mTraceStartPosition);
				Ray ray = new Ray(worldRayOrigin, mRaycastDirection);
				RaycastHit hit;

				if(Physics.Raycast(ray, out hit, mRaycastLength, mRaycastLayerMask))
				{
					// The flag is set on any hit, even one refused by the ownership check below,
					// so such a gesture keeps mCurrentDragListener at -1 and raycasts no further.
					mTouchData[touchID].mIsDragListenerVerified = true;
					int hitID = hit.transform.gameObject.GetInstanceID();
					if (mTouchData[touchID].mExclusiveInputID == -1 || hitID == mTouchData[touchID].mExclusiveInputID)
					{
						mTouchData[touchID].mCurrentDragListener = hitID;
					}
				}
			}
			// Runs every frame while the gesture stays a Drag, as long as the chosen object still
			// has a listener registered.
			if(mTouchData[touchID].mCurrentDragListener != -1)
			{
				Action action = null;
				if(mTouchData[touchID].mDragListeners.TryGetValue(mTouchData[touchID].mCurrentDragListener, out action))
				{
					action.Invoke();
					return mTouchData[touchID].mCurrentDragListener;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Same one-time raycast and per-frame call as DragOnListeners, using the touch listener table
	/// and its own verified flag.
	/// </summary>
	int TouchOnListeners(int touchID)
	{
		if (Camera.main != null)
		{
			if (!mTouchData[touchID].mIsTouchListenerVerified)
			{
				Vector3 worldRayOrigin = Camera.main.ScreenToWorldPoint(mTouchData[touchID].mTraceStartPosition);
				Ray ray = new Ray(worldRayOrigin, mRaycastDirection);
				RaycastHit hit;
				
				if(Physics.Raycast(ray,out hit, mRaycastLength, mRaycastLayerMask))
				{
					mTouchData[touchID].mIsTouchListenerVerified = true;
					int hitID = hit.transform.gameObject.GetInstanceID();
					if (mTouchData[touchID].mExclusiveInputID == -1 || hitID == mTouchData[touchID].mExclusiveInputID)
					{
						mTouchData[touchID].mCurrentTouchListener = hitID;
					}
				}
			}
			if(mTouchData[touchID].mCurrentTouchListener != -1)
			{
				Action action = null;
				if(mTouchData[touchID].mTouchListeners.TryGetValue(mTouchData[touchID].mCurrentTouchListener, out action))
				{
					action.Invoke();
					return mTouchData[touchID].mCurrentTouchListener;
				}
			}
		}		
		return -1;
	}

    public bool IsStandardInputRecorded(InputRecorded input)
    {
        return IsStandardInputRecorded(input, 0, -1);
    }
	
    public bool IsStandardInputRecorded(InputRecorded input, int index)
    {
        return IsStandardInputRecorded(input, index, -1);
    }

	/// <summary>
	/// Groups Trace and both swipe types so callers can ask for any moving gesture with one value.
	/// </summary>
	public bool IsTraceOrSwipe(InputRecorded input)
    {
		if(input == InputRecorded.Trace || input ==InputRecorded.HorizontalSwipe || input == InputRecorded.VerticalSwipe){
			return true;
		}else{
			return false;
		}
    }
    
    /// <summary>
    /// Checks the input after ownership and lock filtering; TraceOrSwipe works as a wildcard, so
    /// asking for it is true when the current input is Trace, HorizontalSwipe or VerticalSwipe.
    /// </summary>
    public bool IsStandardInputRecorded(InputRecorded input, int touchIndex, int neverLockinstanceID)
    {
		InputRecorded currInput = GetInput(touchIndex, neverLockinstanceID);
        if (input == currInput)
        {
            return true;
        }
		else if (input == InputRecorded.TraceOrSwipe && IsTraceOrSwipe(currInput))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

	InputRecorded GetStandardInput()
	{
		return GetInput(0, -1);
	}

	InputRecorded GetStandardInput(int touchIndex)
	{
		return GetInput(touchIndex, -1);
	}

    /// <summary>
    /// With the lock on, only a real ID (not -1) that is in mNeverLockedIDList sees the slot's
    /// input. For example, ID 42 in the list gets the gesture while IsStandardInputRecorded(input)
    /// with -1 gets None.
    /// </summary>
    InputRecorded GetInput(int touchIndex, int neverLockinstanceID)
    {
        if (!mIsStandardInputLocked || (mIsStandardInputLocked && neverLockinstanceID != -1 && mNeverLockedIDList.Contains(neverLockinstanceID)))
        {
            return mTouchData[touchIndex].mCurrentInput;
        }
        else
        {
            return InputRecorded.None;
        }
    }

	/// <summary>
	/// Resets the slot through its ResetLineRecordingInfos, so the next frame's classification
	/// starts from that reset state.
	/// </summary>
	public void ConsumeInput(int touchIndex = 0)
	{
		mTouchData[touchIndex].ResetLineRecordingInfos();
	}

	public InputTouchData GetInputData()
	{
		return GetInputData(0);
	}

	/// <summary>
	/// Returns the live slot object itself; writes through it change the state this manager
	/// classifies on the next frame.
	/// </summary>
	public InputTouchData GetInputData(int touchIndex)
	{
		return mTouchData[touchIndex];
	}

	public void AddNeverLockedinstanceID(int instanceID)
	{
		if (!mNeverLockedIDList.Contains(instanceID))
		{
			mNeverLockedIDList.Add(instanceID);
		}
	}

	public void RemoveNeverLockedinstanceID(int instanceID)
	{
		if (mNeverLockedIDList.Contains(instanceID))
		{
			mNeverLockedIDList.Remove(instanceID);
		}
	}

    /// <summary>
    /// Takes over the slot for instanceID and hides the gesture from pollers right away, without
    /// waiting for the next Update; nothing happens while LockInput is true.
    /// </summary>
    public void SetCurrentExclusivetInput(int instanceID, int touchID)
    {
        if (!mIsStandardInputLocked)
        {
			mTouchData[touchID].mCurrentInput = InputRecorded.None;
			mTouchData[touchID].mExclusiveInputID = instanceID;
        }
    }
    
    /// <summary>
    /// Gives up ownership and at once restores the raw gesture as the polled input for this frame.
    /// </summary>
    public void RemoveExclusiveCurrentInput(int touchID)
    {
		mTouchData[touchID].mCurrentInput = mTouchData[touchID].mCurrentExclusiveInput;
		mTouchData[touchID].mExclusiveInputID = -1;
    }

    /// <summary>
    /// True only when instanceID owns the slot and the raw gesture is exactly the one asked about;
    /// there is no TraceOrSwipe wildcard here.
    /// </summary>
    public bool IsMyExclusiveInput(int instanceID, int touchID, InputRecorded input)
    {
        if (!mIsStandardInputLocked || (mIsStandardInputLocked && mNeverLockedIDList.Contains(instanceID)))
        {
			if (mTouchData[touchID].mExclusiveInputID == instanceID && input == mTouchData[touchID].mCurrentExclusiveInput)
                return true;
        }
        return false;
    }
    
	/// <summary>
	/// A successful tap listener becomes the slot owner, which also sets mCurrentInput to None
	/// later in UpdateTouchData.
	/// </summary>
	void CheckIsTapOnListeners(int touchID)
	{
		if(!mIsStandardInputLocked && mTouchData[touchID].mCurrentExclusiveInput ==  InputRecorded.Tap)
        {
			int resultTapOn = TapOnListeners(touchID);
            if (resultTapOn!=-1){
				mTouchData[touchID].mExclusiveInputID = resultTapOn; 
            }
        }
    }

	void CheckIsTraceOnListeners(int touchID)
	{
		if (!mIsStandardInputLocked && IsTraceOrSwipe(mTouchData[touchID].mCurrentExclusiveInput))
		{
			int resultTraceOn = TraceOnListeners(touchID);
			if(resultTraceOn != -1)
			{
				mTouchData[touchID].mExclusiveInputID = resultTraceOn; 
			}
		}
	}

	/// <summary>
	/// The second block ends a drag: once the raw gesture is no longer Drag, the end delegate fires
	/// only if the drag listener still owns the slot, and the remembered listener is cleared either
	/// way.
	/// </summary>
	void CheckIsDragOnListeners(int touchID)
	{
		if (!mIsStandardInputLocked && mTouchData[touchID].mCurrentExclusiveInput ==  InputRecorded.Drag)
        {
			int resultDragOn = DragOnListeners(touchID);
            if (resultDragOn!=-1){
				mTouchData[touchID].mExclusiveInputID = resultDragOn;
            }
        }
		if(mTouchData[touchID].mCurrentDragListener!=-1 && mTouchData[touchID].mCurrentExclusiveInput != InputRecorded.Drag){
			if(mTouchData[touchID].mExclusiveInputID == mTouchData[touchID].mCurrentDragListener){
				mTouchData[touchID].mExclusiveInputID=-1;
				if(mTouchData[touchID].mEndDragListeners.ContainsKey(mTouchData[touchID].mCurrentDragListener)){
					mTouchData[touchID].mEndDragListeners[mTouchData[touchID].mCurrentDragListener].Invoke();
				}
			}
			mTouchData[touchID].mCurrentDragListener=-1;
		}
    }

	/// <summary>
	/// Like the drag ending, but the Touch ending applies whenever the raw gesture is not Touch,
	/// including the frame it turns into a Drag, so the end-touch delegate fires as the finger
	/// starts moving.
	/// </summary>
	void CheckIsTouchOnListeners(int touchID)
	{
		if (!mIsStandardInputLocked && mTouchData[touchID].mCurrentExclusiveInput ==  InputRecorded.Touch)
        {
			int resultTouchOn = TouchOnListeners(touchID);
            if (resultTouchOn!=-1){
				mTouchData[touchID].mExclusiveInputID = resultTouchOn;
            }
        }
		if(mTouchData[touchID].mCurrentExclusiveInput !=InputRecorded.Touch){
			if(mTouchData[touchID].mCurrentTouchListener!=-1 && mTouchData[touchID].mCurrentTouchListener!=-1 && mTouchData[touchID].mExclusiveInputID == mTouchData[touchID].mCurrentTouchListener){
				mTouchData[touchID].mExclusiveInputID=-1;
				if(mTouchData[touchID].mEndTouchListeners.ContainsKey(mTouchData[touchID].mCurrentTouchListener)){
					mTouchData[touchID].mEndTouchListeners[mTouchData[touchID].mCurrentTouchListener].Invoke();
				}
			}
			mTouchData[touchID].mCurrentTouchListener=-1;
		}
    }

	/// <summary>
	/// Zones are checked before any listener, so a zone that claims a gesture blocks every listener
	/// whose hit object ID differs from the zone key.
	/// </summary>
	void CheckIsExclusiveZoneInput(int touchID)
    {
        if (!mIsStandardInputLocked && mTouchData[touchID].mCurrentExclusiveInput !=  InputRecorded.None)
        {
            //Check Actual exclusive zone
            if (mTouchData[touchID].mExclusiveInputID != -1 && mExclusiveZoneInput.ContainsKey(mTouchData[touchID].mExclusiveInputID) && !mExclusiveZoneInput[mTouchData[touchID].mExclusiveInputID].ExclusiveInputs.Contains(mTouchData[touchID].mCurrentExclusiveInput))
            {
                // The owning zone does not accept the new gesture type, so the claim is released
                // and the search below can give it to another zone or to a listener.
                mTouchData[touchID].mExclusiveInputID=-1;
            }
            //Check if there is exclusive Input zone
            if (mTouchData[touchID].mExclusiveInputID == -1)
            {
                // Dictionary enumeration order decides between overlapping zones; the first zone
                // that accepts the gesture and contains the relevant point wins. CheckStartPoint
                // tests where the finger went down, and NoMatterHowIn tests where it is now or
                // ended.
                foreach(KeyValuePair<int,ExclusiveZoneInput> kvp in mExclusiveZoneInput)
                {
					if (kvp.Value.ExclusiveInputs.Contains(mTouchData[touchID].mCurrentExclusiveInput))
                    {
						if(kvp.Value.ExclusiveType==ExclusiveZoneInputType.CheckStartPoint)
						{
							if(kvp.Value.ExclusiveRectZone.Contains(mTouchData[touchID].mTraceStartPosition))
							{
								mTouchData[touchID].mExclusiveInputID = kvp.Key;
								break;
							}
						}else if (kvp.Value.ExclusiveType == ExclusiveZoneInputType.NoMatterHowIn)
						{
							if(kvp.Value.ExclusiveRectZone.Contains(mTouchData[touchID].mTraceEndPosition))
							{
								mTouchData[touchID].mExclusiveInputID = kvp.Key;
								break;
							}
						}
                    }
                }
            }
        }
    }

	/// <summary>
	/// Order matters: classification comes first, zones get the first claim on ownership, listeners
	/// follow, and only then is the polled mCurrentInput worked out from the final owner.
	/// </summary>
	void UpdateTouchData(int touchID)
	{
		if (mTouchData[touchID].mIsLineRecording)
		{
			mTouchData[touchID].mTraceDuration += Time.deltaTime;
		}

		// A slot marked Pinch by Update keeps that value, so InterpretInput cannot overwrite it
		// while the two-finger gesture lasts.
		if (mTouchData[touchID].mCurrentExclusiveInput != InputRecorded.Pinch)
		{
			// InterpretInput reads mCurrentExclusiveInput, so it still sees the previous frame's
			// value here; that is how a Drag stays a Drag.
			mTouchData[touchID].mCurrentExclusiveInput = InterpretInput(touchID);
		}

		CheckIsExclusiveZoneInput(touchID);
		CheckIsTouchOnListeners(touchID);
		CheckIsTapOnListeners(touchID);
		CheckIsDragOnListeners(touchID);
		CheckIsTraceOnListeners(touchID);
		
		// An owned slot shows None to pollers; the owner finds its gesture through
		// IsMyExclusiveInput instead.
		if (mTouchData[touchID].mExclusiveInputID == -1)
		{
			mTouchData[touchID].mCurrentInput = mTouchData[touchID].mCurrentExclusiveInput;
		}
		else
		{
			mTouchData[touchID].mCurrentInput = InputRecorded.None;
		}
	}

	public void Update()
	{
		UpdateInputRecording();
		UpdateTouchData(0);
		UpdateTouchData(1);
		// With both fingers down, both slots are forced to Pinch after normal classification,
		// overriding any ownership result. On the first frame where they are not both down, both
		// slots are reset and the pinch ends.
		if (mTouchData[0].mIsLineRecording && mTouchData[1].mIsLineRecording)
		{
			mTouchData[0].mCurrentExclusiveInput = InputRecorded.Pinch;
			mTouchData[0].mCurrentInput = InputRecorded.Pinch;
			mTouchData[1].mCurrentExclusiveInput = InputRecorded.Pinch;
			mTouchData[1].mCurrentInput = InputRecorded.Pinch;
		}
		else if (mTouchData[0].mCurrentExclusiveInput == InputRecorded.Pinch || mTouchData[1].mCurrentExclusiveInput == InputRecorded.Pinch)
		{
			//All Done... now setting all back to normal.
			mTouchData[0].ResetLineRecordingInfos();
			mTouchData[1].ResetLineRecordingInfos();
		}
        // Debug aid that draws each zone's bounds as a green rectangle in x and y at the depth of
        // the camera's z plus its near clip distance.
        if(mIsDebugBoundingBoxOn){
            foreach(KeyValuePair<int,ExclusiveZoneInput> kvp in mExclusiveZoneInput)
            {

                Bounds screenZone=kvp.Value.ScreenBounds;
                float customNearClip=Camera.main.transform.position.z+Camera.main.nearClipPlane;

                Debug.DrawLine(new Vector3(screenZone.min.x,screenZone.min.y,customNearClip), new Vector3(screenZone.max.x, screenZone.min.y,customNearClip), Color.green);
                Debug.DrawLine(new Vector3(screenZone.min.x,screenZone.max.y,customNearClip), new Vector3(screenZone.max.x, screenZone.max.y,customNearClip), Color.green);

                Debug.DrawLine(new Vector3(screenZone.min.x,screenZone.min.y,customNearClip), new Vector3(screenZone.min.x, screenZone.max.y,customNearClip), Color.green);
                Debug.DrawLine(new Vector3(screenZone.max.x,screenZone.min.y,customNearClip), new Vector3(screenZone.max.x, screenZone.max.y,customNearClip), Color.green);
            }
        }
        // Hover tracking runs last and does not depend on touch slots, ownership or the lock.
        UpdateOvering();
	}

    /// <summary>
    /// Sends CustomOnOverEnter to a newly hovered object after CustomOnOverExit to the previous
    /// one, CustomOnOver each frame it stays under the pointer, and CustomOnOverExit when nothing
    /// is hit. DontRequireReceiver lets objects without these methods be hovered without errors.
    /// </summary>
    void UpdateOvering()
    {
		if (Camera.main != null)
		{
			Vector3 worldRayOrigin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Ray ray = new Ray(worldRayOrigin, mRaycastDirection);
			RaycastHit hit;

			if (Physics.Raycast(ray, out hit, mRaycastLength, mRaycastLayerMask))
			{
				GameObject go = hit.transform.gameObject;

				if (mCurrentOverObject != go)
				{
					if (mCurrentOverObject != null)
					{
						mCurrentOverObject.SendMessage("CustomOnOverExit", SendMessageOptions.DontRequireReceiver);
					}
					go.SendMessage("CustomOnOverEnter", SendMessageOptions.DontRequireReceiver);
					mCurrentOverObject = go;
				}
				else
				{
					mCurrentOverObject.SendMessage("CustomOnOver", SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				if (mCurrentOverObject != null)
				{
					mCurrentOverObject.SendMessage("CustomOnOverExit", SendMessageOptions.DontRequireReceiver);
					mCurrentOverObject = null;
				}
			}
		}
    }

	/// <summary>
	/// Unity does not call a method by this name on its own, so the per-slot late updates run only
	/// when this is invoked explicitly.
	/// </summary>
	public void LateUpdateInput()
	{
		mTouchData[0].LateUpdateInput();
		mTouchData[1].LateUpdateInput();
	}

    /// <summary>
    /// Copies Unity touch phases into the two slots; the slot objects are shared references, so
    /// writes through touchData1 and touchData2 change mTouchData. With no touches, nothing is
    /// written and the last state remains.
    /// </summary>
    private void UpdateInputRecording()
	{
		InputTouchData touchData1 = mTouchData[0];
		InputTouchData touchData2 = mTouchData[1];

		if (Input.touches.Length > 0)
		{
            touchData1.mCurrentCursorPosition = Input.touches[0].position;
            if (Input.touches.Length > 1) touchData2.mCurrentCursorPosition = Input.touches[1].position;

			// A new touch resets the delta and sets the start, end and previous end to the same
			// point, which gives a TraceLength of zero in that frame.
			if (Input.touches[0].phase == TouchPhase.Began)
			{
				touchData1.mTraceDelta = Vector2.zero;
				touchData1.mIsNewTraceJustStarted = true;
				touchData1.mTraceStartWorldPositionProcessed = false;
				touchData1.mTraceStartPosition = (Vector3)Input.touches[0].position;
				touchData1.mTraceEndPosition = (Vector3)Input.touches[0].position;
				touchData1.mTracePreviousEndPosition = touchData1.mTraceEndPosition;
				touchData1.mIsLineRecording = true;
			}
			else if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[0].phase == TouchPhase.Stationary)
			{
				touchData1.mIsNewTraceJustStarted = false;
				touchData1.mTraceDelta = Input.touches[0].deltaPosition;
				touchData1.mTracePreviousEndPosition = touchData1.mTraceEndPosition;
				touchData1.mTraceEndPosition = (Vector3)Input.touches[0].position;

				// The direction runs from the start point to the current point, not from the
				// previous frame; it is normalized only when non-zero.
				touchData1.mTraceDirection = touchData1.mTraceEndPosition - touchData1.mTraceStartPosition;
				if (touchData1.mTraceDirection.sqrMagnitude > 0) touchData1.mTraceDirection.Normalize();
			}
			else if (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
			{
				// The line finishes only if it was recording, so a repeated Ended or Canceled
				// phase does not raise mIsTraceReady a second time.
				if (touchData1.mIsLineRecording)
				{
					touchData1.mTracePreviousEndPosition = touchData1.mTraceEndPosition;
					touchData1.mTraceEndPosition = (Vector3)Input.touches[0].position;
					touchData1.mIsNewTraceJustStarted = false;
					touchData1.mIsLineRecording = false;
					touchData1.mIsTraceReady = true;
					
					touchData1.mTraceDirection = touchData1.mTraceEndPosition - touchData1.mTraceStartPosition;
					touchData1.mTraceDirection.Normalize();
				}
			}

			// The second slot mirrors the first, using Input.touches[1].
			if (Input.touches.Length > 1)
			{
				if (Input.touches[1].phase == TouchPhase.Began)
				{
					touchData2.mTraceDelta = Vector2.zero;
					touchData2.mIsNewTraceJustStarted = true;
					touchData2.mTraceStartWorldPositionProcessed = false;
					touchData2.mTraceStartPosition = (Vector3)Input.touches[1].position;
					touchData2.mTraceEndPosition = (Vector3)Input.touches[1].position;
					touchData2.mTracePreviousEndPosition = touchData2.mTraceEndPosition;
					touchData2.mIsLineRecording = true;
				}
				else if (Input.touches[1].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Stationary)
				{
					touchData2.mTraceDelta = Input.touches[1].deltaPosition;
					touchData2.mIsNewTraceJustStarted = false;
					touchData2.mTracePreviousEndPosition = touchData2.mTraceEndPosition;
					touchData2.mTraceEndPosition = (Vector3)Input.touches[1].position;

					touchData2.mTraceDirection = touchData2.mTraceEndPosition - touchData2.mTraceStartPosition;
					if (touchData2.mTraceDirection.sqrMagnitude > 0) touchData2.mTraceDirection.Normalize();
				}
				else if (Input.touches[1].phase == TouchPhase.Ended || Input.touches[1].phase == TouchPhase.Canceled)
				{
					if (touchData2.mIsLineRecording)
					{
						touchData2.mTracePreviousEndPosition = touchData2.mTraceEndPosition;
						touchData2.mTraceEndPosition = (Vector3)Input.touches[1].position;
						touchData2.mIsNewTraceJustStarted = false;
						touchData2.mIsLineRecording = false;
						touchData2.mIsTraceReady = true;

						touchData2.mTraceDirection = touchData2.mTraceEndPosition - touchData2.mTraceStartPosition;
						touchData2.mTraceDirection.Normalize();
					}
				}
			}
		}
    }

	/// <summary>
	/// Finished lines become Tap, swipe or Trace. For example, a TraceLength of 300 in 0.2 seconds
	/// is 1500 per second, above 1000; an x drift of 30 is under 50, so it is a VerticalSwipe.
	/// </summary>
	InputRecorded InterpretInput(int touchIndex)
	{
		if (mTouchData[touchIndex].mIsTraceReady)
		{
			if (mTouchData[touchIndex].TraceLength <= mTapMaximalLength)
			{
				return InputRecorded.Tap;
			}
			else if ((mTouchData[touchIndex].TraceLength / mTouchData[touchIndex].mTraceDuration) > mSwipeMinimalSpeed)
			{
				// The vertical test runs first, so a fast diagonal with both drifts under 50 is
				// reported as VerticalSwipe.
				if (Mathf.Abs(mTouchData[touchIndex].mTraceStartPosition.x - mTouchData[touchIndex].mTraceEndPosition.x) < mSwipeMaximalVariance)
				{
					return InputRecorded.VerticalSwipe;
				}
				else if (Mathf.Abs(mTouchData[touchIndex].mTraceStartPosition.y - mTouchData[touchIndex].mTraceEndPosition.y) < mSwipeMaximalVariance)
				{
					return InputRecorded.HorizontalSwipe;
				}
			}
			// Fast lines that are neither vertical nor horizontal enough also fall through to
			// Trace.
			return InputRecorded.Trace;
		}
		else
		{
			// A finger still down is Touch while TraceLength stays under the tap length. Once it
			// counts as Drag, the previous-frame check keeps it Drag even if the finger moves back
			// near its start.
			if (mTouchData[touchIndex].mIsLineRecording)
			{
				// Décrit le comportement pour un mouvement sans filtarge de doigt
				// Quand le doigt touche on renvoi un Touch
                if(mTouchData[touchIndex].mCurrentExclusiveInput !=  InputRecorded.Drag && mTouchData[touchIndex].TraceLength < mTapMaximalLength)
                {
                    return InputRecorded.Touch;
                }else
                {
                    return InputRecorded.Drag;
                }

			}
		}
		return InputRecorded.None;
	}
    
    /// <summary>
    /// Zone rectangles are cached in screen space, so they must be rebuilt here after the screen or
    /// camera projection changes, or hit tests use the old rectangles.
    /// </summary>
    public void OnScreenRatioChange()
    {
        foreach (KeyValuePair<int, ExclusiveZoneInput> kvp in mExclusiveZoneInput)
        {
           kvp.Value.UpdateRectZone();
        }
    }
}
