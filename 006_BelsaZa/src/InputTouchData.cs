/*
 * Holds the per-touch state of one input: where a trace started and ended in screen space, its
 * timing and gesture flags, and listener tables keyed by int for tap, trace, drag, touch and their
 * end events. The world-space and length properties compute their values lazily through
 * Camera.main and cache them behind the *Processed flags, so repeated reads cost one conversion.
 * LateUpdateInput is meant to run once per frame after the values are read: it clears most of
 * those flags so the next frame recomputes, and once a trace is ready it wipes the recording state
 * through ResetLineRecordingInfos.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputTouchData 
{
    public int mInputIndex;
    public InputRecorded mCurrentInput;
    public InputRecorded mCurrentExclusiveInput;
    /// <summary>
    /// -1 means no exclusive input; ResetLineRecordingInfos puts it back to -1.
    /// </summary>
    public int mExclusiveInputID = -1;
    //Position info
    public Vector3 mTraceEndPosition = Vector3.zero;
    public Vector3 mTraceStartPosition = Vector3.zero;
    public Vector3 mTraceDirection = Vector3.zero;
    public Vector2 mTraceDelta = Vector2.zero;
    public float mTraceDuration;
    public Vector2 mCurrentCursorPosition = Vector2.zero;
    public Vector3 mTracePreviousEndPosition = Vector3.zero;
    public bool mIsLineRecording;
    public bool mIsTraceReady;
    public bool mIsNewTraceJustStarted;
    public bool mTraceStartWorldPositionProcessed;
    public bool mTraceEndWorldPositionProcessed;
    public bool mCurrentWorldTraceLengthProcessed;
    public bool mCurrentTraceLengthProcessed;
    public bool mCurrentWorldDeltaProcessed;

    /// <summary>
    /// Each table maps an int id to a callback; mCurrentDragListener and mCurrentTouchListener
    /// below hold -1 when no listener is selected.
    /// </summary>
    public Dictionary<int,Action > mTapListeners = new Dictionary<int, Action>();
    public Dictionary<int,Action > mTraceListeners = new Dictionary<int, Action>();
    public Dictionary<int,Action > mDragListeners = new Dictionary<int, Action>();
    public Dictionary<int,Action > mTouchListeners = new Dictionary<int, Action>();
    public Dictionary<int,Action > mEndDragListeners = new Dictionary<int, Action>();
	public Dictionary<int,Action > mEndTouchListeners = new Dictionary<int, Action>();
	public bool mIsDragListenerVerified = false;
	public bool mIsTouchListenerVerified = false;
	public int mCurrentDragListener = -1;
	public int mCurrentTouchListener = -1;
	
	Vector3 mTraceStartWorldPosition = Vector3.zero;
    Vector3 mTraceEndWorldPosition = Vector3.zero;
    Vector2 mWorldDelta = Vector2.zero;

    float mWorldTraceLength;
    float mTraceLength;

    /// <summary>
    /// Converts the trace start from screen to world space once and caches it; the full Vector3 is
    /// passed, so its z is used by ScreenToWorldPoint as the distance from the camera.
    /// </summary>
    public Vector3 TraceStartWorldPosition
    {
        get {
            if ( mTraceStartWorldPositionProcessed == false )
            {
                mTraceStartWorldPosition =  Camera.main.ScreenToWorldPoint(mTraceStartPosition);
                mTraceStartWorldPositionProcessed = true;
            }

            return mTraceStartWorldPosition; 
        }
    }
    /// <summary>
    /// Uses the live cursor position rather than mTraceEndPosition; the Vector2 cast drops z, so
    /// the cached result always has z = 0.
    /// </summary>
    public Vector3 TraceEndWorldPosition 
    { 
        get { 
            if (mTraceEndWorldPositionProcessed == false)
            {
                mTraceEndWorldPosition = (Vector3)(Vector2)Camera.main.ScreenToWorldPoint(mCurrentCursorPosition);
                mTraceEndWorldPositionProcessed = true;
            }

            return mTraceEndWorldPosition; 
        }
    }

    /// <summary>
    /// Movement since the previous end position in world units: both points are converted and
    /// flattened to 2D before subtracting. Example: world points (2,1) and (1,1) give (1,0).
    /// </summary>
    public Vector2 WorldTraceDelta { 
        get {
            if (mCurrentWorldDeltaProcessed == false)
            {
                mWorldDelta = (Vector2)Camera.main.ScreenToWorldPoint(mCurrentCursorPosition) -
                                                (Vector2)Camera.main.ScreenToWorldPoint(mTracePreviousEndPosition);

                mCurrentWorldDeltaProcessed = true;
            }

            return mWorldDelta; 
        } }

    /// <summary>
    /// Distance between the cached start and end world positions, so it inherits their caching; the
    /// flag is set before those getters run.
    /// </summary>
    public float TraceWorldLength 
    {
        get 
        {
            if ( !mCurrentWorldTraceLengthProcessed )
            {
                mCurrentWorldTraceLengthProcessed = true;
                mWorldTraceLength = (TraceStartWorldPosition - TraceEndWorldPosition).magnitude;
            }

            return mWorldTraceLength;
        }
    }

    /// <summary>
    /// Screen-space length: while recording it measures to the live cursor, otherwise to the stored
    /// end, with z dropped by the Vector2 conversion. Example: start (0,0) and cursor (3,4) give 5.
    /// </summary>
    public float TraceLength
    {
        get 
        {     
            if ( !mCurrentTraceLengthProcessed )
            {
                mCurrentTraceLengthProcessed = true;
                if (mIsLineRecording)
                {
                    mTraceLength = Vector2.Distance(mTraceStartPosition, mCurrentCursorPosition);
                }
                else
                {
                    mTraceLength = Vector2.Distance(mTraceStartPosition, mTraceEndPosition);
                }
            }

            return mTraceLength;
        }
    }

    public void LateUpdateInput()
    {
        // Clearing these flags makes the next read of each property recompute from current
        // positions; the start world position flag is not among them and stays set until cleared
        // elsewhere.
        mCurrentTraceLengthProcessed = false;
        mCurrentWorldTraceLengthProcessed = false;
        mTraceEndWorldPositionProcessed = false;
        mCurrentWorldTraceLengthProcessed = false;
        mCurrentWorldDeltaProcessed = false;

        // Once a trace is marked ready, its data is discarded at this point, so consumers must
        // read it before LateUpdateInput runs.
        if ( mIsTraceReady == true)
        {
            ResetLineRecordingInfos();
        }
    }

    /// <summary>
    /// Returns the gesture to idle: ids to -1, inputs to InputRecorded.None, positions, lengths and
    /// duration to zero, and listener selection cleared. The listener dictionaries and the cursor
    /// position are left as they are.
    /// </summary>
    public void ResetLineRecordingInfos()
    {
        mExclusiveInputID = -1;
        mCurrentInput = InputRecorded.None;
        mCurrentExclusiveInput = InputRecorded.None;
        mWorldTraceLength = 0;
        mTraceEndPosition = Vector3.zero;
        mTraceStartPosition = Vector3.zero;
        mIsLineRecording = false;
        mIsTraceReady = false;
        mCurrentTraceLengthProcessed = false;
        mCurrentWorldTraceLengthProcessed = false;
        mTraceEndWorldPositionProcessed = false;
        mCurrentWorldTraceLengthProcessed = false;
        mTraceDuration = 0;
        mTraceLength = 0;
        mTraceDirection = Vector3.zero;
        mTraceDelta = Vector2.zero;
        mIsDragListenerVerified = false;
        mCurrentDragListener = -1;
        mCurrentTouchListener = -1;
        mIsTouchListenerVerified = false;
        mCurrentWorldDeltaProcessed = false;
    }

}
