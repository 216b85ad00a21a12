/*
 * Exposes two read-only integer settings loaded through the Swrve resource attributes.
 */
using UnityEngine;

public class HoLaunchConfig : SwrveConfig
{
	[SerializeField, SwrveResource("DaysToPulseBooster")]
	private int mDaysToPulseBooster;
	public int DaysToPulseBooster { get { return this.mDaysToPulseBooster; } }

	[SerializeField, SwrveResource("HoToPulseBooster")]
	private int mHoToPulseBooster;
	public int HoToPulseBooster { get { return this.mHoToPulseBooster; } }
}
