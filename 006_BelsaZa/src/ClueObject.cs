/*
 * A clue is a hidden object that never belongs to a pool and plays a clue sound with a music dip
 * when clicked; it is collected later, through OnClueCollected.
 */
using UnityEngine;

public class ClueObject : HiddenObject { 
    override public int Pool { 
        get { 
            return -1;
        } 
        set { 
            mPool = -1;
        }
    }

    /// <summary>
    /// Maps the clue sprite name to its vignette name, e.g. CL_Letter becomes CP_Letter.
    /// </summary>
    public string VignetteName { get { return Sprite.name.Replace("CL_", "CP_"); } }

    override protected Color DebugColor { get { return Color.green; } }

    override public void Awake() {
        mPool = -1;
        base.Awake();
    }

    /// <summary>
    /// Replaces the base click handling: the owner is notified only when the clue is available, but
    /// the music dip and the clue sound happen on every click, and DelayedFadeIn raises the volume
    /// back to 1 one second later.
    /// </summary>
    public override void OnClick() {
        if (IsAvailable) {
            LockInputManager.DisableGUIInput(false);

            // send notification to the HO Complete screen!
            mOwner.NotifyClueCollected(this);
            AchievementManager.ReportCountAchievementById("findxclueseasy", 1);
            AchievementManager.ReportCountAchievementById("findxcluesmedium", 1);
            AchievementManager.ReportCountAchievementById("findxclueshard", 1);
        }

        AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 0.2f, 0.2f);
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Clue_Found");
        Invoke("DelayedFadeIn", 1f);
    }

    private void DelayedFadeIn() {
        AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 1f, 2f);
    }

    public void OnClueCollected() {
        CollectObject();
    }
}
