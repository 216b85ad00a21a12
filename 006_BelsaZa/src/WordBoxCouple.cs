/*
 * Pairs an active word label with an inactive clone of a template and keeps their text and sprite
 * in step. The bound hidden object's visibility decides which label is shown: the active one when
 * visible, the inactive one otherwise. Setting HiddenObject moves the event subscriptions from the
 * old object to the new one and applies the current visibility at once. After collection,
 * visibility changes are no longer followed.
 */
using UnityEngine;

class WordBoxCouple
{
    #region Constructors

    public WordBoxCouple(HoWordBox activeLabel, GameObject inactiveTemplate)
    {
        ActiveLabel = activeLabel;
        
        // The clone takes the active label's target settings and starts hidden.
        GameObject inactiveClone = GameObject.Instantiate(inactiveTemplate);

        InactiveLabel = inactiveClone.GetComponent<HoWordBox>();
        InactiveLabel.CopyTargetSettings(ActiveLabel);

        inactiveClone.SetActive(false);
    }

    #endregion

    #region Properties

    public HoWordBox ActiveLabel
    {
        get;
        private set;
    }

    public HoWordBox InactiveLabel
    {
        get;
        private set;
    }

    public string Text
    {
        get
        {
            return ActiveLabel.Text;
        }

        set
        {
            ActiveLabel.Text = value;
            InactiveLabel.Text = value;
        }
    }

    private HiddenObject _hiddenObject;
    public HiddenObject HiddenObject
    {
        get
        {
            return this._hiddenObject;
        }

        set
        {
            // Unhooks the previous object so it no longer toggles these labels.
            if (this._hiddenObject != null)
            {
                this._hiddenObject.CollectedEvent -= OnHOCollected;
                this._hiddenObject.VisibilityChangedEvent -= OnHOVisibilityChanged;
            }

            this._hiddenObject = value;

            if (this._hiddenObject != null)
            {
                this._hiddenObject.CollectedEvent += OnHOCollected;
                this._hiddenObject.VisibilityChangedEvent += OnHOVisibilityChanged;
                // Applies the new object's current visibility now rather than waiting for its next
                // change.
                this.OnHOVisibilityChanged(this._hiddenObject, this._hiddenObject.Visible);
            }
        }
    }

    #endregion

    #region Public Methods

    public void SetSprite(Sprite sprite)
    {
        ActiveLabel.SetSprite(sprite);
        InactiveLabel.SetSprite(sprite);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Stops following visibility, so the labels keep whatever state they had when the object was
    /// collected.
    /// </summary>
    private void OnHOCollected(HiddenObject ho)
    {
        ho.VisibilityChangedEvent -= OnHOVisibilityChanged;
    }

    /// <summary>
    /// Each label is null-checked on its own; whichever exists is toggled.
    /// </summary>
    private void OnHOVisibilityChanged(HiddenObject ho, bool visibility)
    {

        if (ActiveLabel != null)
        {
            ActiveLabel.gameObject.SetActive(visibility);
            // A preview showing on the active label is closed when that label hides.
            if (visibility == false && ActiveLabel.HasPreviewShowing == true)
            {
                ActiveLabel.HidePreview();
            }
        }

        if (InactiveLabel != null)
        {
            InactiveLabel.gameObject.SetActive(!visibility);
        }
    }

    #endregion
}
