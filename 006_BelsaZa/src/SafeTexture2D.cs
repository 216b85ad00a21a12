/*
 * Texture wrapper whose constructors pass each name, fallback name and fallback texture
 * combination straight to SafeAsset, and whose placeholder is a solid magenta 8x8 texture.
 */
using UnityEngine;

public class SafeTexture2D : SafeAsset<Texture2D>
{
    public SafeTexture2D(string assetName) : base(assetName)
    {
    }

    public SafeTexture2D(string assetName, string fallbackName) : base(assetName, fallbackName)
    {
    }

    public SafeTexture2D(string assetName, Texture2D fallbackTexture) : base(assetName, fallbackTexture)
    {
    }

    public SafeTexture2D(string assetName, string fallbackName, Texture2D fallbackTexture) : base(assetName, fallbackName, fallbackTexture)
    {
    }

    protected override Texture2D DefaultAsset()
    {
        Texture2D newTexture = new Texture2D(8, 8);
        // The pixel array only supplies the 64-entry length; every entry is overwritten, and Apply
        // uploads the result.
        Color32[] pink = newTexture.GetPixels32();

        for (int i = 0; i < pink.Length; i++)
        {
            pink[i] = new Color32(255, 0, 255, 255);
        }

        newTexture.SetPixels32(pink);
        newTexture.Apply();
        return newTexture;
    }
}
