/*
 * Stands in for a real marker model. Fixed values come from a lazily built sample model, while the
 * mutable flags keep their own fields seeded from that sample. Each setter raises its matching
 * event only when the stored value changes, except ZoomPower, which raises it on every set.
 * Constructing an instance also spawns a GameObject carrying MockWorldmapMarkerBehaviour, whose
 * buttons drive those setters. Dispose clears the handlers and the shared sample and destroys that
 * object.
 */
using System;
using System.Collections.Generic;
using BelsaZa;
using CoreEngine.Social;
using UnityEngine;

/// <summary>
/// A mock implementation of <see cref="IWorldmapMarkerModel"/>
/// </summary>
public sealed class MockWorldmapMarkerModel : IWorldmapMarkerModel {
	// Variables
	private static IWorldmapMarkerModel mSample;
	/// <summary>
	/// Host of the debug panel; it is created in the constructor and destroyed in Dispose.
	/// </summary>
	private GameObject mMockBehaviour;

	// Actions
	public event Action<bool> NewStatusChangedEvent {
		// Add and remove go to the private delegates below, so the setters invoke the pre-seeded
		// logging handlers together with any subscribers.
		add { mNewStatusChangedEvent += value; }
		remove { mNewStatusChangedEvent -= value; }
	}
	public event Action<bool> LockedStatusChangedEvent {
		add { mLockedStatusChangedEvent += value; }
		remove { mLockedStatusChangedEvent -= value; }
	}
	public event Action<bool> SelectedChangedEvent {
		add { mSelectedChangedEvent += value; }
		remove { mSelectedChangedEvent -= value; }
	}
	public event Action<bool> IsCurrentChangedEvent {
		add { mIsCurrentChangedEvent += value; }
		remove { mIsCurrentChangedEvent -= value; }
	}
	public event Action<float> ZoomChangedEvent {
		add { mZoomChangedEvent += value; }
		remove { mZoomChangedEvent -= value; }
	}
	public event Action<float> DownloadProgressChangedEvent {
		add { mDownloadProgressChangedEvent += value; }
		remove { mDownloadProgressChangedEvent -= value; }
	}
	/// <summary>
	/// These initializers read the static Sample, which builds the SampleMarkerModel on first use.
	/// A fresh mock therefore starts with 13 stars and is new, unlocked, current, unselected and
	/// fully downloaded.
	/// </summary>
	private int mStarCount = Sample.StarCount;
	private bool mNew = Sample.New;
	private bool mLocked = Sample.Locked;
	private bool mCurrent = Sample.Current;
	private bool mSelected = Sample.Selected;
	private float mDownloadProgress = Sample.DownloadProgress;
	private float mZoomPower = Sample.ZoomPower;
	/// <summary>
	/// Each delegate starts with a Debug.Log lambda, so it is non-null from construction and every
	/// raised change is logged.
	/// </summary>
	private Action<bool> mSelectedChangedEvent = (val) => { Debug.Log(val ? "Selected" : "Not selected"); };
	private Action<bool> mIsCurrentChangedEvent = (val) => { Debug.Log(val ? "Current" : "Not current"); };
	private Action<bool> mNewStatusChangedEvent = (val) => { Debug.Log(val ? "New" : "Old"); };
	private Action<bool> mLockedStatusChangedEvent = (val) => { Debug.Log(val ? "Locked" : "Unlocked"); };
	private Action<float> mZoomChangedEvent = (val) => { Debug.Log("Zoom changed to " + val); };
	private Action<float> mDownloadProgressChangedEvent = (val) => { Debug.Log("Download changed to " + val); };

	// Properties
	public static IWorldmapMarkerModel Sample { get { return mSample ?? (mSample = new SampleMarkerModel()); } }

	/// <summary>
	/// Read-only values pass straight through to the sample.
	/// </summary>
	public string Name { get { return Sample.Name; } }
	public int Number { get { return Sample.Number; } }
	public long CaseTotalBytes { get { return Sample.CaseTotalBytes; } }
	public int StarCount { get { return mStarCount; } private set { mStarCount = value; } }
	public int StarTotal { get { return Sample.StarTotal; } }
	public Vector2 Position { get { return Sample.Position; } }
	public List<UserDetail> FriendsAtCase { get { return Sample.FriendsAtCase; } }
	public bool ComingSoon { get { return Sample.ComingSoon; } }
	public bool Translated { get { return Sample.Translated; } }

	public bool New {
		get { return mNew; }
		set {
			bool lastValue = mNew;
			mNew = value;
			
			// The setter compares against the value held before assignment, so pressing the same
			// button again raises no event.
			if (lastValue != New) {
				// Invoke event
				mNewStatusChangedEvent.Invoke(New);
			}
		}
	}

	public bool Locked {
		get { return mLocked; }
		set {
			bool lastValue = mLocked;
			mLocked = value;
			if (lastValue != Locked) {
				// Invoke event
				mLockedStatusChangedEvent.Invoke(Locked);
			}
		}
	}

	public bool Current {
		get { return mCurrent; }
		set {
			bool lastValue = mCurrent;
			mCurrent = value;
			
			if (lastValue != Current) {
				// Invoke event
				mIsCurrentChangedEvent.Invoke(Current);
			}
		}
	}

	public bool Selected {
		get { return mSelected; }
		set {
			bool lastValue = mSelected;
			mSelected = value;
			if (lastValue != Selected) {
				mSelectedChangedEvent.Invoke(Selected);
			}
		}
	}

	public float DownloadProgress {
		get { return mDownloadProgress; }
		set {
			float lastProgress = mDownloadProgress;
			mDownloadProgress = value;
			// NaN compares unequal to everything, including itself, so setting NaN again still
			// raises the event each time.
			if (lastProgress != DownloadProgress) {
				mDownloadProgressChangedEvent.Invoke(DownloadProgress);
			}
		}
	}

	public bool Mastered {
		// Derived from the star count: the sample's 13 of 45 reads as not mastered.
		get { return StarCount == StarTotal; }
		set {
			// True sets the count to 45 of 45; false sets 44, one short of the total, so Mastered
			// reads false. No event is raised.
			StarCount = StarTotal - (value ? 0 : 1);
		}
	}

	public float ZoomPower {
		get { return mZoomPower; }
		set {
			mZoomPower = value;
			// There is no change check here: every assignment, even of the same value, raises the
			// zoom event.
			mZoomChangedEvent.Invoke(ZoomPower);
		}
	}

	// We do not mock the info panel, so this value is always false.
	public bool Closable { get { return false; } }

	// Methods
	public void OnClicked() {
		Debug.Log("Clicked!");
	}

	public void Dispose() {
		// The sample is static, so this clears it for every mock instance.
		mSample = null;
		mSelectedChangedEvent = null;
		mIsCurrentChangedEvent = null;
		mNewStatusChangedEvent = null;
		mLockedStatusChangedEvent = null;
		mZoomChangedEvent = null;
		mDownloadProgressChangedEvent = null;
		// DestroyImmediate removes the panel object at once rather than at the end of the frame.
		UnityEngine.Object.DestroyImmediate(mMockBehaviour);
		mMockBehaviour = null;
	}
	
	/// <summary>
	/// Does nothing in the mock; progress changes only through the DownloadProgress setter.
	/// </summary>
	public void ForceDownloadProgress(float progress) { }

	/// <summary>
	/// Constructs a mock worldmap marker model
	/// </summary>
	public MockWorldmapMarkerModel() {
		mMockBehaviour = new GameObject();
		// Wires the new panel to this instance right after AddComponent.
		mMockBehaviour.AddComponent<MockWorldmapMarkerBehaviour>().Model = this;
	}

	/// <summary>
	/// Provides an sample model
	/// </summary>
	private sealed class SampleMarkerModel : IWorldmapMarkerModel {
		#pragma warning disable 169
		/// <summary>
		/// These events exist to satisfy the interface; nothing in the sample raises them, and its
		/// setters discard values.
		/// </summary>
		public event Action<bool> NewStatusChangedEvent;
		public event Action<bool> LockedStatusChangedEvent;
		public event Action<bool> SelectedChangedEvent;
		public event Action<bool> IsCurrentChangedEvent;
		public event Action<float> ZoomChangedEvent;
		public event Action<float> DownloadProgressChangedEvent;
		#pragma warning restore

		public string Name { get { return "My Case"; } }
		public int Number { get { return 42; } }
		public float DownloadProgress { get { return 1f; } set { ; } }
		/// <summary>
		/// 10 MiB, which is 10,485,760 bytes.
		/// </summary>
		public long CaseTotalBytes { get { return 1024 * 1024 * 10; } }
		public int StarCount { get { return 13; } }
		public int StarTotal { get { return 45; } }
		public Vector2 Position { get { return Vector2.zero; } }
		/// <summary>
		/// Returns a new empty list on every access.
		/// </summary>
		public List<UserDetail> FriendsAtCase { get { return new List<UserDetail>(); } }
		public bool New { get { return true; } set { ; } }
		public bool Locked { get { return false; } set { ; } }
		public bool Current { get { return true; } set { ; } }
		public bool Selected { get { return false; } set { ; } }
		public bool ComingSoon { get { return false; } set { ; } }
		public bool Mastered { get { return StarCount == StarTotal; } }
		public bool Translated { get { return true; } set { ; } }
		public float ZoomPower { get { return 1f; } }

		// We do not mock the info panel, so this value is always false.
		public bool Closable { get { return false; } }

		public void OnClicked() { ; }

		public void Dispose() { ; }

		public void ForceDownloadProgress( float progress) { }
	}
}
