/*
 * Connects a loading view to the loading model. When the model raises EndLoadEvent it closes the
 * view, but only once OnReady has marked the view ready. On dispose it tells the model the view is
 * done. While connected it hands the view's tip actions to LoadingController.
 */
using System;
using System.Collections.Generic;

namespace BelsaZa
{
	public sealed class LoadingPresenter : GUIPresenter
	{
		/// <summary>
		/// Screen types whose tips are left unchanged when the view connects.
		/// </summary>
		private List<LoadingController.LoadingScreenType> mIgnoreList;
		private bool mViewReady;
		private bool mCloseRequested;
		private bool mDisposed;

		public LoadingPresenter()
		{
			mIgnoreList = new List<LoadingController.LoadingScreenType>();
			mIgnoreList.Add(LoadingController.LoadingScreenType.Fade);
			mIgnoreList.Add(LoadingController.LoadingScreenType.LKCaseTitle);
			mIgnoreList.Add(LoadingController.LoadingScreenType.CaseTitle);
		}

		private ILoadingView View { get { return mView as ILoadingView; } }
		private ILoadingModel Model { get { return mModel as ILoadingModel; } }

		public static bool CanShowLoading
		{
			get
			{
				// Loading can be shown only after the "CommonGUI" bundle reports READY.
				return CoreEngine.BundleManager.DownloadManager.GetDownloadState("CommonGUI") == CoreEngine.BundleManager.DownloadState.READY;
			}
		}

		public override void OnModelSet()
		{
			base.OnModelSet();
			Model.EndLoadEvent += OnEndLoad;
		}

		public override void OnViewConnected()
		{
			base.OnViewConnected();
			(View as GUIBaseView).OnCloseComplete += Model.OnEndFade;

			if (!mIgnoreList.Contains(LoadingController.NextLoadingType))
			{
				View.ChangeTips();
			}

			Action changeTips = () => { View.ChangeTips(); };
			Action toggleTips = () => { View.ToggleTips(); };

			LoadingController.ChangeTips = changeTips;
			LoadingController.ToggleTips = toggleTips;
		}

		protected override void Dispose(bool disposing)
		{
			if (!mDisposed)
			{
				// OnViewDone raises HideLoadEvent and drops the model's view reference before the
				// handlers are detached; mDisposed makes this run once.
				if (Model != null)
				{
					Model.OnViewDone();
					Model.EndLoadEvent -= OnEndLoad;
					(View as GUIBaseView).OnCloseComplete -= Model.OnEndFade;
				}

				mDisposed = true;
			}
		}

		internal void OnReady()
		{
			mViewReady = true;
			Model.OnViewReady();

			// An EndLoadEvent that arrived before readiness is honored now.
			if (mCloseRequested)
			{
				OnEndLoad();
			}
		}

		private void OnEndLoad()
		{
			mCloseRequested = true;
			// Before readiness the request is only recorded, and OnReady performs the close.
			if (mViewReady)
			{
				View.Close();
			}
		}
	}
}
