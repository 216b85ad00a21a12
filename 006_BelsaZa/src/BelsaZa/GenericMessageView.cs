/*
 * Message popup view whose title, message and picture pass straight through to UI fields set in
 * the prefab; GUIAttribute makes GUIManager attach a GenericMessagePresenter.
 */
namespace BelsaZa
{
    using UnityEngine;
    using UnityEngine.UI;

    [GUIAttribute(typeof(GenericMessagePresenter))] [MockModelAttribute(typeof(MockGenericMessageModel))]
    public class GenericMessageView : GUIBaseView, IGenericMessageView
    {
        #pragma warning disable 169
        /// <summary>
        /// Assigned in the prefab; the properties below use these fields directly, so a field left
        /// unassigned throws on first access.
        /// </summary>
        [SerializeField] private Image mPictureField;
        [SerializeField] private Text mTitleField;
        [SerializeField] private Text mMessageField;
        #pragma warning restore 169

        private GenericMessagePresenter Presenter
        {
            get { return mPresenter as GenericMessagePresenter; }
        }

        public Sprite Picture
        {
            get { return mPictureField.sprite; }
            set { mPictureField.sprite = value; }
        }

        public string Title
        {
            get { return mTitleField.text; }
            set { mTitleField.text = value; }
        }

        public string Message
        {
            get { return mMessageField.text; }
            set { mMessageField.text = value; }
        }

        public void OnCloseClicked()
        {
            Presenter.Close();
        }
    }
}
