using Taldavex;
using Taldavex.Data;
using MiniJSON;
using System;
using UnityEngine;

public class ResourceFunctionalitiesTesting : MonoBehaviour
{
    /// <summary>
    /// Holds at most one pending payload. It is cleared after Apply or Cancel, so a second press
    /// does nothing.
    /// </summary>
    private ResourcePayload mCurrentPayload;

    // Use this for initialization
    public void Start()
    {
        var user = TaldavexSingleton.Context.CurrentUser.Get();
        user.Energy.OnChanged += OnValueChanged;
        user.Experience.OnChanged += OnValueChanged;
        user.Stars.OnChanged += OnValueChanged;
    }

    public void OnEnable()
    {
        // The item ids registered here must match the RemoveItem calls in OnDisable, or the items
        // outlive this component.
        CheatMenu.AddAction("addEnergy", "Add 10 Energy", KeyCode.Y, () =>
        {
            var engy = TaldavexSingleton.Context.CurrentUser.Value.Energy;
            engy.Value = engy.Value + 10;
        });

        CheatMenu.AddAction("resetEnergy", "Reset Energy", KeyCode.T, () =>
        {
            TaldavexSingleton.Context.CurrentUser.Value.Energy.Set(0);
        });

        CheatMenu.AddAction("createPayload", "Create payload", KeyCode.U, () =>
        {
            mCurrentPayload = CreatePayload();
        });

        CheatMenu.AddAction("applyPayload", "Apply payload", KeyCode.I, () =>
        {
            if (mCurrentPayload == null)
                return;

            mCurrentPayload.Apply();
            mCurrentPayload = null;
        });

        CheatMenu.AddAction("cancelPayload", "Cancel payload", KeyCode.O, () =>
        {
            if (mCurrentPayload == null)
                return;

            mCurrentPayload.Cancel();
            mCurrentPayload = null;
        });

        // Dropping the reference and forcing a collection shows that losing a payload does not
        // undo the deduction made in its constructor.
        CheatMenu.AddAction("dropPayload", "Dropping payload", KeyCode.P, () =>
        {
            mCurrentPayload = null;
            GC.Collect();
        });

        CheatMenu.AddLabel("currentEnergy", () => string.Format("Energy: {0}", TaldavexSingleton.Context.CurrentUser.Value.Energy.Value));
        CheatMenu.AddLabel("hasPayload", () => (mCurrentPayload == null) ? "No payload" : "Has payload");
    }

    public void OnDisable()
    {
        CheatMenu.RemoveItem("addEnergy");
        CheatMenu.RemoveItem("resetEnergy");
        CheatMenu.RemoveItem("createPayload");
        CheatMenu.RemoveItem("applyPayload");
        CheatMenu.RemoveItem("cancelPayload");
        CheatMenu.RemoveItem("dropPayload");
        CheatMenu.RemoveItem("currentEnergy");
        CheatMenu.RemoveItem("hasPayload");
    }

    /// <summary>
    /// Shows the same energy change written with Set and Get and with Value. The -15 payload
    /// subtracts at construction and Cancel adds it back. The -5 payload keeps its deduction after
    /// Apply.
    /// </summary>
    private void Examples()
    {
        var user = TaldavexSingleton.Context.CurrentUser.Get();
        user.Energy.Set(user.Energy.Get() + 10);
        user.Energy.Value = user.Energy.Value + 10;
        user.Energy.Value = 10;
        user.Energy.Set(10);

        var energyDatum = user.Energy;
        energyDatum.Set(10);

        var payload = new ResourcePayload(user.Energy, -15, null);
        payload.Cancel();

        payload = new ResourcePayload(user.Energy, -5, null);
        payload.Apply();

        user.GetHiddenObjectData("ho_name").TotalScore.Value += 100;
        user.GetHiddenObjectData("ho_name").TotalStars.Value += 3.8;
    }

    int LoadValue(ResourceType resType)
    {
        return 10;
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Y))
        {
            Debug.Log("Add 10 Energy.");
            var eny = TaldavexSingleton.Context.CurrentUser.Get().Energy;
            eny.Value = eny.Value + 10;
        }

        if (Input.GetKeyDown(KeyCode.U))
        {
            mCurrentPayload = CreatePayload();
        }

        if (Input.GetKeyDown(KeyCode.I) && mCurrentPayload != null)
        {
            Debug.Log("Apply Payload.");
            mCurrentPayload.Apply();
            mCurrentPayload = null;
        }

        if (Input.GetKeyDown(KeyCode.O) && mCurrentPayload != null)
        {
            Debug.Log("Cancel payload.");
            mCurrentPayload.Cancel();
            mCurrentPayload = null;
        }

        // Unlike the cheat menu action, this branch needs a payload and does not force a
        // collection.
        if (Input.GetKeyDown(KeyCode.P) && mCurrentPayload != null)
        {
            Debug.Log("Simulating payload destroyed before use...");
            mCurrentPayload = null;
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            Debug.Log("Reset Energy");
            TaldavexSingleton.Context.CurrentUser.Value.Energy.Set(0);
        }
    }

    private ResourcePayload CreatePayload()
    {
        Debug.Log("Remove 15 Energy with payload.");
        return new ResourcePayload(TaldavexSingleton.Context.CurrentUser.Value.Energy, -15, null);
    }

    /// <summary>
    /// Energy, experience and stars all share this handler, so the log does not say which one
    /// changed.
    /// </summary>
    private void OnValueChanged(int oldAmount, int currentAmount)
    {
        Debug.Log("old: " + oldAmount + " new: " + currentAmount);
    }
}
