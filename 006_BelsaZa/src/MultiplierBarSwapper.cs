/*
 * Switches between a normal and a boosted multiplier bar by playing one animation clip forwards or
 * backwards. Each switch hands back, through out parameters, the progress bar and icon list the
 * caller should drive from then on. A separate pulse clip plus an outline highlights the boosted
 * bar.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiplierBarSwapper : MonoBehaviour 
{
    /// <summary>
    /// The root, progress bar and icons of one bar variant, filled in the inspector.
    /// </summary>
    [System.Serializable]
    public class MultiplierBar
    {
        public GameObject BarRoot;
        public RectTransform ProgressBar;
        public List<MultiplicatorIcon> MultiplicatorIconList = new List<MultiplicatorIcon>();
    }

    [SerializeField]
    private MultiplierBar mNormalBar;
    [SerializeField]
    private MultiplierBar mBoostedBar;

    [SerializeField]
    private UIFX.UISpriteOutline mBoostedOutline;

    public void SwapToBoosted(out RectTransform progressBar, out List<MultiplicatorIcon> iconList)
    {
        // Rewinds to the start and plays forwards to show the boosted bar.
        GetComponent<Animation>()["MultiplierBarSwap"].time = 0.0f;
        GetComponent<Animation>()["MultiplierBarSwap"].speed = 1.0f;
        GetComponent<Animation>().Play("MultiplierBarSwap");
        progressBar = mBoostedBar.ProgressBar;
        iconList = mBoostedBar.MultiplicatorIconList;
    }

    public void SwapToNormal(out RectTransform progressBar, out List<MultiplicatorIcon> iconList)
    {
        // Starts at the clip's end with negative speed, so the same clip plays backwards to show
        // the normal bar.
        GetComponent<Animation>()["MultiplierBarSwap"].time = GetComponent<Animation>()["MultiplierBarSwap"].length;
        GetComponent<Animation>()["MultiplierBarSwap"].speed = -1.0f;
        GetComponent<Animation>().Play("MultiplierBarSwap");
        progressBar = mNormalBar.ProgressBar;
        iconList = mNormalBar.MultiplicatorIconList;
    }

    public void PlayBoostedBarPulse()
    {
        // The outline is enabled together with the pulse and disabled again in
        // StopBoostedBarPulse.
        mBoostedOutline.enabled = true;
        GetComponent<Animation>().Play("MultiplierBarPulse");
    }

    public void StopBoostedBarPulse()
    {
        mBoostedOutline.enabled = false;
        GetComponent<Animation>().Stop("MultiplierBarPulse");
    }
}
