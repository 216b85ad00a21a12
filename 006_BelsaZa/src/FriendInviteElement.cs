/*
 * One row of the friend invite list. It shows a name and icon, and reports its checkbox changes to
 * the owning FriendInviteView, keyed by the stored Facebook ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendInviteElement : MonoBehaviour
{
    public Text mText = null;

    public Toggle mCheckBox = null;

    public Image mFacebook = null;

    public RawImage mFPicture = null;

    public BelsaZa.FriendInviteView mView = null;

    public string mFacebookId = string.Empty;

    public Vector3 mInitialPosition = Vector3.zero;

    private void Start()
    {
        // Rows start selected; if this changes the value, the Toggle raises onValueChanged.
        this.mCheckBox.isOn = true;
    }

    private void Update() {}

    public void OnValueChanged(bool val)
    {
        if (this.mView != null)
            this.mView.UpdateCheckBox(mFacebookId, val);
    }

    public void SetText(string text)
    {
        if (this.mText != null)
            this.mText.text = text;
    }

    public void SetImage(Sprite sprite)
    {
        if (this.mFacebook != null)
            this.mFacebook.sprite = sprite;
    }
}
