/*
 * Stands in for the tutorial halo model when the halo view runs with a mock model. Constructing it
 * registers it as TutorialHaloModel.Instance, moves every Button found in the scene under the
 * TutorialHaloView, and makes each button toggle the focus halo. Focus and fade calls go straight
 * to Presenter, so the presenter must be assigned (TutorialHaloPresenter.OnModelSet does this)
 * before any of them or IsActive is used. When the presenter reports a finished animation,
 * OnFocusDone raises FocusDoneEvent, whose default handler logs a message. Dispose clears the
 * static instance, the presenter and the event.
 */
using UnityEngine;
using System;

using UnityEngine.UI;

namespace BelsaZa
{
    public sealed class MockTutorialHaloModel : IDisposable, IGUIModel, ITutorialHaloModel
    {
        /// <summary>
        /// Starts with a logging handler, so OnFocusDone can invoke the delegate without a null
        /// check even when nobody has subscribed.
        /// </summary>
        private Action mFocusDoneEvent = delegate()
        {
            Debug.Log("Focus Done!");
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

        public TutorialHaloPresenter Presenter
        {
            // The getter is private, so outside code can only assign it;
            // TutorialHaloPresenter.OnModelSet assigns itself here.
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

        public MockTutorialHaloModel()
        {
            // Replaces any instance registered earlier, so the model constructed last is the one
            // others reach.
            TutorialHaloModel.Instance = this;

            Button[] buttons = UnityEngine.Object.FindObjectsOfType<Button>();

            foreach (Button button in buttons)
            {
                // Every button found is moved under the view, not just the ones positioned below;
                // the scene needs a TutorialHaloView, because without one the cast gives null and
                // reading .transform throws.
                button.transform.parent = (UnityEngine.Object.FindObjectOfType(typeof(TutorialHaloView)) as TutorialHaloView).transform;
                // The name check is exact and case-sensitive: a button named "target" toggles the
                // halo with "helper", and any other button passes string.Empty instead.
                if (button.name.Equals("target"))
                {
                    button.transform.position = new Vector3(220, -175, 0f);
                    button.onClick.AddListener(delegate()
                    {
                        // Each click alternates between two actions: it opens a halo when none is
                        // active and closes the active one otherwise.
                        if (FocusHaloController.IsActive == false)
                        {
                            FocusHaloController.InstantiateHalo("helper");
                        }
                        else
                        {
                            FocusHaloController.CloseHalo();
                        }
                    });
                }
                else
                {
                    button.transform.position = new Vector3(20, 250, 0f);
                    button.onClick.AddListener(delegate()
                    {
                        if (FocusHaloController.IsActive == false)
                        {
                            FocusHaloController.InstantiateHalo(string.Empty);
                        }
                        else
                        {
                            FocusHaloController.CloseHalo();
                        }
                    });
                }
            }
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

        public void OnFocusDone()
        {
            // Invokes subscribers in the order they were added; the default handler keeps the
            // field non-null until Dispose sets it to null.
            mFocusDoneEvent();
        }

        public void Dispose()
        {
            TutorialHaloModel.Instance = null;

            Presenter = null;
            mFocusDoneEvent = null;
        }
    }
}
