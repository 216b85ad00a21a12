/*
 * Connects a worldmap marker model to its view. On connection it gives the view the model, maps
 * the model's New and Locked flags to a Status, and routes the model's change events to the view's
 * handlers.
 */
using UnityEngine;
using CoreEngine.Social;
using DarkTonic;

namespace BelsaZa
{
	public class WorldmapMarkerPresenter : GUIPresenter
	{

		public enum Status
		{
			Unknown, Locked, New, Unlocked, ComingSoon
		}

		private WorldmapMarkerPresenter.Status mCurrentStatus;

		private IWorldmapMarkerView View
		{
			get { return this.mView as IWorldmapMarkerView; }
		}

		private IWorldmapMarkerModel Model
		{
			get { return this.mModel as IWorldmapMarkerModel; }
		}

		public float ZoomPower
		{
			get { return this.Model.ZoomPower; }
		}

		public bool Closable
		{
			get { return this.Model.Closable; }
		}
		//

		public override void OnViewConnected()
		{
			base.OnViewConnected();
			//
			this.View.Model = this.Model;
			// Status is pushed before subscribing and the current zoom after, so the view starts
			// in step with the model instead of waiting for the next change.
			this.RefreshStatus();
			//
			this.Model.NewStatusChangedEvent += OnStatusChanged;
			this.Model.LockedStatusChangedEvent += OnStatusChanged;
			this.Model.SelectedChangedEvent += this.View.OnSelectedChanged;
			this.Model.IsCurrentChangedEvent += this.View.OnCurrentChanged;
			this.Model.ZoomChangedEvent += this.View.OnZoomChanged;
			this.Model.DownloadProgressChangedEvent  += this.View.OnDownloadProgressChanged;
			this.View.OnZoomChanged(this.ZoomPower);
			this.View.InitFriendProgression();
		}

		public void Close()
		{
			((GUIBaseView) this.View).CloseGui();
		}

		public void OnClicked()
		{
			this.Model.OnClicked();
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("ButtonClickSound");
		}

		private void OnStatusChanged(bool status)
		{
			this.RefreshStatus();
		}

		/// <summary>
		/// ComingSoon is tested first, so Locked status means New false with Locked true. New true
		/// with Locked true gives New, and New true with Locked false gives Unlocked.
		/// </summary>
		private void RefreshStatus()
		{
			if (this.Model.ComingSoon) { this.mCurrentStatus = WorldmapMarkerPresenter.Status.ComingSoon; }
			else if (this.Model.New == false) { this.mCurrentStatus = WorldmapMarkerPresenter.Status.Locked; }
			else
			{
				if (this.Model.Locked) // New and current
					this.mCurrentStatus = WorldmapMarkerPresenter.Status.New;
				else // New and beaten or unlocked
					this.mCurrentStatus = WorldmapMarkerPresenter.Status.Unlocked;
			}

			this.View.Status = this.mCurrentStatus;
		}

	}
}
