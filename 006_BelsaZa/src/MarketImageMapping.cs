/*
 * Returns the image name of one entry chosen at random from the inherited mapping list.
 */
using UnityEngine;

public sealed class MarketImageMapping : ImageMapping
{
    #region methods
    public string RandomImageName()
    {
        int count = UnityEngine.Random.Range(0, mImageMapping.Count);
        return mImageMapping[count].imageName;
    }
    #endregion
}
