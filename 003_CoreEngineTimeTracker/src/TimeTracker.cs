/*
 * Times named tags through a scene-wide singleton and produces a JSON report of the finished
 * timings. The static methods forward to the singleton instance, and nothing is recorded until
 * ActivateTracking has run. Each tag gets a TagInfo that captures device details and adds up
 * elapsed time across start and stop pairs. A normal stop moves the record to a finished list,
 * while a session stop keeps it keyed so later starts keep adding to the same total. Each stop is
 * checked against the inspector-configured thresholds, and the report includes only records that
 * are not running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CoreEngine.TimeTracker
{
    /// <summary>
    /// Limit set in the inspector; CheckTimeThreshold matches it to a tag by exact string equality.
    /// </summary>
    [Serializable]
    internal class TagThreshold
    {
        public string tag = string.Empty;

        public int maxTimeInSecond;
    }

    [JsonSerializable]
    internal class TagInfo
    {
        [JsonValue("Tag")]
        public string Tag { get; set; }
        [JsonValue("OS")]
        public string OS { get; set; }
        [JsonValue("Device")]
        public string Device { get; set; }
        [JsonValue("Version")]
        public string Version { get; set; }
        [JsonValue("TotalRAM")]
        public int FreeRAM { get; set; }
        [JsonValue("Duration")]
        private string DurationStr { get { return this.mAccumulator.ToString(); } }
        public TimeSpan Duration { get { return this.mAccumulator; } }
        public DateTime StartTime { get; set; }
        public DateTime StopTime { get; set; }
        public bool IsRunning { get; set; }

        /// <summary>
        /// Sum of the completed running intervals; the interval in progress is added only when
        /// SetStopTime runs.
        /// </summary>
        private TimeSpan mAccumulator;

        public TagInfo(string tag, string version)
        {
            Tag = tag;
            StartTime = DateTime.Now;
            IsRunning = true;
            OS = SystemInfo.operatingSystem;
            Device = SystemInfo.deviceModel;
            FreeRAM = SystemInfo.systemMemorySize;
            Version = version;
        }

        public void SetStopTime()
        {
            StopTime = DateTime.Now;
            IsRunning = false;
            // Adds only the latest interval, so runs of 2 s and then 3 s give a Duration of 5 s.
            mAccumulator += GetTimeSpan();
        }

        private TimeSpan GetTimeSpan()
        {
            return StopTime - StartTime;
        }

        /// <summary>
        /// Resuming sets a new StartTime, so the time spent stopped is not counted; a call while
        /// already running keeps the original start.
        /// </summary>
        public void SetRunning()
        {
            if (!IsRunning)
            {
                StartTime = DateTime.Now;
                IsRunning = true;
            }
        }
    }

    public class TimeTracker : PersistentSceneSingleton<TimeTracker>
    {
        #region Members

        private bool mActive = false;
        [SerializeField]
        private TagThreshold[] m_TagTimeThreshold;

        private string mCurrentVersion = string.Empty;
        private Dictionary<string, TagInfo> mTagInfos = new Dictionary<string, TagInfo>();
        private List<TagInfo> mTagsList = new List<TagInfo>();
        #endregion
        #region Static
        /// <summary>
        /// The version must be set before any start, because each TagInfo copies mCurrentVersion
        /// when it is created.
        /// </summary>
        public static void ActivateTracking(string currentVersion)
        {
            SceneSingleton<TimeTracker>.Instance.mCurrentVersion = currentVersion;
            SceneSingleton<TimeTracker>.Instance.ActivateTrackingImpl();
        }

        public static void StartSessionTracking(string tag)
        {
            SceneSingleton<TimeTracker>.Instance.StartTrackingImpl(tag, true);
        }

        public static void StopSessionTracking(string tag)
        {
            SceneSingleton<TimeTracker>.Instance.StopTrackingImpl(tag, true);
        }

        public static void StartTracking(string tag)
        {
            SceneSingleton<TimeTracker>.Instance.StartTrackingImpl(tag);
        }

        public static void StopTracking(string tag)
        {
            SceneSingleton<TimeTracker>.Instance.StopTrackingImpl(tag);
        }

        public static string GetJsonReport()
        {
            return SceneSingleton<TimeTracker>.Instance.GetJsonReportImpl();
        }

        public static void Reset()
        {
            SceneSingleton<TimeTracker>.Instance.ResetImpl();
        }

        #endregion
        #region Interface

        private void ActivateTrackingImpl()
        {
            mActive = true;
        }

        /// <summary>
        /// Starting works the same way for session and normal tags; the two differ only when
        /// stopped.
        /// </summary>
        protected void StartTrackingImpl(string tag, bool session = false)
        {
            if (!mActive)
            {
                return;
            }

            // An existing entry is resumed rather than replaced, so its accumulated duration is
            // kept.
            if (mTagInfos.ContainsKey(tag))
            {
                mTagInfos[tag].SetRunning();
                return;
            }

            mTagInfos.Add(tag, new TagInfo(tag, mCurrentVersion));
        }

        protected void StopTrackingImpl(string tag, bool session = false)
        {
            if (!mActive)
            {
                return;
            }

            if(!mTagInfos.ContainsKey(tag))
            {
                Debug.LogWarning("Tag not found, the tag will be ignored (" + tag + ")");
                return;
            }

            // Without this check, a second stop would measure from the same StartTime again and
            // add that interval twice.
            if (!mTagInfos[tag].IsRunning)
            {
                Debug.LogWarning("This tag is already closed, the new stop time will be ignored (" + tag + ")");
                return;
            }

            mTagInfos[tag].SetStopTime();
            CheckTimeThreshold(mTagInfos[tag]);

            // Normal tags leave the dictionary, so a later start of the same tag creates a new
            // record at zero; session tags stay and keep accumulating.
            if (!session)
            {
                mTagsList.Add(mTagInfos[tag]);
                mTagInfos.Remove(tag);
            }

        }

        private string GetJsonReportImpl()
        {
            // Merges finished records with keyed ones; running entries are filtered out below, so
            // a session tag is reported only while it is stopped.
            List<TagInfo> outputList = new List<TagInfo>(mTagsList);
            outputList.AddRange(mTagInfos.Values);

            List<TagInfo> valList = new List<TagInfo>();
            foreach(var tag in outputList)
            {
                if(!tag.IsRunning)
                {
                    valList.Add(tag);
                }
            }

            return JsonObjectHelper.Serialize(valList);
        }

        private void ResetImpl()
        {
            // Clears all records but leaves the active flag and the version unchanged.
            mTagsList.Clear();
            mTagInfos.Clear();
        }
        #endregion

        /// <summary>
        /// Only logs a warning. The comparison is strictly greater, and the scan ends at the first
        /// matching threshold that is exceeded. For example, maxTimeInSecond 90 becomes 00:01:30,
        /// and a 00:01:31 duration warns.
        /// </summary>
        private void CheckTimeThreshold(TagInfo tag)
        {
            foreach (var entry in m_TagTimeThreshold)
            {
                if (entry.tag == tag.Tag)
                {
                    if (tag.Duration > new TimeSpan(0,0,entry.maxTimeInSecond))
                    {
                        Debug.LogWarning("TimeTracker - Maximum time reach (" + tag.Tag + " => Max: " + new TimeSpan(0, 0, entry.maxTimeInSecond) + ", Current: " + tag.Duration + ")");
                        return;
                    }
                }
            }
        }
    }
}
