using System;
using Taldavex;

namespace BelsaZa
{
    //This is my mock Model Class which owns the data for the purpose of connecting things.
    public sealed class TacticalBoostersMockModel : IDisposable, IGUIModel, ITacticalBoostersModel
    {
        public TacticalBoostersMockModel()
        {

        }

        //Required by the interface, but nice enough to leave alone.
        public void Dispose()
        {
        }


        /// <summary>
        /// Returns null, so a presenter using this model calling HoView.RegisterOnIndiceCountChange
        /// in OnModelSet would throw.
        /// </summary>
        public IHo_SceneView HoView
        {
            get{ return null; }
        }
        
        public EconomyConfig.TacticalBoosterData[] GetTacticalBoosterData()
        {
            return null;
        }

        public UnityEngine.Sprite GetIcon(string iconName)
        {
            return null;
        }
    }

    

    public sealed class TacticalBoostersModel : IDisposable, IGUIModel, ITacticalBoostersModel
    {
        private IHo_SceneView mHoView;
        public TacticalBoostersModel(IHo_SceneView hoView)
        {
            mHoView = hoView;
        }

        //Required by the interface, but nice enough to leave alone.
        public void Dispose()
        {
            // After Dispose, HoView returns null, which the presenter's Dispose checks for.
            mHoView = null; // Remove reference to be garbage collected.
        }

        public IHo_SceneView HoView
        {
            get{ return mHoView; }
        }
        
        public EconomyConfig.TacticalBoosterData[] GetTacticalBoosterData()
        {
            return SwrveConfig.Get<EconomyConfig>().GetTacticalBoosterData();
        }
    }
}
