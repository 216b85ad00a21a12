/*
 * Screen view tied to ClarificationBrandPresenter that, once Unity calls Start, starts an idle
 * feedback using a delay read from ClarificationBrandConfig, and closes itself when the close
 * handler runs.
 */
using System;
using Fentera;
using Fentera.Metrics.EventV1;
using CoreEngine.BundleManager;
using CoreEngine.Logger;
using CoreEngine.Metrics.EventV1;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;


namespace BelsaZa
{
    [GUI(typeof(ClarificationBrandPresenter))]
    [MockModel(typeof(ClarificationBrandMockModel))]
    public class ClarificationBrandView : GUIBaseView, IClarificationBrandView
    {

        [SerializeField]
        private GenericIdleFeedback mIdleFeedback;

        /// <summary>
        /// Uses as, so this yields null rather than throwing when mPresenter is not a
        /// ClarificationBrandPresenter.
        /// </summary>
        private ClarificationBrandPresenter Presenter
        {
            get { return mPresenter as ClarificationBrandPresenter; }
        }

        private void Start()
        {
            mIdleFeedback.IdleFeedbackStartDelay = SwrveConfig.Get<ClarificationBrandConfig>().IdleFeedbackDelay;
            mIdleFeedback.StartFeedback();
        }

        public void OnCloseClicked()
        {
            CloseGui();
        }
    }
}
