using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    [GUI(typeof(ClueFoundPresenter))]
    public class ClueFoundView : GUIBaseView, IClueFoundView
    {
        /// <summary>
        /// Whether a found clue was already shared in this hidden-object scene; the scene clears it
        /// when it starts.
        /// </summary>
        public static bool AlreadyShared;

        [SerializeField]
        private Text mClueNameText;

        [SerializeField]
        private Image mClue;

        private ClueFoundPresenter Presenter { get { return mPresenter as ClueFoundPresenter; } }

        public string ClueName
        {
            get { return mClueNameText.text; }
            set { mClueNameText.text = value; }
        }

        public Image Clue
        {
            get { return mClue; }
            set { mClue = value; }
        }

        /// <summary>
        /// The sprite name, the one the clue takes when pinned to the board, is not used here.
        /// </summary>
        public void Init(string clueName, Sprite clueSprite, string spriteName)
        {
            ClueName = clueName;
            mClue.sprite = clueSprite;
        }

        // Called by button
        public void Close()
        {
            Presenter.Close();
        }
    }
}
