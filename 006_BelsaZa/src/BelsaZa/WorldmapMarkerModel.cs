/*
 * Holds the state of one worldmap case marker, copied from a Description at construction, and
 * raises a change event whenever a flag or the download progress actually changes value. Zoom and
 * closability are not stored here but read from the WorldMapController, and the controller's zoom
 * event is relayed to this model's own subscribers. The presenter subscribes to these events and
 * forwards them to the view. Dispose detaches from the controller and drops every subscriber.
 */
using Taldavex;
using CoreEngine.Social;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelsaZa
{
	public sealed class WorldmapMarkerModel : IDisposable, IGUIModel, IWorldmapMarkerModel
	{
		//---------------------------------------------------
		public struct Description
		{
			/// <summary>
			/// The constructor copies these fields one to one, and OnClicked becomes the callback
			/// that this model's OnClicked invokes with itself.
			/// </summary>
			public string Name;
			public int Number;
			public bool Current;
			public bool New;
			public bool Locked;
			public Vector2 Position;
			public int StarCount;
			public float DownloadProgress;
			public Action<IWorldmapMarkerModel> OnClicked;
			public List<UserDetail> FriendsAtCase;
			public long CaseTotalBytes;
			public bool Translated;
		}
		//---------------------------------------------------
		private bool mNew = false;
		private bool mLocked = false;
		private bool mCurrent = false;
		private bool mSelected = false;
		private float mDownloadProgress = 0.0f;
		//
		private WorldMapController mController;
		/// <summary>
		/// Each backing delegate starts as a no-op lambda, so the setters can invoke it without a
		/// null check while nobody is subscribed.
		/// </summary>
		private Action<bool> mSelectedChangedEvent = a => { };
		private Action<bool> mIsCurrentChangedEvent = a => { };
		private Action<bool> mNewStatusChangedEvent = a => { };
		private Action<bool> mLockedStatusChangedEvent = a => { };
		private Action<float> mZoomChangedEvent = a => { };
		private Action<float> mDownloadProgressChangedEvent = a => { };
		private Action<IWorldmapMarkerModel> mOnClicked;

        /// <summary>
        /// Assignments go through the property setters, which can raise change events, but only the
        /// no-op delegates are attached at this point. The subscription to the controller's zoom
        /// event is undone in Dispose.
        /// </summary>
        public WorldmapMarkerModel(Description description, WorldMapController controller)
        {
            this.Name = description.Name;
            this.Number = description.Number;
			this.CaseTotalBytes = description.CaseTotalBytes;
			this.Current = description.Current;
			this.New = description.New;
			this.Locked = description.Locked;
			this.Position = description.Position;
			this.StarCount = description.StarCount;
			this.DownloadProgress = description.DownloadProgress;
			this.FriendsAtCase = description.FriendsAtCase;
			this.Translated = description.Translated;
			this.mOnClicked = description.OnClicked;
			//
			this.mController = controller;
			this.mController.ZoomChangedEvent += OnZoomChanged;
        }

		public event Action<bool> SelectedChangedEvent
		{
			add    { this.mSelectedChangedEvent += value; }
			remove { this.mSelectedChangedEvent -= value; }
		}

		public event Action<bool> IsCurrentChangedEvent
        {
            add    { this.mIsCurrentChangedEvent += value; }
            remove { this.mIsCurrentChangedEvent -= value; }
        }

        public event Action<bool> NewStatusChangedEvent
        {
            add    { this.mNewStatusChangedEvent += value; }
            remove { this.mNewStatusChangedEvent -= value; }
        }

        public event Action<bool> LockedStatusChangedEvent
        {
            add    { this.mLockedStatusChangedEvent += value; }
            remove { this.mLockedStatusChangedEvent -= value; }
        }

		public event Action<float> ZoomChangedEvent
		{
			add    { this.mZoomChangedEvent += value; }
			remove { this.mZoomChangedEvent -= value; }
		}

		public event Action<float> DownloadProgressChangedEvent
		{
			add    { this.mDownloadProgressChangedEvent += value; }
			remove { this.mDownloadProgressChangedEvent -= value; }
		}

		/// <summary>
		/// True only when StarCount equals the fixed StarTotal of 45.
		/// </summary>
		public bool Mastered
		{
			get { return StarCount == StarTotal; }
		}

		public string Name { get; private set; }

		public int Number { get; private set; }

		public long CaseTotalBytes { get; private set; }

		public int StarCount { get; private set; }

		public int StarTotal
		{
			get { return 45; }
		}

		public Vector2 Position { get; private set; }

		public List<UserDetail> FriendsAtCase { get; private set; }

		/// <summary>
		/// True only when the case is neither new nor locked: New false with Locked false gives
		/// true, and either flag set gives false.
		/// </summary>
		public bool ComingSoon
		{
			get  { return this.New == false && this.Locked == false; }
		}

		public bool Translated { get ; private set; }

		public bool New
		{
			get { return this.mNew; }
			// The old value is compared with the stored one, so the event fires only on a real
			// change; setting true twice raises it once. Locked, Current, Selected and
			// DownloadProgress follow the same pattern.
			set
			{
				bool oldValue = this.mNew;
				this.mNew = value;

				if (oldValue != this.New)
				{
					this.mNewStatusChangedEvent(this.New);
				}
			}
		}

		public bool Locked
		{
			get { return this.mLocked; }
			set
			{
				bool oldValue = this.mLocked;
				this.mLocked = value;

				if (oldValue != this.Locked)
				{
					this.mLockedStatusChangedEvent(this.Locked);
				}
			}
		}

		public bool Current
		{
			get { return this.mCurrent; }
            set
            {
                bool oldValue = this.mCurrent;
                this.mCurrent = value;

                if (oldValue != this.Current)
                {
                    this.mIsCurrentChangedEvent(this.Current);
                }
            }
		}

		public bool Selected
		{
			get { return this.mSelected; }
			set
			{
				bool oldValue = this.mSelected;
				this.mSelected = value;

				if (oldValue != this.Selected)
				{
					this.mSelectedChangedEvent(this.Selected);
				}
			}
		}

		public float DownloadProgress
		{
			get { return this.mDownloadProgress; }
			set
			{
				float oldValue = this.mDownloadProgress;
				this.mDownloadProgress = value;

				// The float is compared exactly, so any difference, however small, raises the
				// progress event.
				if (oldValue != this.DownloadProgress)
				{
					this.mDownloadProgressChangedEvent(this.DownloadProgress);
				}
			}
		}

		/// <summary>
		/// Raises the progress event without storing the value, so DownloadProgress keeps its old
		/// value. A later set to the forced value therefore still counts as a change.
		/// </summary>
		public void ForceDownloadProgress(float progress)
		{
			this.mDownloadProgressChangedEvent(progress);
		}

		public float ZoomPower
		{
			get { return this.mController.NormalizedZoom; }
		}

		public bool Closable
		{
			get { return this.mController.CanCloseCurrentCase; }
		}

		/// <summary>
		/// Marks the marker selected first, which raises SelectedChangedEvent only if it was not
		/// already selected. It then hands this model to the click callback and plays the click
		/// sound.
		/// </summary>
		public void OnClicked()
		{
			this.Selected = true;

			this.mOnClicked(this);

			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("ButtonClickSound");
		}

		/// <summary>
		/// The controller is unsubscribed and cleared, so a second Dispose skips that step. Nulling
		/// the delegates drops all subscribers added through the events.
		/// </summary>
		public void Dispose()
		{
			if (this.mController != null)
			{
				this.mController.ZoomChangedEvent -= OnZoomChanged;
				this.mController = null;
			}

			this.mOnClicked = null;

			this.mSelectedChangedEvent = null;
			this.mIsCurrentChangedEvent = null;
			this.mNewStatusChangedEvent = null;
			this.mLockedStatusChangedEvent = null;
			this.mZoomChangedEvent = null;
			this.mDownloadProgressChangedEvent = null;
		}

		/// <summary>
		/// Relays the controller's zoom value unchanged to this model's subscribers.
		/// </summary>
		private void OnZoomChanged(float zoomPower)
		{
			this.mZoomChangedEvent(zoomPower);
		}
	}
}
