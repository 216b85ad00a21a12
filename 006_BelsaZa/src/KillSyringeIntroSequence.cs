/*
 * Runs the intro shown before the syringe kill minigame. On Start it fills the portrait and killer
 * name from the current launch task and plays the fall-in animation. The next button starts a
 * loading screen, and when the loading controller raises its begin-load event the intro hides
 * itself, shows the minigame's resource GUI, ends loading and tells the minigame the intro is
 * complete.
 */
using CoreEngine.BundleManager;
using UnityEngine;
using UnityEngine.UI;

public class KillSyringeIntroSequence : MonoBehaviour
{
    [SerializeField]
    private Animator mIntroAnimator;
    [SerializeField]
    private Minigames.KillSyringe.KillSyringeMinigame mMinigame;
    [SerializeField]
    private RawImage mPortrait;
    [SerializeField]
    private Text mKillerName;


    private void Start()
    {
        LoadVignette();
        // When the scene is opened on its own in the editor, the intro is skipped and the minigame
        // starts at once.
        if ((Application.loadedLevelName.Equals("KillSyringeMinigame")) && Application.isEditor)
        {
            OnSequenceComplete();
        }
    }

    private void LoadVignette()
    {
        if (NavigationController.CurrentTaskData == null)
        {
            Debug.LogError("CurrentTaskData is not valid");
        }
        else if (NavigationController.CurrentTaskData is KillSyringeLaunchTask)
        {
            KillSyringeLaunchTask task = NavigationController.CurrentTaskData as KillSyringeLaunchTask;
            Texture vignette = AssetLoader.LoadAsset<Texture>(task.KillerVignetteName);
            FenteRaUtils.SetTextureAndKeepRatio(mPortrait, vignette, true);
            mKillerName.text = task.KillerName;
        }
        // Fall-in still plays when the task data is missing or of another type, leaving the
        // portrait and name unset.
        mIntroAnimator.SetTrigger("PlayFallIn");
    }

    public void OnButtonNextClicked()
    {
        LoadingController.Begin();
        // Completion waits for the loading controller's event rather than running here.
        LoadingController.BeginLoadEvent += OnSequenceComplete;
    }

    public void OnSequenceComplete()
    {
        gameObject.SetActive(false);
        mMinigame.ShowRessourceGUI();
        // Unsubscribes so the handler does not fire again on a later load.
        LoadingController.BeginLoadEvent -= OnSequenceComplete;
        LoadingController.End();

        mMinigame.OnIntroComplete();
    }
}
