/*
 * Links ITutorialHaloView and ITutorialHaloModel. Once a model is set, the presenter hands itself
 * to that model. It maps FocusOn to the view's PlayTo and FocusOut to PlayFrom, passes fade calls
 * through unchanged, and turns the view's animation-finished signal into the model's OnFocusDone.
 */
using UnityEngine;

namespace BelsaZa
{
    public class TutorialHaloPresenter : GUIPresenter
    {
        private ITutorialHaloView View
        {
            get
            {
                return mView as ITutorialHaloView;
            }
        }

        private ITutorialHaloModel Model
        {
            get
            {
                return mModel as ITutorialHaloModel;
            }
        }

        public bool IsActive
        {
            get
            {
                return View.IsHaloActive;
            }
        }

        public override void OnModelSet()
        {
            base.OnModelSet();
            // Without this back-reference the model's Presenter stays null, and every focus, fade
            // or IsActive call on the model throws.
            Model.Presenter = this;
        }

        public void FocusOn(Vector2 target, Vector2 scale)
        {
            View.PlayTo(target, scale);
        }

        public void FocusOut(Vector2 source, Vector2 scale)
        {
            View.PlayFrom(source, scale);
        }

        public void FadeIn()
        {
            View.FadeIn();
        }

        public void FadeOut()
        {
            View.FadeOut();
        }

        public void OnAnimationDone()
        {
            Model.OnFocusDone();
        }
    }
}
