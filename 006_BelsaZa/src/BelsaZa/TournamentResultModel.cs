/*
 * Holds a finished tournament's name and saved data for the result screen, plus the world-map
 * controller. The menu bar and resources views are read from the controller once, at construction,
 * so the controller must not be null. Later calls return the world position of a resource icon or
 * of the market button from those cached views.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
    public sealed class TournamentResultModel : ITournamentResultModel, IDisposable
    {
        private SaveData.TournamentData mTournamentData;
        private string mTournamentName;

        private WorldMapController      mController;
        private WorldmapMenuBarView mMenuBarView;
        private ResourcesView           mResourcesView;

        public TournamentResultModel(string tournamentName, SaveData.TournamentData tournamentData,
                                     WorldMapController controller)
        {
            mTournamentName = tournamentName;
            mTournamentData = tournamentData;
            mMenuBarView = controller.MenuBarView;
            mResourcesView = controller.ResourcesView;
            mController = controller;
        }

        public SaveData.TournamentData TournamentData
        {
            get { return mTournamentData; }
        }

        public string TournamentName
        {
            get { return mTournamentName; }
        }

        public WorldMapController Controller
        {
            get { return mController; }
        }

        public Vector3 GetResourcePosition(ResourceType resourceType)
        {
            return mResourcesView.GetResourceIconPosition(resourceType);
        }

        public Vector3 GetMarketPosition()
        {
            // Reads the menu bar's market button field directly and returns the world position of
            // its transform.
            return mMenuBarView.mMarketButton.transform.position;
        }

        public void Dispose()
        {
        }
    }
}
