/*
 * Colors or swaps a UI graphic once at Start, based on case context and a shared palette asset. In
 * an LK case, the color comes from the palette's LK entry, and an optional LK graphic replaces
 * this one. Otherwise, the special-event or regular color is used, depending on the palette's
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attach this to a graphic component to handle the adaptation with the desired color.
/// </summary>
[ExecuteInEditMode]
public class ContextualGraphicAdaptator : MonoBehaviour
{
    [SerializeField] private ContextualPalettesConfig mPalettes;

    [SerializeField][Tooltip("LK Image is optional. Use it only if there is an image to show.")]
    private Graphic mLKGraphic;

    [SerializeField][Tooltip("If you want to change asset rather than color, leave this field's value to '-1'.")]
    private int mColorIndex = -1;

    private Graphic mGraphic;

    private bool ColorIndexIsValid
    {
        get { return mColorIndex >= 0; }
    }

    private void Start()
    {
        SetupGraphic();
    }

    private void SetupGraphic()
    {
        mGraphic = GetComponent<Graphic>();

        // The LK check comes first, so in LK cases the palette's special-event flag is never read.
        if (CaseProgressionUtils.IsLKCase)
        {
            SetupForLK();
        }
        else if (mGraphic != null && ColorIndexIsValid)
        {
            if (mPalettes.UseSpecialEventPalette)
            {
                mGraphic.color = mPalettes.GetSpecialEventColor(mColorIndex);
            }
            else
            {
                mGraphic.color = mPalettes.GetRegularColor(mColorIndex);
            }
        }
    }

    private void SetupForLK()
    {
        bool shouldShowLKImage = mLKGraphic != null;

        if (mGraphic != null)
        {
            if (ColorIndexIsValid)
            {
                mGraphic.color = mPalettes.GetLKColor(mColorIndex);
            }

            // When an LK graphic is assigned, this graphic is hidden and the LK one is shown.
            // Without one, this graphic stays visible.
            mGraphic.enabled = !shouldShowLKImage;
        }

        if (shouldShowLKImage)
        {
            mLKGraphic.enabled = true;
        }
    }
}
