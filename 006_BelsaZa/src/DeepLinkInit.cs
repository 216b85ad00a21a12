/*
 * Starts a Branch session when the object starts and keeps the object alive across scene loads.
 * The session callback treats a user whose FTUE_1 case has no progression as a new install. For
 * such a user it reads campaign, channel and the referral feature from the link parameters and
 * logs an install event with them. It falls back to "organic" and "default" when Branch reports an
 * error or the keys are missing. SendUserAcquisition builds a Swrve user request and polls it in a
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FenteRa.Analytics;
using UnityEngine;

public class DeepLinkInit : MonoBehaviour
{
    /// <summary>
    /// The placeholders are {0} game id, {1} API key and {2} Swrve user id. {3} and {4} are the
    /// escaped channel and campaign, joined with a dot into the referrer id.
    /// </summary>
    private const string UserAcquisitionURL = "https://{0}.api.swrve.com/1/user?api_key={1}&user={2}&user_initiated=false&swrve.referrer_id={3}.{4}";
    private const string CPIParam = "&swrve.referrer_cost={0}";

    public void Start()
    {
        Debug.Log("Branch Init");
        if (Debug.isDebugBuild)
            Branch.setDebug();

        Branch.initSession(OnBranchInit);

        DontDestroyOnLoad(gameObject);
    }

    void OnBranchInit(IDictionary<string, object> parameters, string error)
    {
        // This is read before the error check because the install event below depends on it
        // whether or not Branch succeeded.
        string currentProgression = TaldavexSingleton.Context.CurrentUser.Get().GetCaseData("FTUE_1").Progression.Value;

        string channel = "organic";
        string campaign = "default";

        if (error != null)
        {
            Debug.LogError("Branch Error: " + error);
        }
        else
        {
            Debug.Log("Branch initialization completed!");
            if (string.IsNullOrEmpty(currentProgression))
            {
                string cpi = string.Empty;
                if (parameters.ContainsKey("~campaign"))
                    campaign = parameters["~campaign"] as string;
                if (parameters.ContainsKey("~channel"))
                    channel = parameters["~channel"] as string;
                if (parameters.ContainsKey("cpi"))
                    cpi = parameters["cpi"] as string;
                // The comparison is exact and case-sensitive, so only the value "referral" marks
                // the user.
                if (parameters.ContainsKey("~feature") && parameters["~feature"].ToString().Equals("referral"))
                {
                    //Mark referred flag.
                    SetAsReferred();
                }
            }
            // Runs after every successful session, for new and returning users alike.
            BranchWrapper.FetchReferralData();
        }

        // Also fires when Branch returned an error, and then logs the default channel and
        // campaign.
        if (string.IsNullOrEmpty(currentProgression))
        {
            var eventName = "Tracking;Installs";
            var eventParams = new Dictionary<string, object>
                { 
                    {"channel", channel}, 
                    {"campaign", campaign}
                };
            FenteRaAnalytics.LogEvent(eventName, eventParams);
        }
    }

    void SetAsReferred()
    {
        TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData().IsReferred.Set(true);
        // Saves straight away so the referred flag persists even if the session ends before the
        // next save.
        TaldavexSingleton.Context.Save();
    }

    private void SendUserAcquisition(string channel, string campaign, string cpi)
    {
        if (string.IsNullOrEmpty(channel) || string.IsNullOrEmpty(campaign))
            return;

        // With channel "fb" and campaign "spring", the referrer id becomes "fb.spring". The cost
        // parameter is appended only when cpi is non-empty.
        string www_url = string.Format(UserAcquisitionURL, SwrveWrapper.GameId, SwrveWrapper.ApiKey, TaldavexSingleton.Context.CurrentUser.Get().LongSwrveID.Get(), WWW.EscapeURL(channel), WWW.EscapeURL(campaign));
        Debug.Log("User acquisition request: " + channel + "." + campaign);
        if (!string.IsNullOrEmpty(cpi))
            www_url += string.Format(CPIParam, WWW.EscapeURL(cpi));

        WWW www = new WWW(www_url);

        StartCoroutine(WaitForRequest(www));
    }

    IEnumerator WaitForRequest(WWW www)
    {
        //wait for the download to finish
        while (!www.isDone && string.IsNullOrEmpty(www.error))
        {
            yield return null;
        }

        if (www.error == null)
        {
            Debug.Log("WWW Response : " + MiniJSON.Json.Serialize(www.responseHeaders));
        }
        else
        {
            Debug.LogWarning("WWW Error: " + www.error);
        }
    }

    public void MakeSureBranchFixPersist()
    {
        BranchData.MakeSureFixPersist();
    }
}
