/*
 * Holds the marker for one world map case and relays the popup's launch and download requests to
 * callbacks supplied by whoever creates the model. The share choice is a static field, so all
 * instances share it and it carries over from one popup to the next; the view reads it to set its
 * checkbox. Dispose drops the marker and both callbacks.
 */
using System;

using UnityEngine;

namespace BelsaZa
{
    public sealed class WorldmapCaseInfoModel : IDisposable, IGUIModel, IWorldmapCaseInfoModel
    {
        public static bool ShareCase = true;
            
        private IWorldmapMarkerModel mMarkerData;

        /// <summary>
        /// Empty delegates let LaunchCase and DownloadCase invoke without null checks; with the
        /// parameterless constructor they stay empty, so those calls do nothing.
        /// </summary>
        private Action<IWorldmapMarkerModel, bool> mLaunchCase = delegate(IWorldmapMarkerModel arg1, bool arg2) {}; 
        private Action<string> mDownloadCase = delegate(string arg2) {};
        
        public IWorldmapMarkerModel MarkerData
        {
            get
            {
                return mMarkerData;
            }

            private set
            {
                mMarkerData = value;
            }
        }

        public WorldmapCaseInfoModel()
        {
            // Uses sample marker data and keeps the no-op callbacks.
            mMarkerData = MockWorldmapMarkerModel.Sample;
        }

        public WorldmapCaseInfoModel(IWorldmapMarkerModel caseData, Action<string> downloadCase, Action<IWorldmapMarkerModel, bool> launchCase)
        {
            mMarkerData = caseData;
            // Adds the caller's callback to the empty default; a null argument leaves only the
            // default.
            mDownloadCase += downloadCase;
            mLaunchCase += launchCase;
        }

        public void Dispose()
        {
            mMarkerData = null;
            mLaunchCase = null;
            mDownloadCase = null;
        }

        public void LaunchCase()
        {
            mLaunchCase.Invoke(mMarkerData, ShareCase);
        }

        public void DownloadCase()
        {
            // Passes only the marker name, so the callback identifies the case by name.
            mDownloadCase.Invoke(mMarkerData.Name);
        }

        public void OnShareToggle(bool value)
        {
            ShareCase = value;
        }
    }
}
