/*
 * Connects the minigame score-screen view to its model. When the view connects, the presenter
 * passes it the clue name, sprite and black flag, and fades the main playlist. Close forwards to
 * the model's BackToCase. The vignette and replacement-title values are exposed to callers rather
 * than pushed to the view.
 */
using BelsaZa;
using DG.Tweening;
using UnityEngine;
using CoreEngine.Systems.Tilting.Input;
using dexter.settings;

namespace BelsaZa
{
    public class ScoreScreen_MinigamePresenter : GUIPresenter
    {
        private IScoreScreen_MinigameView View
        {
            get
            {
                // An "as" cast, so this yields null if the connected view does not implement the
                // interface.
                return base.mView as IScoreScreen_MinigameView;
            }
        }

        private IScoreScreen_MinigameModel Model
        {
            get
            {
                return base.mModel as IScoreScreen_MinigameModel;
            }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            // IsVignette and ReplacementTitle are not passed here; they are read through the
            // properties below.
            View.Initialize(Model.ClueName, Model.ClueSprite, Model.IsBlack);

            AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 1, 0.3f);
        }

        public void Close()
        {
            Model.BackToCase();
        }

        public bool IsVignette
        {
            get { return Model.IsVignette; }
        }

        public string ReplacementTitle
        {
            get { return Model.ReplacementTitle; }
        }
    }
}
