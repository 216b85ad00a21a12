/*
 * Connects the game's friend-referral flow to the Branch SDK through static helpers and static
 * state. On Facebook login the player's Facebook id becomes the Branch identity, and a referred
 * player then sends a FacebookConnect event carrying their LongSwrveId. When the app regains focus
 * and the player is a referrer, credit history and the FBCredit balance are fetched.
 * FacebookConnect entries in the history become a referree-to-LongSwrveId map: its hashed keys are
 * registered with the referred-user provider and its raw ids go to SocialController. The static
 * properties hold the latest results for other code to read.
 */
using Taldavex;
using CoreEngine;
using CoreEngine.Social;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BranchWrapper : MonoBehaviour
{
    public static List<object> CreditHistory { get; private set; }
    public static Dictionary<string, string> IdMapping { get; private set; }
    public static Dictionary<string, string> HashedIdMapping { get; private set; }
    public static int CurrentFacebookCreditBalance { get; private set; }

    public const string TargetLevelReachedEvent = "TargetLevelReached";
    private const string FacebookConnectEvent = "FacebookConnect";

    private const string FacebookBucketName = "FBCredit";

    private void Awake()
    {
        // Keeps the component alive across scene loads so OnApplicationFocus keeps triggering
        // referral fetches.
        DontDestroyOnLoad(this);
    }

    public static void GetReferralLink(Action<string> onLinkReceived)
    {
        Branch.getReferralURL(new Dictionary<string, object>(), "Referral", (url, error) =>
        {
            if (error != null)
            {
                Debug.LogWarning("Error: " + error);
                // Callers receive an empty string rather than null when Branch reports an error.
                onLinkReceived(string.Empty);
            }
            else
            {
                onLinkReceived?.Invoke(url);
            }
        });
    }

    public static void SendEvent(string eventName, Dictionary<string, object> payload = null)
    {
        if (payload == null)
        {
            Branch.userCompletedAction(eventName);
        }
        else
        {
            Branch.userCompletedAction(eventName, payload);
        }
    }

    public static void SetIdentity(string id, Action onIdentitySet)
    {
        // The callback ignores Branch's parameters and error, so onIdentitySet runs whether or not
        // the identity was set.
        Branch.setIdentity(id, (parameters, error) => onIdentitySet());
    }

    public static void OnFacebookConnect(SocialResult result)
    {
        if (string.IsNullOrEmpty(result.Error) && FB.IsLoggedIn)
        {
            SetIdentity(SocialController.GetUserId(SocialNetwork.Facebook), OnIdentitySet);
        }
    }

    private static void OnIdentitySet()
    {
        SaveData.UserData userData = TaldavexSingleton.Context.CurrentUser.Get();
        if (userData.GetFriendReferralData().IsReferred.Get())
        {
            // The metadata key matches the one GetId looks for in credit history entries.
            SendEvent(FacebookConnectEvent, new Dictionary<string, object>()
            {
                { "LongSwrveId", userData.LongSwrveID.Get() }
            });

            // Reaching the configured reward level at connect time sets the flag; a lower level
            // leaves it untouched.
            if (userData.Level.Get() >= SwrveConfig.Get<FriendReferralConfig>().RewardLevel)
            {
                userData.GetFriendReferralData().HasReachedLevel.Set(true);
            }
        }
    }

    public static void GetCreditHistory()
    {
        Branch.getCreditHistory(OnCreditHistoryReceived);
    }

    public static void LoadRewards()
    {
        Branch.loadRewards((changed, error) => {
            if (error != null)
            {
                Debug.Log("Branch error : " + error);
            }
            else
            {
                // Updated only on success; an error keeps the previous balance.
                CurrentFacebookCreditBalance = Branch.getCredits(FacebookBucketName);
            }
        });
    }

    private static void OnCreditHistoryReceived(List<object> historyList, string error)
    {
        // Both are reset before the error check, so after a failure they are empty while
        // HashedIdMapping keeps its previous contents.
        CreditHistory = new List<object>();
        IdMapping = new Dictionary<string, string>();

        if (error != null)
        {
            Debug.LogWarning("Branch.getCreditHistory failed: " + error);
            return;
        }
        else if (historyList != null && historyList.Count > 0)
        {
            CreditHistory = historyList;
            IdMapping = GetIdMapping(historyList);
        }

        if (IdMapping == null || IdMapping.Count == 0)
        {
            return;
        }

        // Rebuilt on each successful fetch, keyed by hashed Facebook id, with the same LongSwrveId
        // values as IdMapping.
        HashedIdMapping = new Dictionary<string, string>();
        foreach (string id in IdMapping.Keys)
        {
            HashedIdMapping.Add(FacebookUtil.HashFacebookID(id), IdMapping[id]);
        }

        // The provider receives the hashed ids, while the SocialController fetch below uses the
        // raw ids.
        TaldavexSingleton.Context.ReferredUserProvider.Register(TaldavexSingleton.Context, new List<string>(HashedIdMapping.Keys)).Done();

        // Instruct the SocialController to immediately fetch the referred friends from Facebook.
        SocialController.FetchReferredFriends(SocialNetwork.Facebook, new List<string>(IdMapping.Keys), (Dictionary<string, UserDetail> result) => {

        });
    }

    private static Dictionary<string, string> GetIdMapping(List<object> historyList)
    {
        Dictionary<string, string> idMapping = new Dictionary<string, string>();

        // Entries that are not dictionaries, lack an event dictionary or name another event are
        // skipped. Entries with referree A and ids x then y give A→x, because only the first id
        // per referree is kept. An entry without a referree is dropped; one without metadata maps
        // to an empty id.
        for (int i = 0; i < historyList.Count; ++i)
        {
            Dictionary<string, object> entry = historyList[i] as Dictionary<string, object>;

            if (entry == null || !entry.ContainsKey("event"))
            {
                continue;
            }

            Dictionary<string, object> eventDict = entry["event"] as Dictionary<string, object>;

            if (eventDict == null || !eventDict.ContainsKey("name") || eventDict["name"] == null
                || !eventDict["name"].ToString().Equals(FacebookConnectEvent))
            {
                continue;
            }

            string referring_id = GetReferreeId(entry);
            string swrve_id = GetId(eventDict);

            if (!string.IsNullOrEmpty(referring_id) && !idMapping.ContainsKey(referring_id))
            {
                idMapping[referring_id] = swrve_id;
            }
        }

        return idMapping;
    }

    private static string GetId(Dictionary<string, object> eventDict)
    {
        // Returns an empty string unless the event has a metadata dictionary with a non-null
        // LongSwrveId.
        if (eventDict != null && eventDict.ContainsKey("metadata") && eventDict["metadata"] != null)
        {
            Dictionary<string, object> metadata = eventDict["metadata"] as Dictionary<string, object>;
            if (metadata != null && metadata.ContainsKey("LongSwrveId") && metadata["LongSwrveId"] != null)
            {
                return metadata["LongSwrveId"].ToString();
            }
        }

        return string.Empty;
    }

    private static string GetReferreeId(Dictionary<string, object> entry)
    {
        if (entry.ContainsKey("referree") && entry["referree"] != null)
        {
            return entry["referree"].ToString();
        }

        return string.Empty;
    }

    public static void FetchReferralData()
    {
        // Only players flagged as referrers fetch history and credit balance.
        if (TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData().IsReferrer.Get())
        {
            GetCreditHistory();
            LoadRewards();
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            FetchReferralData();
        }
    }
}
