/*
 * Counts nested loading requests and drives a single loading view through them. The first Begin at
 * depth zero raises ShowLoadEvent. It then asks ShowUIFunc for a view when CanShowLoadingFunc
 * allows, or becomes ready at once. OnViewReady sets IsReady and raises BeginLoadEvent; End calls
 * made before that are queued and replayed at that point. The End that brings the depth back to
 * zero raises EndLoadEvent. HideLoadEvent comes from OnViewDone, which End calls itself only when
 * no view exists.
 */
using System;
using Taldavex.Promise;
using UnityEngine;

namespace BelsaZa
{
	public sealed class LoadingModel : IDisposable, IGUIModel, ILoadingModel
	{
		private ILoadingView mView;
		private int mCallDepth = 0;
		private System.Action mBeginLoadEvent = () => { };
		private System.Action mEndLoadEvent = () => { };
		private System.Action mShowLoadEvent = () => { };
		private System.Action mHideLoadEvent = () => { };
		private System.Action mEndFadeEvent = () => { };

		private readonly Func<ILoadingModel, IPromise<ILoadingView>> ShowUIFunc;
		private readonly Func<bool> CanShowLoadingFunc;

		private bool mIsReady;
		/// <summary>
		/// True from the ShowUIFunc request until its promise settles, so Begin calls in that
		/// window only raise the depth instead of requesting a second view.
		/// </summary>
		private bool mViewPending;

		#region Public
		public LoadingModel(Func<ILoadingModel, IPromise<ILoadingView>> showUIFunc, Func<bool> canShowLoadingFunc)
		{
			ShowUIFunc = showUIFunc;
			CanShowLoadingFunc = canShowLoadingFunc;
		}

		public event System.Action BeginLoadEvent
		{
			add
			{
				mBeginLoadEvent += value;
			}

			remove
			{
				mBeginLoadEvent -= value;
			}
		}

		public event System.Action EndLoadEvent
		{
			add
			{
				mEndLoadEvent += value;
			}

			remove
			{
				mEndLoadEvent -= value;
			}
		}

		public event System.Action ShowLoadEvent
		{
			add
			{
				mShowLoadEvent += value;
			}

			remove
			{
				mShowLoadEvent -= value;
			}
		}

		public event System.Action HideLoadEvent
		{
			add
			{
				mHideLoadEvent += value;
			}

			remove
			{
				mHideLoadEvent -= value;
			}
		}

		public event System.Action EndFadeEvent
		{
			add
			{
				mEndFadeEvent += value;
			}

			remove
			{
				mEndFadeEvent -= value;
			}
		}

		public int CallDepth
		{
			get
			{
				return mCallDepth;
			}
		}

		public bool IsReady
		{
			get
			{
				return mIsReady;
			}
		}

		public void Begin()
		{
			DebugRegisterStack("BEGIN " + UnityEngine.Time.frameCount);
			if (!mViewPending && (mCallDepth == 0 || mView == null))
			{
				mIsReady = false;
				if (mView == null)
				{
					mShowLoadEvent();
					if (CanShowLoadingFunc())
					{
						mViewPending = true;
						// Finally clears the pending flag whether the promise resolves or fails,
						// and the view is stored only on success; readiness arrives later through
						// OnViewReady, not here.
						ShowUIFunc(this).Finally(() => { mViewPending = false; }).Then((view) => { mView = view; }).Done();
					}
					else
					{
						OnViewReady();
					}
				}
				else
				{
					OnViewReady();
				}
			}

			// The increment follows any synchronous OnViewReady, so BeginLoadEvent handlers run
			// while CallDepth still reads the old value.
			mCallDepth++;
		}

		public void Begin(System.Action onReady)
		{
			if (mIsReady)
			{
				Begin();
				onReady();
			}
			else
			{
				System.Action readyAction = null;
				readyAction = () =>
				{
					onReady();
					BeginLoadEvent -= readyAction;
				};
				BeginLoadEvent += readyAction;
				Begin();
			}
		}

		public void End()
		{
			DebugRegisterStack("END " + UnityEngine.Time.frameCount + " " + mIsReady);
			// Before readiness this End is queued on BeginLoadEvent and replayed once, so the
			// depth is not lowered for a load that has not become ready.
			if (!mIsReady)
			{
				System.Action pendingReady = null;
				pendingReady = () =>
				{
					BeginLoadEvent -= pendingReady;
					End();
				};
				BeginLoadEvent += pendingReady;
			}
			else
			{
				mCallDepth--;
				if (mCallDepth == 0)
				{
					mIsReady = false;
					// Read before EndLoadEvent runs because its handlers may close the view; with
					// no view, OnViewDone is called here so HideLoadEvent is still raised.
					bool hadNoView = mView == null;
					mEndLoadEvent();
					if (hadNoView)
					{
						OnViewDone();
					}
				}
			}
		}

		public void End(System.Action onDone)
		{
			System.Action doneAction = null;
			doneAction = () =>
			{
				onDone();
				HideLoadEvent -= doneAction;
			};
			HideLoadEvent += doneAction;
			End();
		}

		public void Dispose()
		{
			CloseView();
			mBeginLoadEvent = null;
			mEndLoadEvent = null;
			mShowLoadEvent = null;
			mHideLoadEvent = null;
			mEndFadeEvent = null;
		}
		#endregion

		#region Internal
		public void OnViewReady()
		{
			mIsReady = true;
			mBeginLoadEvent();
		}

		public void OnViewDone()
		{
			mHideLoadEvent();
			CloseView();
		}

		public void OnEndFade()
		{
			mEndFadeEvent();
		}
		#endregion

		#region Private
		private void CloseView()
		{
			if (mView != null)
			{
				// mView is cleared before Dispose so a CloseView reached again during the view's
				// disposal finds no view and does not dispose it twice.
				var view = mView;
				mView = null;
				view.Dispose();
			}

			DebugClearStacks();
		}
		#endregion

		#region Debug
		private void DebugRegisterStack(string message)
		{
		}

		private void DebugClearStacks()
		{
		}
		#endregion
	}
}
