/*
 * Chooses a resolution profile by passing its name to the caller's config function and remembers
 * the one that succeeded. Screens taller than 800 pixels try HiRes first without erroring.
 * Standard is then tried with errOnFail set, and if it also returns null, Configure throws. For
 * example, at 1080 pixels with no HiRes config, Standard is used.
 */
using System;
using UnityEngine;

namespace CoreEngine.BundleManager
{
    public static class ProfileConfigHelper
    {
        private enum Profile
        {
            Unknown = 0,

            Standard,
            HiRes
        }

        private static Profile mCurrentProfile = Profile.Unknown;

        public static void Configure(Func<string, bool, ProfileConfig> configFn)
        {
            ProfileConfig profile = null;
            if (Screen.height > 800)
            {
                profile = TryConfig(configFn, Profile.HiRes, false);
            }

            if (profile == null)
            {
                profile = TryConfig(configFn, Profile.Standard, errOnFail: true);
            }

            if (profile == null)
            {
                throw new NotSupportedException("Cannot handle this config");
            }
        }

        private static ProfileConfig TryConfig(Func<string, bool, ProfileConfig> configFn, Profile profile, bool errOnFail)
        {
            var config = configFn(profile.ToString(), errOnFail);

            // A null config keeps the earlier profile, so IsHiResolution stays false until a HiRes
            // attempt succeeds.
            mCurrentProfile = config == null ? mCurrentProfile : profile;

            return config;
        }

        public static bool IsHiResolution()
        {
            return mCurrentProfile == Profile.HiRes;
        }
    }
}
