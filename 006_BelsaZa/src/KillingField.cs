/*
 * Zone laid out along the kill bar from a position and width given in percent of bar length. The
 * owning KillingBar must be assigned through Setup or the inspector before Start, which sizes the
 * rect from the bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class KillingField : MonoBehaviour
{
    [SerializeField]
    protected KillingBar mKillingBar;
    private float mWidth;
    [SerializeField]
    private Image mImage;
    private Color mStandardColor;
    [SerializeField]
    private Sprite mPositive, mNegative, mNeutral;

    [Range(0, 100)]
    public float mPosition;
    [Range(0, 100)]
    public float mWidthPercent;

    public bool Selected = false;
    private RectTransform mRect;

    public virtual void Start()
    {
        mRect = this.GetComponent<RectTransform>();
        // Zones are drawn 30 units shorter than the bar height; the cursor uses +30.
        SetRect(-30);

    }

    public void Setup(KillingBar killingBar)
    {
        mKillingBar = killingBar;
    }

    public void SetRect(float heightOffset)
    {
        mWidth = mWidthPercent * mKillingBar.BarWidth / 100f;
        mRect.sizeDelta = new Vector2(mKillingBar.BarHeight + heightOffset, mWidth);
        // Maps 0 to 100 percent onto -BarWidth/2 to +BarWidth/2 around the bar centre.
        mRect.anchoredPosition3D = new Vector3(0f, mPosition * mKillingBar.BarWidth / 100f - mKillingBar.BarWidth / 2f, 0);
    }
    public bool IsSelected(float position)
    {
        // At position 40 with width 10, positions from 35 to 45 inclusive count as selected.
        float firstThreshold = mPosition - mWidthPercent / 2f;
        float secondThreshold = mPosition + mWidthPercent / 2f;
        if (firstThreshold <= position && position <= secondThreshold)
        {

            return true;
        }
        else
        {
            // Zones not under the cursor show the positive sprite.
            mImage.sprite = mPositive;
            return false;
        }
    }

    public virtual void Win()
    {
        mImage.sprite = mNeutral;
    }

    public void MakeBlack()
    {
        mImage.sprite = mNegative;
    }
}
