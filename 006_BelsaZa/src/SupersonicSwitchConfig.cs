/*
 * Remote provider switch: UseSupersonic is true only when the integer setting is exactly 1, and
 * ProviderName returns the configured name unchanged.
 */
using UnityEngine;
using CoreEngine;

public class SupersonicSwitchConfig : SwrveConfig
{
    [ToolTip("0 = false, 1 = true")]
    [SwrveResourceAttribute("UseSupersonic")]
    [SerializeField]
    [Range(0, 1)]
    int mUseSupersonic = 1;

    [SerializeField]
    [SwrveResourceAttribute("ProviderName")]
    string mProviderName = "Supersonic";

    public bool UseSupersonic { get { return mUseSupersonic == 1; } }
    public string ProviderName { get { return mProviderName; } }
}
