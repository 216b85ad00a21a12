/*
 * Toggles the graphic between two materials on each SwapMaterial call. The flag starts false, so
 * the first call applies the second material.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaterialSwapper : MonoBehaviour
{
    [SerializeField] private Material mFirst;
    [SerializeField] private Material mSecond;
    [SerializeField] private Graphic mImage;

    private bool mIsCurrentMaterialSecond;

    public void SwapMaterial()
    {
        if (mIsCurrentMaterialSecond)
        {
            mImage.material = mFirst;
        }
        else
        {
            mImage.material = mSecond;
        }

        mIsCurrentMaterialSecond = !mIsCurrentMaterialSecond;
    }
}
