/*
 * Supplies the world-map tournament and happy-hour icons with their state. The two activity flags
 * are fixed at construction, while the happy-hour time left and current event are read from the
 * happy-hours config on every access. EndTournament runs the callback given at construction, if
 * there is one.
 */
using System;
using FenteRa.Analytics;
using boomlagoon.JSON;
using Taldavex;
using Taldavex.Logger;
using UnityEngine;

namespace BelsaZa
{
    public sealed class TournamentIconModel : ITournamentIconModel, IDisposable
    {
        private Action                      mOnTournamentEnd;
        private WorldMapController          mController;
        public TournamentIconModel(WorldMapController controller, bool isTournamentActive, bool isHappyHourActive, Action onTournamentEnd)
        {
            mController = controller;
            IsTournamentActive = isTournamentActive;
            IsHappyHourActive = isHappyHourActive;
            mOnTournamentEnd = onTournamentEnd;
        }
        
        public WorldMapController Controller
        {
            get { return mController; }
        }

        public bool IsTournamentActive { get; private set; }

        public bool IsHappyHourActive { get; private set; }
        
        public float HappyHourTimeLeft
        {
            // TimeLeft in whole and fractional seconds, narrowed to float.
            get { return (float)SwrveConfig.Get<HappyHoursConfig>().TimeLeft.TotalSeconds; }
        }

        public void EndTournament()
        {
            // A null callback makes ending a no-op.
            if (mOnTournamentEnd != null)
            {
                mOnTournamentEnd();
            }
        }

        public HappyHoursConfig.HappyHoursItem GetHappyHourConfig()
        {
            return SwrveConfig.Get<HappyHoursConfig>().GetCurrentHappyHours();
        }
        
        public void Dispose()
        {
        }
    }
}
