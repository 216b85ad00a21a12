/*
 * Presenter that passes the scene view's indice-count changes on to its own
 * IndiceCountChangedEvent and serves booster data from the model. OnModelSet subscribes through
 * Model.HoView, so the model has to be set and hold a scene view before then. When the view
 * connects, it is initialised and then asked to show the boosters. Dispose unsubscribes once and
 * skips that step when there is no scene view.
 */
using System;
using Taldavex;

namespace BelsaZa
{
    public class TacticalBoostersPresenter : GUIPresenter
    {
        #region Init
        private bool mDisposed;
        /// <summary>
        /// Starts as an empty delegate so OnIndiceCountChanged can invoke it without a null check,
        /// even when nobody has subscribed or every listener has been removed.
        /// </summary>
        private System.Action<int> mIndiceCountChangedEvent = (int x) => {};
        #endregion Init

        public event System.Action<int> IndiceCountChangedEvent
        {
            add { mIndiceCountChangedEvent += value; }
            remove { mIndiceCountChangedEvent -= value; }
        }
        
        #region Methods
        private ITacticalBoostersView View
        {
            get{ return mView as ITacticalBoostersView; }
        }
        
        private ITacticalBoostersModel Model
        {
            get{ return mModel as ITacticalBoostersModel; }
        }
        
        public IHo_SceneView HoView
        {
            get {return Model.HoView;}
        }
        
        public override void OnViewConnected()
        {
            base.OnViewConnected();
            View.Initialize();
            View.ShowBoosters();
        }

        public override void OnModelSet()
        {
            this.HoView.RegisterOnIndiceCountChange(OnIndiceCountChanged);
        }
        
        public EconomyConfig.TacticalBoosterData[] GetTacticalBoosterData()
        {
            return Model.GetTacticalBoosterData();
        }

        protected override void Dispose(bool disposing)
        {
            if( !mDisposed )
            {
                if( HoView != null )
                {
                    HoView.UnregisterOnIndiceCountChange(OnIndiceCountChanged);
                }
            
                mDisposed = true;
            }
            base.Dispose (disposing);
        }

        private void OnIndiceCountChanged(int val)
        {
            mIndiceCountChangedEvent.Invoke(val);
        }
        #endregion
    }
}
