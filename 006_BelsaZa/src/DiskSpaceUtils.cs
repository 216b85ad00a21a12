/*
 * Compares free disk space with the InitialCache and MinCache thresholds of BundleConfig. Space
 * already held by Unity's Caching counts toward the free total. Real sizes come from Android's
 * StatFs on the temporary cache path. On any other platform a fixed large value is used, so both
 * checks pass.
 */
using System;
using UnityEngine;

public static class DiskSpaceUtils
{
    /// <summary>
    /// Each access builds a new StatFs, so every size computation creates two Java objects.
    /// </summary>
    private static AndroidJavaObject StatFs
    {
        get { return new AndroidJavaObject("android.os.StatFs", PathUtils.TemporaryCachePath); }
    }

    public static bool InitialSpaceRequirementIsMet
    {
        get { return (AvailableDiskSpace + Caching.spaceOccupied) >= (SwrveConfig.Get<BundleConfig>().InitialCache); }
    }

    public static bool SpaceRequirementIsMet
    {
        get { return (AvailableDiskSpace + Caching.spaceOccupied) >= (SwrveConfig.Get<BundleConfig>().MinCache); }
    }

    public static long AvailableDiskSpace
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // The block size is cast to long before multiplying, so the product of the two int
                // results cannot overflow.
                return (long)StatFs.Call<int>("getBlockSize")*StatFs.Call<int>("getAvailableBlocks");
            }
            // Half of Int64.MaxValue leaves room to add Caching.spaceOccupied without overflowing
            // long.
            return Int64.MaxValue / 2;
        }
    }

    public static long TotalDiskSpace
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return (long)StatFs.Call<int>("getBlockSize")*StatFs.Call<int>("getBlockCount");
            }
            return Int64.MaxValue / 2;
        }
    }
}
