using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class allows a parallax effect support with mobile device accelerometer.
/// </summary>
public class ParallaxBackground : MonoBehaviour
{
    [SerializeField]
    private float mDisplacementStrength = 0.75f;
    public List<ParallaxLayer> parallaxLayers = new List<ParallaxLayer>();
    public static bool UseLerp = true;
    public bool DebugUseLerp = true;

    /// <summary>
    /// These constants represent the physical size of the screen, in inches, for each probable device.
    /// Since web builds are the largest deliviered to users, they are being used as base line for the interpolation.
    /// </summary>
    private const float SmallestPhysicalWidth = 4.0f;
    private const float SmallestPhysicalHeight = 2.0f;
    private const float LargestPhysicalWidth = 8.0f;
    private const float LargestPhysicalHeight = 6.0f;

    /// <summary>
    /// These constants represent the parralax factor to be used.
    /// The larger the parallax factor, less movement this backgound will suffer.
    /// Since web builds are the largest deliviered to users, they define the baseline for the interpolation.
    /// </summary>
    private const float LowestParallaxFactorX = 700f;
    private const float HighestParallaxFactorX = 550f;
    private const float LowestParallaxFactorZ = 350f;
    private const float HighestParallaxFactorZ = 120f;

    /// <summary>
    /// Parallax effect multipiller.
    /// These are being interpolated for each unity player existance.
    /// </summary>
    private static float mParallaxFactorX = 100f;
    private static float mParallaxFactorZ = 5f;

    /// <summary>
    /// Property used by articy wrapper, it can't be inlined to boolean actions on PlayMaker.
    /// </summary>
    private static bool UseAccelerometer
    {
        get
        {
#if UNITY_IOS || UNITY_ANDROID
            return true;
#else
            return false;
#endif
        }
    }

    /// <summary>
    /// Interpolates the parallax factors used on this background.
    /// </summary>
    public void OnEnable()
    {
        SetParallaxFactors();
        CheatMenu.AddAction("MaxParallax", "Highest Parallax", KeyCode.None, () => { ChangeParallaxFactor(LowestParallaxFactorX); ChangeParallaxFactor(LowestParallaxFactorZ, false); });
        CheatMenu.AddAction("ResetParallax", "Reset Parallax", KeyCode.None, () => { SetParallaxFactors(); });
        CheatMenu.AddAction("IncParallax25", "Parallax X +25", KeyCode.V, () => { ChangeParallaxFactor(25); });
        CheatMenu.AddAction("IncParallax10", "Parallax Z +10", KeyCode.B, () => { ChangeParallaxFactor(10, false); });
        CheatMenu.AddAction("DecParallax25", "Parallax X -25", KeyCode.N, () => { ChangeParallaxFactor(-25); });
        CheatMenu.AddAction("DecParallax10", "Parallax Z -10", KeyCode.M, () => { ChangeParallaxFactor(-10, false); });
    }

    public void OnDisable()
    {
        CheatMenu.RemoveItem("MaxParallax");
        CheatMenu.RemoveItem("ResetParallax");
        CheatMenu.RemoveItem("IncParallax25");
        CheatMenu.RemoveItem("IncParallax10");
        CheatMenu.RemoveItem("DecParallax25");
        CheatMenu.RemoveItem("DecParallax10");
    }

    /// <summary>
    /// Stores the current screen size before displacing the parralax.
    /// </summary>
    private void SetParallaxFactors()
    {
        //Finds the resolution the game is playing at.
        Resolution actualResolution = Screen.currentResolution;
        //Gets the physical dpi we are currently playing.
        float screenDpi = PlatformConfig.ScreenDpi;
        //Divides the width and height by the dpi to get the corresponding physical size.
        float screenWidth = actualResolution.width / screenDpi;
        float screenHeight = actualResolution.height / screenDpi;

        //Interpolates using the actual physical screen size and the "baseline" for linear interpolation.
        mParallaxFactorX = InterpolateParallax(SmallestPhysicalWidth, LargestPhysicalWidth, screenWidth, LowestParallaxFactorX, HighestParallaxFactorX);
        mParallaxFactorZ = InterpolateParallax(SmallestPhysicalHeight, LargestPhysicalHeight, screenHeight, LowestParallaxFactorZ, HighestParallaxFactorZ);
    }

    /// <summary>
    /// Does the linear interpolation for the parallax factors.
    /// </summary>
    private float InterpolateParallax(float smallest, float largest, float actual, float smallParallax, float largeParallax)
    {
        float percent = Mathf.InverseLerp(smallest, largest, actual);
        return Mathf.Lerp(smallParallax, largeParallax, percent);
    }

    /// <summary>
    /// Changes the parralax for debug purpose.
    /// </summary>
    private void ChangeParallaxFactor(float change, bool onXAxis = true)
    {
        if (onXAxis)
        {
            mParallaxFactorX += change;
        }
        else
        {
            mParallaxFactorZ += change;
        }
    }

    /// <summary>
    /// Moves all parallax layers present on this background.
    /// </summary>
    private void Move(Vector2 delta)
    {
        foreach (ParallaxLayer layer in this.parallaxLayers)
        {
            if (layer != null)
            {
                layer.Move(delta, mDisplacementStrength);
            }
        }
    }
}
