/*
 * Runtime model for the tutorial halo. Constructing it stores it in the static Instance, so other
 * code can reach the halo. It forwards focus and fade requests to the Presenter that
 * TutorialHaloPresenter.OnModelSet assigns. It raises FocusDoneEvent when the presenter reports a
 * finished animation, and Dispose clears Instance, the presenter and the event.
 */
using UnityEngine;
using System;

namespace BelsaZa
{
    public sealed class TutorialHaloModel : IDisposable, IGUIModel, ITutorialHaloModel
    {
        /// <summary>
        /// An empty default handler lets OnFocusDone invoke the delegate when there are no
        /// subscribers.
        /// </summary>
        private Action mFocusDoneEvent = delegate()
        {
        };

        public event Action FocusDoneEvent
        {
            add
            {
                mFocusDoneEvent += value;
            }

            remove
            {
                mFocusDoneEvent -= value;
            }
        }

        /// <summary>
        /// Only this assembly can set it; this model and MockTutorialHaloModel both overwrite it,
        /// so the instance constructed last wins.
        /// </summary>
        public static ITutorialHaloModel Instance { get; internal set; }

        public TutorialHaloPresenter Presenter
        {
            private get;
            set;
        }

        public bool IsActive
        {
            get
            {
                return Presenter.IsActive;
            }
        }

        public TutorialHaloModel()
        {
            Instance = this;
        }

        public void OnFocusDone()
        {
            mFocusDoneEvent();
        }

        public void FocusOn(Vector2 target, Vector2 scale)
        {
            Presenter.FocusOn(target, scale);
        }

        public void FocusOut(Vector2 source, Vector2 scale)
        {
            Presenter.FocusOut(source, scale);
        }

        public void FadeIn()
        {
            Presenter.FadeIn();
        }

        public void FadeOut()
        {
            Presenter.FadeOut();
        }

        public void Dispose()
        {
            Instance = null;

            Presenter = null;
            mFocusDoneEvent = null;
        }
    }
}
