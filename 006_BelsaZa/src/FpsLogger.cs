/*
 * Measures frames per second once for each scene in mLevelToMonitor. After each load, a listed
 * scene not yet measured waits DelayAfterLoading seconds, then frames are counted for
 * MonitoringLenght seconds and the truncated rate is stored under the scene name. When every
 * listed scene has a result, an "Average" entry is added and the PlayerPrefs key "LoggedFPS" is
 * set to 1. From then on, the next load end destroys the logger.
 */
using System.Collections.Generic;
using CoreEngine;
using UnityEngine;

public class FpsLogger : MonoBehaviour
{
    private static FpsLogger Instance = null;

    // Editor properties
    [SerializeField]
    private List<Level>             mLevelToMonitor;

    // Private properties
    private Dictionary<string, object>  mResults = new Dictionary<string, object>();
    private bool                    mIsMonitoring = false;
    private bool                    mIsDelayDone = false;
    private int                     mFrameCount = 0;
    private float                   mDT = 0.0f;
    private Level                   mCurrentLevel;

    /// <summary>
    /// Only the first instance subscribes and persists across loads. Later copies stay passive, and
    /// any load end they see leads to their CleanUp.
    /// </summary>
    public void Awake()
    {
        if (Instance == null)
        {
            LoadingController.EndLoadEvent += EndLoadEvent;
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Also runs on duplicates; only the registered instance clears the static Instance.
    /// </summary>
    public void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
        LoadingController.EndLoadEvent -= EndLoadEvent;
    }

    public void Update()
    {
        if (!mIsMonitoring)
        {
            return;
        }

        // mDT counts the waiting time too. IsDelayed resets it to zero once the delay has passed,
        // so the measured window starts at that point.
        mDT += Time.deltaTime;

        if (IsDelayed())
        {
            return;
        }

        mFrameCount++;
        // For example, 61 frames counted when mDT reaches 1.01 s against a length of 1 gives 60.
        if (mDT > mCurrentLevel.MonitoringLenght)
        {
            UpdateResults();
            mIsMonitoring = false;
        }
    }

    void EndLoadEvent()
    {
        if (CanStart())
        {
            StartMonitoring(Scenes.CurrentScene.UnityScene);
        }
        else
        {
            CleanUp();
        }
    }

    /// <summary>
    /// Serializable so the scene entries can be edited in the inspector list. MonitoringLenght
    /// defaults to one second.
    /// </summary>
    [System.Serializable]
    public class Level
    {
        public string   SceneName;
        public float    DelayAfterLoading;
        public float    MonitoringLenght = 1.0f;
    }

    #region Execution
    private bool CanStart()
    {
        if (Instance == this && PlayerPrefs.GetInt("LoggedFPS", 0) == 0)
        {
            return true;
        }
        return false;
    }

    private void StartMonitoring(string level)
    {
        // Cleared first, so a load of a scene that is not listed drops any measurement still
        // running, and no result is stored for it.
        mIsMonitoring = false;


        if (SetLevel(level))
        {
            mFrameCount = 0;
            mDT = 0.0f;
            mIsMonitoring = true;
            mIsDelayDone = false;
        }
    }

    /// <summary>
    /// Rejects an empty name, a scene already measured and a scene that is not listed. If two
    /// entries share a name, the first one wins.
    /// </summary>
    private bool SetLevel(string levelName)
    {
        if (string.IsNullOrEmpty(levelName))
        {
            return false;
        }

        if (mResults.ContainsKey(levelName))
        {
            return false;
        }

        foreach (Level lLevel in mLevelToMonitor)
        {
            if (lLevel.SceneName == levelName)
            {
                mCurrentLevel = lLevel;
                return true;
            }
        }

        return false;
    }

    private void UpdateResults()
    {
        // mFrameCount / mDT is a float division, truncated to int by the cast.
        mResults.Add(mCurrentLevel.SceneName, (int)(mFrameCount / mDT));

        mCurrentLevel = null;

        // Once all Scenes were added, we log the results
        if (mLevelToMonitor.Count == mResults.Count)
        {
            LogResults();
        }
    }

    private void LogResults()
    {
        if (mResults.Count > 0)
        {
            AddAverage();
            PlayerPrefs.SetInt("LoggedFPS", 1);
        }
    }

    private bool IsDelayed()
    {
        if (mIsDelayDone)
        {
            return false;
        }

        if (mDT > mCurrentLevel.DelayAfterLoading)
        {
            mIsDelayDone = true;
            mDT = 0.0f;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Integer division taken before "Average" is added, so the average is not counted in itself.
    /// For example, 60 and 45 give 105 / 2 = 52.
    /// </summary>
    private void AddAverage()
    {
        int sum = 0;
        foreach (KeyValuePair<string, object> lResult in mResults)
        {
            sum += (int)(lResult.Value);
        }
        mResults.Add("Average", sum / mResults.Count);
    }
#endregion

    /// <summary>
    /// Empties and releases both collections, gives up the static instance and destroys the object.
    /// OnDestroy then removes the load handler.
    /// </summary>
    private void CleanUp()
    {
        mResults.Clear();
        mResults = null;

        mLevelToMonitor.Clear();
        mLevelToMonitor = null;

        if (Instance == this)
        {
            Instance = null;
        }
        Destroy(gameObject);
    }
}
