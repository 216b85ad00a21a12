/*
 * Holds what a minigame score screen shows: a clue name, a clue sprite, a black flag, a vignette
 * flag and an optional replacement title. The model also relays a "back to case" request to every
 * handler added to OnQuitScoreScreen. The full constructor loads the sprite from an asset bundle
 * by its lowercased name. A failed load is logged rather than rethrown. Dispose drops the sprite
 * and all handlers.
 */
using CoreEngine.UI;
using System;
using UnityEngine;
using CoreEngine.BundleManager;

namespace BelsaZa
{
    public sealed class ScoreScreen_MinigameModel : IDisposable, IGUIModel, IScoreScreen_MinigameModel
    {
        /// <summary>
        /// Starts as an empty delegate so that BackToCase can invoke it without a null check while
        /// nobody has subscribed.
        /// </summary>
        private Action mOnQuitScoreScreen = () => { };

        public event Action OnQuitScoreScreen
        {
            add
            {
                this.mOnQuitScoreScreen += value;
            }
            remove
            {
                this.mOnQuitScoreScreen -= value;
            }
        }

        public string ClueName
        {
            get;
            set;
        }

        public Sprite ClueSprite
        {
            get;
            set;
        }

        public bool IsBlack
        {
            get;
            private set;
        }

        public bool IsVignette
        {
            get;
            private set;
        }

        public string ReplacementTitle
        {
            get;
            private set;
        }

        /// <summary>
        /// Leaves IsVignette false and ReplacementTitle null, since only the full constructor sets
        /// them.
        /// </summary>
        public ScoreScreen_MinigameModel()
        {
            ClueName = string.Empty;
            ClueSprite = null;
            IsBlack = false;
        }

        public ScoreScreen_MinigameModel(string clueName, string spriteName, bool isBlack, bool isVignette = false, string replacementTitle = null)
        {
            this.IsBlack = isBlack;
            this.ClueName = clueName;
            this.IsVignette = isVignette;
            this.ReplacementTitle = replacementTitle;

            // Only ArgumentException is caught; in that case ClueSprite keeps its default of null
            // and the following log prints it that way.
            try{
                this.ClueSprite = TextureExtensions.CreateSprite(AssetLoader.LoadAsset<Texture2D>(spriteName.ToLower()));
            }
            catch (ArgumentException)
            {
                // The missing-bundle error is suppressed while running under the flow tool.
                if(!NavigationController.IsFlowTool)
                {
                    Debug.LogError("Missing Sprite Bundle: " + spriteName);
                }
            }
            Debug.Log(spriteName + " - " + this.ClueSprite);
        }

        public void Dispose()
        {
            this.ClueSprite = null;
            this.mOnQuitScoreScreen = null;
        }

        public void BackToCase()
        {
            this.mOnQuitScoreScreen();
        }
    }
}
