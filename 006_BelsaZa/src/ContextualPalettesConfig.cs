using System;
using UnityEngine;

/// <summary>
/// Palette of UI colors related to a specific context. Useful to quickly change a bunch
/// of related objects' colors.
/// </summary>
public class ContextualPalettesConfig : ScriptableObject
{
    [SerializeField] private bool mUseSpecialEventPalette;

    [SerializeField]
    private ColorSet[] mSets;

    public bool UseSpecialEventPalette
    {
        get { return mUseSpecialEventPalette; }
    }

    public Color GetRegularColor(int index)
    {
        return GetColorSet(index).Regular;
    }

    public Color GetLKColor(int index)
    {
        return GetColorSet(index).LK;
    }

    public Color GetSpecialEventColor(int index)
    {
        return GetColorSet(index).SpecialEvent;
    }

    /// <summary>
    /// An index past the end falls back to set 0 with a warning, but a negative index is not
    /// guarded here.
    /// </summary>
    private ColorSet GetColorSet(int index)
    {
        if (mSets.Length <= index)
        {
            Debug.LogWarning("Color palette does not contain index " + index + ".");
            index = 0;
        }

        return mSets[index];
    }

    [Serializable]
    private class ColorSet
    {
        public Color Regular;
        public Color LK;
        public Color SpecialEvent;
    }
}
