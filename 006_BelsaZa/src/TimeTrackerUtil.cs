/*
 * Times loading sessions and scene transitions with TimeTracker and sends the collected JSON
 * report to PerformanceProfiler for the current user. Start begins the loading session, hooks the
 * LoadingController begin and end events, and schedules reports 45 seconds after start and every
 * 300 seconds after that.
 */
using UnityEngine;
using CoreEngine.TimeTracker;
using Taldavex.Requests.Entity;
using Taldavex;

public class TimeTrackerUtil : MonoBehaviour
{
    private const int FirstSendDelayInSeconds = 45; // Should be long enough to always be after first-time client selection overlay and player data retrieval
    private const int SendDelayInSeconds = 300;

    void Start()
    {
        TimeTracker.ActivateTracking(AppInfos.FullVersionNumber);
        StartTrackingLoading();
        // The method is invoked by name, so renaming InvokeSendReport breaks the schedule.
        InvokeRepeating("InvokeSendReport", FirstSendDelayInSeconds, SendDelayInSeconds);

        LoadingController.BeginLoadEvent += delegate
        {
            StartTransitionTracker(LoadingController.LastTransition);
        };
        LoadingController.EndLoadEvent += delegate
        {
            StopTransitionTracker(LoadingController.LastTransition);
        };
    }

    void InvokeSendReport()
    {
        SendReport();
    }

    static public void StartTrackingLoading()
    {
        // The tag depends on PlayerPrefs. FirstLaunch defaults to 1, so a fresh install gets
        // FirstLoading; after that it is FtueLoading until FTUECompleted is set, then
        // NormalLoading.
        if (PlayerPrefs.GetInt("FirstLaunch", 1) == 1)
            TimeTracker.StartSessionTracking("FirstLoading");
        else if (PlayerPrefs.GetInt("FTUECompleted", 0) == 0)
            TimeTracker.StartSessionTracking("FtueLoading");
        else
            TimeTracker.StartSessionTracking("NormalLoading");
    }

    static public void StopTrackingLoading()
    {
        // Recomputes the tag from the same prefs, so they must not change between start and stop,
        // or a different session is stopped.
        if (PlayerPrefs.GetInt("FirstLaunch", 1) == 1)
            TimeTracker.StopSessionTracking("FirstLoading");
        else if (PlayerPrefs.GetInt("FTUECompleted", 0) == 0)
            TimeTracker.StopSessionTracking("FtueLoading");
        else
            TimeTracker.StopSessionTracking("NormalLoading");
    }

    static public void SendReport()
    {
        string json = TimeTracker.GetJsonReport();
        // An empty report "[]" sends nothing; after a send the tracker is reset, so the next
        // report holds only new timings.
        if (json != "[]")
        {
            PerformanceProfiler.SendLogLoadingTimeRequest(TaldavexSingleton.Context, TaldavexSingleton.Context.CurrentUser.Get().EntityId.Get(), json.Replace("/", "-"));
            Debug.Log(json);
            TimeTracker.Reset();
        }
    }

    static public void StartTracking(string tag)
    {
        TimeTracker.StartTracking(tag);
    }

    static public void StopTracking(string tag)
    {
        TimeTracker.StopTracking(tag);
    }

    static public void StartTransitionTracker(LoadingController.Transition transition)
    {
        if(transition == null)
        {
            return;
        }

        // The key joins the from and to scenes with a dash; StopTransitionTracker builds the same
        // key to end it.
        TimeTracker.StartTracking(transition.from.UnityScene + "-" + transition.to.UnityScene);
    }

    static public void StopTransitionTracker(LoadingController.Transition transition)
    {
        if (transition == null)
        {
            return;
        }

        TimeTracker.StopTracking(transition.from.UnityScene + "-" + transition.to.UnityScene);
    }
}
