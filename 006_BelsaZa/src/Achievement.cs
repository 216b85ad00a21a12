/*
 * Abstract base for one achievement: subclasses supply progress, amount, restore and description
 * logic, while this class keeps the completed, shown and sync flags. Those flags are copied to and
 * from a per-user save record keyed by "Ach_" plus the ID. The constructor loads them at once
 * through Deserialize, so the current user's save data must exist before any instance is built.
 * Progress is reported to AchievementManager only while the achievement is visible, and Restore
 * and FlushKeys use the manager's separate serializer with an ID plus "_Completed" key.
 */
using UnityEngine;

public abstract class Achievement
{
    public bool Visible
    {
        get
        {
            // A hidden achievement counts as visible only when GetProgress returns exactly 100;
            // for example, a hidden one at 99.5 stays invisible.
            return !this.hidden || this.GetProgress(false) == 100f;
        }
    }

    public string ID { get; private set; }

    public virtual void SaveToProfile()
    {
    }

    public bool HasBeenReset { get; set; }

    public bool Completed
    {
        get
        {
            return this.mCompleted;
        }
        set
        {
            this.mCompleted = value;
        }
    }

    public bool Shown
    {
        get
        {
            return this.mShown;
        }
        set
        {
            this.mShown = value;
        }
    }

    public Achievement(string id, bool hidden, bool shouldReportProgress = true)
    {
        this.ID = id;
        this.hidden = hidden;
        this.mShouldReportProgress = shouldReportProgress;
        // This runs inside the base constructor, so a subclass override of DeserializeData
        // executes before the subclass constructor body has set that subclass's own fields.
        this.Deserialize();
    }

    public abstract float GetProgress(bool forcePercent = false);

    public abstract int GetCurrentAmount();

    public abstract void RestoreProgress(float progress);

    public virtual void Reset()
    {
        this.HasBeenReset = true;
    }

    public void ReportProgress()
    {
        this.ReportProgress(this.GetProgress(false));
    }

    protected void ReportProgress(float progress)
    {
        // Because of this check, progress on a hidden, unfinished achievement is never sent to the
        // manager.
        if (this.Visible)
        {
            AchievementManager.Instance.ReportProgress(this.ID, progress);
        }
    }

    public bool ShouldSync
    {
        get
        {
            return this.mShouldSync;
        }
        set
        {
            this.mShouldSync = value;
        }
    }

    public bool ShouldReportProgress
    {
        get
        {
            return this.mShouldReportProgress;
        }
    }

    public void Serialize(bool save = true)
    {
        // If no record exists for "Ach_" + ID, an error is logged and nothing is written or saved.
        SaveData.AchievementData achievementData = TaldavexSingleton.Context.CurrentUser.Get().GetAchievementData(SavePrefix + ID);

        if (achievementData == null)
        {
            Debug.LogError("Achievement not found (Ach_" + ID + ")");
            return;
        }

        SerializeData(achievementData, save);
    }

    protected virtual void SerializeData(SaveData.AchievementData data, bool save = true)
    {
        data.ShouldSync.Set(this.mShouldSync);
        data.Shown.Set(this.mShown);
        data.Completed.Set(this.mCompleted);

        // With save false, only the in-memory record changes, and the data is written to storage
        // on a later save.
        if (save)
        {
            TaldavexSaveExtensions.Save(TaldavexSingleton.Context, false);
        }
    }

    public void Deserialize()
    {
        SaveData.AchievementData achievementData = TaldavexSingleton.Context.CurrentUser.Get().GetAchievementData(SavePrefix + ID);

        if (achievementData == null)
        {
            Debug.LogError("Achievement not found (Ach_" + ID + ")");
            return;
        }

        DeserializeData(achievementData);
    }

    protected virtual void DeserializeData(SaveData.AchievementData data)
    {
        // Overrides should call this base method so these three flags stay loaded alongside any
        // subclass data.
        this.mShouldSync = data.ShouldSync.Get();
        this.mShown = data.Shown.Get();
        this.mCompleted = data.Completed.Get();
    }

    public virtual bool Restore()
    {
        // This reads from the manager's serializer rather than the save record and falls back to
        // false when the key is absent.
        this.mCompleted = AchievementManager.Instance.Serializer.LoadBool(ID + completedStatusSuffix, false);
        return this.mCompleted;
    }

    public override string ToString()
    {
        return string.Format("[{0}] progress={1} {2}", this.ID, this.GetProgress(false), this.Describe());
    }

    protected abstract string Describe();

    public virtual void SetCompleted()
    {
        this.mCompleted = true;
    }

    public virtual void FlushKeys()
    {
        // Only the completed key is removed; the flags held in the save record stay as they are.
        AchievementManager.Instance.Serializer.DeleteKey(ID + completedStatusSuffix);
    }

    private bool hidden;
    private bool mShouldReportProgress;
    protected bool mShouldSync;
    protected bool mCompleted;
    protected bool mShown;
    private const string SavePrefix = "Ach_";
    private const string completedStatusSuffix = "_Completed";
    private const string shownStatusSuffix = "_Shown";
}
