/*
 * Handles the investigation screen's bottom-menu actions: loading the world map scene and opening
 * the energy popup, the options view and the daily-quest view. The popup actions share the
 * controller's PopUpLock flag. Each sets it before showing a view and passes the controller's
 * UnlockAllButtons as the close callback. World map loading uses its own flag instead, so repeated
 * taps start at most one load.
 */
using System;
using Taldavex;
using UnityEngine;

namespace BelsaZa
{
    public sealed class InvestigationBottomMenuModel : IDisposable, IGUIModel, IInvestigationBottomMenuModel
    {
        private InvestigationMenuController mInvestigationController;
        /// <summary>
        /// True from Lock until the Unlock step of the world-map promise chain runs, and blocks a
        /// second LoadWorldmap in between.
        /// </summary>
        private bool mSceneLoadingInProgress;

        /// <summary>
        /// Leaves the controller unset; the overload below supplies the controller the action
        /// methods read.
        /// </summary>
        public InvestigationBottomMenuModel()
        {
        }

        public InvestigationBottomMenuModel(InvestigationMenuController investigationController)
        {
            mInvestigationController = investigationController;
        }

        public void Dispose()
        {
            // Only releases the controller reference; no view or pending promise is touched here.
            mInvestigationController = null;
        }

        public void LoadWorldmap()
        {
            if (mSceneLoadingInProgress)
            {
                return;
            }

            // Set before the load starts, so the controller records the interaction even though
            // the scene then changes.
            mInvestigationController.HasUserTouchedScene = true;

            // The flag is set first, then the WorldMap scene is loaded, and only after that
            // promise resolves is the flag cleared.
            PromiseUtils.Lock(ref mSceneLoadingInProgress)
                .ThenAsync(() => NavigationController.LoadScenePromise(Scenes.WorldMap, new string[]{"WorldMap"}))
                .ThenAsync(() => PromiseUtils.Unlock(ref mSceneLoadingInProgress))
                .Done();
        }

        public void OpenMarket()
        {
            // While another popup holds the lock, taps on this button do nothing.
            if (!mInvestigationController.PopUpLock)
            {
                mInvestigationController.PopUpLock = true;
                if (mInvestigationController == null)
                {
                    Debug.LogError("InvestigationMenuController cannot be found");
                    return;
                }

                // Opens the lacking-resource popup for energy, with a callback that does nothing
                // when it finishes.
                mInvestigationController.OpenLackingResourcePopup(ResourceType.Energy, () =>
                {
                    
                });
            }
        }

        public void OpenOption()
        {
            if (!mInvestigationController.PopUpLock)
            {
                mInvestigationController.PopUpLock = true;

                OptionsModel optionsModel = new OptionsModel();
                // Other UI is unloaded, and the options view's canvas sorting order is raised by
                // one once it is shown so it draws above what remains.
                GUIManager.ShowUI<OptionsView>(optionsModel,
                        mInvestigationController.UnlockAllButtons, unloadOthers: true)
                    .Then(optView => optView.GetComponent<Canvas>().sortingOrder++)
                    .Done();
            }
        }

        public void OnDailyQuestClicked()
        {
            // Same lock pattern as OpenOption; UnlockAllButtons releases the lock when the quest
            // view closes.
            if (mInvestigationController.PopUpLock) 
                return;

            mInvestigationController.PopUpLock = true;

            QuestProgressModel questProgressModel = new QuestProgressModel();

            GUIManager.ShowUI<QuestProgressView>(questProgressModel, 
                mInvestigationController.UnlockAllButtons, unloadOthers: true).Done();
        }
    }
}
