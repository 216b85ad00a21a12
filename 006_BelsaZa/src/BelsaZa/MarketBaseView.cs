/*
 * Abstract base for market views that exposes its serialized SubPopupFade read-only, so subclasses
 * and callers share one fade component.
 */
namespace BelsaZa
{
    using UnityEngine;

    public abstract class MarketBaseView : GUIBaseView
    {
        [SerializeField]
        private SubPopupFade mSubPopupFade;

        protected MarketBaseView() : base()
        {
        }

        public SubPopupFade SubPopupFade
        {
            get
            {
                return mSubPopupFade;
            }
        }
    }
}
