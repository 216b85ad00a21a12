/*
 * Immediate-mode debug panel for the mock model. The top-left buttons toggle the faked Facebook
 * state and switch between the seven-family list and single-entry mode. The right-side progress
 * buttons appear only in single-entry mode.
 */
using UnityEngine;

public class MockAchievementQuestModelBehaviour : MonoBehaviour 
{
    /// <summary>
    /// Last progress value sent to the single entry; it goes back to 0 whenever that entry is
    /// refilled.
    /// </summary>
    private int fakedProgress = 0;

    public MockAchievementQuestModel Model { get; set; }

    /// <summary>
    /// True means the seven-family placeholder list, false means the single entry.
    /// </summary>
    private bool toggleListMode = true;
    private void OnGUI()
    {
        // The panel shows an error until the model's constructor has linked itself here.
        if (Model == null)
        {
            GUILayout.Label("Error : Model is null");
            return;
        }

        if(GUI.Button(new Rect(10, 20, 150, 50), "== FB : " + Model.FakedFacebookConnect + " =="))
        {
            Model.FakedFacebookConnect = !Model.FakedFacebookConnect;
            Model.RefreshAchievements();
        }

        if (GUI.Button(new Rect(200, 20, 150, 50), "== ListMode : " + toggleListMode + " =="))
        {
            toggleListMode = !toggleListMode;
            if (toggleListMode)
            {
                Model.FillPlaceholders();
            }
            else
            {
                // The new entry's progress starts at 0, so the counter is reset to match.
                Model.FillSingleEntry();
                fakedProgress = 0;
            }
        }
        

        if (toggleListMode)
        {
            return;
        }
            
        if (GUI.Button(new Rect(Screen.width - 200, 150, 150, 50), "== Increase Progress =="))
        {
            // Increments before sending, so successive presses send 10, 20, 30 and so on.
            Model.SetFirstEntryProgress(fakedProgress += 10);
        }

        if (GUI.Button(new Rect(Screen.width - 200, 200, 150, 50), "== Reset Progress =="))
        {
            fakedProgress = 0;
            Model.SetFirstEntryProgress(fakedProgress);
        }

        if (GUI.Button(new Rect(Screen.width - 200, 250, 150, 50), "== Set ReadyToClaim =="))
        {
            // The button label marks 100 as the ready-to-claim progress value.
            fakedProgress = 100;
            Model.SetFirstEntryProgress(fakedProgress);
        }

        if (GUI.Button(new Rect(Screen.width - 200, 300, 150, 50), "== Set Complete =="))
        {
        }
    }
}
