/*
 * Computes asset-bundle cache sizes in bytes from megabyte and percentage settings. Separate
 * settings are kept for high-resolution and low-resolution profiles, chosen by
 * ProfileConfigHelper.IsHiResolution on each read.
 */
using UnityEngine;
using CoreEngine.BundleManager;


public class BundleConfig : SwrveConfig
{
    private const long Megabyte = 1024 * 1024;

    public long InitialCache {
        get {
            // The int megabyte count is multiplied by a long, so the product is computed as long
            // and cannot overflow int.
            return (ProfileConfigHelper.IsHiResolution() ? mInitialCacheInMB_HiRes : mInitialCacheInMB_LoRes) * Megabyte;
        }
    }

    public long MinCache {
        get {
            return (ProfileConfigHelper.IsHiResolution() ? mMinCacheInMB_HiRes : mMinCacheInMB_LoRes) * Megabyte;
        }
    }

    /// <summary>
    /// The maximum is a percentage of total disk space, capped at free space plus the space the
    /// cache already occupies, then raised to MinCache if that cap falls below it. For example, 10%
    /// of 32000 MB gives 3200 MB. With 1000 MB available this drops to 1000, and with a minimum of
    /// 1500 it rises to 1500.
    /// </summary>
    public long MaxCache {
        get {
            float CachePct = (ProfileConfigHelper.IsHiResolution() ? mMaxCacheInPct_HiRes : mMaxCacheInPct_LoRes) / 100f;
            long max = (long)(CachePct * DiskSpaceUtils.TotalDiskSpace);
            long min = MinCache;

            long available = DiskSpaceUtils.AvailableDiskSpace + Caching.spaceOccupied;
            max = max < available ? max : available;
            max = max < min ? min : max;

            return max;
        }
    }

    [SerializeField][SwrveResourceAttribute("MaxCacheInPct_HiRes")]     int mMaxCacheInPct_HiRes;
    [SerializeField][SwrveResourceAttribute("MaxCacheInPct_LoRes")]     int mMaxCacheInPct_LoRes;
    [SerializeField][SwrveResourceAttribute("MinCacheInMB_HiRes")]      int mMinCacheInMB_HiRes;
    [SerializeField][SwrveResourceAttribute("MinCacheInMB_LoRes")]      int mMinCacheInMB_LoRes;
    [SerializeField][SwrveResourceAttribute("InitialCacheInMB_HiRes")]  int mInitialCacheInMB_HiRes;
    [SerializeField][SwrveResourceAttribute("InitialCacheInMB_LoRes")]  int mInitialCacheInMB_LoRes;

}
