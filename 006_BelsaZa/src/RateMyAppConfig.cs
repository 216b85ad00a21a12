/*
 * Holds rating-popup settings read into serialized fields, the number of HOs between popups and
 * per-store rating URLs, of which RateURL returns the Google Play one.
 */
using UnityEngine;

public class RateMyAppConfig : SwrveConfig
{
	#region Fields

	[SerializeField]
	[SwrveResourceAttribute("HOsBetweenPopup")]
	private int mHOsBetweenPopup;

	[SerializeField]
	[SwrveResourceAttribute("RateUrlApple")]
	private string mRateUrlApple;

	[SerializeField]
	[SwrveResourceAttribute("RateUrlAmazon")]
	private string mRateUrlAmazon;

	[SerializeField]
	[SwrveResourceAttribute("RateUrlGooglePlay")]
	private string mRateUrlGooglePlay;

	#endregion

	public int HOsBetweenPopup { get { return mHOsBetweenPopup; } }
	public string RateURL { get { return mRateUrlGooglePlay; } }
}
