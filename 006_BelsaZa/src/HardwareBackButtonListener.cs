/*
 * Maps the Escape key, which Unity reports for the Android back button, to a registered GUI
 * responder chosen by integer priority. On a press, the lowest priority number wins, and within it
 * the most recently registered responder gets OnBackPressed. Presses are ignored until the
 * first-time experience is done, while a tutorial runs, or while a loading screen shows.
 * LeaveGamePopup shows a native quit confirmation.
 */
using System.Collections.Generic;
using CoreEngine;
using UnityEngine;

/// <summary>
/// Handles what happens when you press the Android hardware back button.
/// </summary>
public class HardwareBackButtonListener : PersistentSceneSingleton<HardwareBackButtonListener>
{
    private bool mIsLoading;

    private const string BackButtonTitle = "BACK_BUTTON_TITLE";
    private const string BackButtonYes = "BACK_BUTTON_YES";
    private const string BackButtonNo = "BACK_BUTTON_NO";
    private const string BackButtonDescription = "BACK_BUTTON_DESCRIPTION";
    Dictionary<int, List<HardwareBackButtonResponder>> mGuiResponders =
        new Dictionary<int, List<HardwareBackButtonResponder>>();

    public void Start()
    {
        LoadingController.ShowLoadEvent += () =>
        {
            if (BelsaZa.LoadingPresenter.CanShowLoading)
            {
                // Only loads that actually show the loading screen block the back button. The flag
                // clears when the fade ends.
                mIsLoading = true;
            }
        };

        LoadingController.EndFadeEvent += () => mIsLoading = false;
    }

    public static void Register(HardwareBackButtonResponder responder, int priority)
    {
        if (HasInstance)
        {
            if (Instance.mGuiResponders.ContainsKey(priority))
            {
                // Inserting at the front makes the latest responder at this priority the one that
                // answers first.
                Instance.mGuiResponders[priority].Insert(0, responder);
            }
            else
            {
                Instance.mGuiResponders.Add(priority, new List<HardwareBackButtonResponder> { responder });
            }
        }
    }

    public static void Unregister(HardwareBackButtonResponder responder, int priority)
    {
        if (Instance != null && Instance.mGuiResponders.ContainsKey(priority))
        {
            Instance.mGuiResponders[priority].Remove(responder);
            // Empty priority lists are dropped so that a press never picks a key whose list has no
            // first element.
            if (Instance.mGuiResponders[priority].Count == 0)
            {
                Instance.mGuiResponders.Remove(priority);
            }
        }
    }

	public void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            DoNextCloseAction();
        }
	}

    private void DoNextCloseAction ()
    {
        if (!FTUEUtils.IsFtueCompleted || TutorialPlayer.HasInstance || mIsLoading)
        {
            return;
        }

        List<int> sortedKeys = new List<int>();
        foreach (int priorityKey in Instance.mGuiResponders.Keys)
        {
            sortedKeys.Add(priorityKey);
        }

        if (sortedKeys.Count > 0)
        {
            // The sort is ascending: keys 5 and 1 give 1 first, so priority 1 is served before 5.
            sortedKeys.Sort();

            List<HardwareBackButtonResponder> responderax;
            if (Instance.mGuiResponders.TryGetValue(sortedKeys[0], out responderax))
            {
                responderax[0].OnBackPressed();
            }
        }
    }

	public static void LeaveGamePopup()
	{
        if (Application.platform != RuntimePlatform.WebGLPlayer)
        {
            EtceteraWrapper.alertButtonClickedEvent += AlertButtonClicked;
            EtceteraWrapper.showAlert(LocalizationManager.GetLocal(BackButtonTitle), LocalizationManager.GetLocal(BackButtonDescription), LocalizationManager.GetLocal(BackButtonYes), LocalizationManager.GetLocal(BackButtonNo));
        }
	}

	private static void AlertButtonClicked(string button)
	{
		// The handler unsubscribes on its first call, so each popup triggers it once.
		EtceteraWrapper.alertButtonClickedEvent -= AlertButtonClicked;

		// The clicked button is identified by comparing its label with the localized Yes text.
		if (button == LocalizationManager.GetLocal(BackButtonYes))
		{
			Application.Quit();
		}
	}
}
