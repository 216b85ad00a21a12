/*
 * Connects the crime-scene view to its model. On connection it subscribes to the model's events
 * and builds the thumbnails from the model's scene set; after that it forwards view requests to
 * the model and model events back to the view. Dispose removes the same subscriptions once.
 */
using System.Collections.Generic;

using Taldavex;
using Taldavex.Context;

using UnityEngine;

using SaveData;

namespace BelsaZa
{
	public sealed class CrimeScenePresenter : GUIPresenter
	{
		/// <summary>
		/// Both accessors cast with as, so they yield null when the connected object does not
		/// implement the interface.
		/// </summary>
		private ICrimeSceneView View
		{
			get { return mView as ICrimeSceneView; }
		}

		private ICrimeSceneModel Model
		{
			get { return mModel as ICrimeSceneModel; }
		}

		private bool mDisposed = false;

		public CrimeScenePresenter() {}

		public override void OnViewConnected(){
			base.OnViewConnected();
			// This is subscribed before the thumbnails exist. During InitializeHoThumbnails the
			// view reads availability back through this presenter.
			Model.OnHoTypeChanged += ChangeThumbnailType;
			View.InitializeHoThumbnails(Model.HiddenObjectsScenes);

			Model.HOAvailabilityChangedEvent += OnHOAvailabilityChanged;
			Model.CheatUnlockExoticHO += OnCheatUnlockExoticHO;

			// The same handler is subscribed twice, so each exotic cheat unlock reaches the view
			// twice; Dispose removes both subscriptions.
			Model.CheatUnlockExoticHO += OnCheatUnlockExoticHO;
		}

		public bool IsHiddenObjectAvailable(TaskData ho)
		{
			return Model.IsAvailable(ho);
		}
		
		public bool IsHiddenObjectExoticAvailable(HiddenObjectExoticSceneData ho)
		{
			return Model.IsExoticAvailable(ho);
		}

		private void ChangeThumbnailType(TaskData ho, IList<TaskData> tasks)
		{
			View.ChangeThumbnailType(ho, tasks);
		}

		public void LaunchHiddenObjectScene(IList<TaskData> tasks, bool isMaster)
		{
			Model.PlayHO(tasks);
		}

		public void OnHoStateChange(int position)
		{
			Model.HoStateChangeEnded(position);
		}

		public void CheatUnlockHO(int index)
		{
			Model.CheatUnlockHO(index);
		}

		public void CheatMasterHO(int index)
		{
			Model.CheatMasterHO(index);
		}

		private void OnHOAvailabilityChanged(TaskData ho)
		{
			View.HOAvailabilityChanged(ho);
		}

		private void OnCheatUnlockExoticHO(int index)
		{
			View.CheatUnlockExoticHO(index);
		}

		/// <summary>
		/// mDisposed stops a second Dispose from unsubscribing again, while base.Dispose still runs
		/// every time.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!mDisposed)
			{
				if (Model != null)
				{
					Model.OnHoTypeChanged -= ChangeThumbnailType;
					Model.HOAvailabilityChangedEvent -= OnHOAvailabilityChanged;
					Model.CheatUnlockExoticHO -= OnCheatUnlockExoticHO;
					Model.CheatUnlockExoticHO -= OnCheatUnlockExoticHO;
				}

				mDisposed = true;
			}

			base.Dispose(disposing);
		}
	}
}
