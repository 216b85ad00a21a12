/*
 * Sorts the device screen into four profiles by physical width in inches and aspect ratio. Setting
 * Use6Buttons pins ScreenProfile to Big_16x9 when true or Small_16x9 when false for the rest of
 * the run. IsSmall calls GetProfile directly, so it always reports the measured screen.
 */
using UnityEngine;
using CoreEngine;

public static class ScreenProfileHelper
{
		public enum Profile
		{
				Small_16x9,
				Big_16x9,
				Small_4x3,
				Big_4x3,
				// Profiles the text and character layouts test for; ScreenProfile does not give them.
				Big_16x10,
				HDWide,
		}
	
		private const float RatioLimit = 1.5f;
		private const float SizeLimit = 4.7f;

		private static bool mIsCheated = false;
		private static bool mUse6Buttons = true;
	
		public static bool Use6Buttons
		{ 
			get
			{ 
				return mUse6Buttons;
			} 
			set
			{
					mIsCheated = true;
					mUse6Buttons = value;
				}
		}

		public static bool IsSmall
		{
				get
			{
				Profile profile = GetProfile ();
				if (profile == Profile.Small_16x9 || profile == Profile.Small_4x3) {
					return true;
				} else {
					return false;
				}
			}
		}

		public static Profile ScreenProfile ()
		{
			if (mIsCheated)
            {
				if (Use6Buttons)
                    return Profile.Big_16x9;
                else
                    return Profile.Small_16x9;
            }
            return GetProfile ();
        }
		
		static float GetSize ()
		{
				return Screen.width / Screen.dpi;
		}
		
		static float GetRatio ()
		{
				return (float) Screen.width / Screen.height;
		}
		
		static Profile GetProfile ()
		{
				// Example: 1920x1080 at 400 dpi gives a ratio of 1.78, which is above 1.5, so big
				// is set, and a width of 4.8 in, which is above 4.7, so Big_16x9. At 480 dpi the
				// width is 4.0 in, giving Small_16x9.
				bool big = GetRatio () > RatioLimit;
		
				if (GetSize () > SizeLimit) {
						if (big) {
								return Profile.Big_16x9;
						} else {
								return Profile.Big_4x3;
						}
				} else {
						if (big) {
								return Profile.Small_16x9;
						} else {
								return Profile.Small_4x3;
						}
				}
		}

}
