/*
 * Keeps the selected Helper in a singleton and relays its hint count changes to static
 * subscribers. NewInstance swaps in a new helper, moves the relay subscription from the old helper
 * to the new one and raises SelectedHelperChangedEvent. DestroyInstance puts back a default
 * Helper.
 */
using System;
using UnityEngine;
using Taldavex;
using CoreEngine;
using Taldavex.Promise;
using SaveData;
using CoreEngine.Social;

public class HelperHolder : RAIISingleton<HelperHolder> {
    public static event Action<int> HintCountChangedEvent {
        add {
            RAIISingleton<HelperHolder>.Instance.mHintCountChangedEvent += value;
        }
        remove {
            // Removal is skipped when HasInstance reports no instance.
            if (RAIISingleton.HasInstance)
                RAIISingleton<HelperHolder>.Instance.mHintCountChangedEvent -= value;
        }
    }

    private Action<int> mHintCountChangedEvent = a => { };

    public static event Action SelectedHelperChangedEvent {
        add {
            RAIISingleton<HelperHolder>.Instance.mSelectedHelperChangedEvent += value;
        }
        remove {
            if (RAIISingleton.HasInstance)
                RAIISingleton<HelperHolder>.Instance.mSelectedHelperChangedEvent -= value;
        }
    }

    private Action mSelectedHelperChangedEvent = () => { };

    Helper mHelper = new Helper();

    public static Helper HelperData {
        get {
            return RAIISingleton<HelperHolder>.Instance.mHelper;
        }
    }

    public static void NewInstance(Helper helper) {
        UnityEngine.Debug.Log("SET NEW INSTANCE " + helper);
        // The old helper is unhooked first so it stops forwarding counts; the new one is hooked
        // before the change event, so listeners can read HelperData at once.
        DestroyInstance();

        helper.HintCountChangedEvent += RAIISingleton<HelperHolder>.Instance.OnHelperHintCountChanged;
        RAIISingleton<HelperHolder>.Instance.mHelper = helper;

        RAIISingleton<HelperHolder>.Instance.mSelectedHelperChangedEvent();
    }

    public static void DestroyInstance() {
        RAIISingleton<HelperHolder>.Instance.mHelper.HintCountChangedEvent -= RAIISingleton<HelperHolder>.Instance.OnHelperHintCountChanged;
        RAIISingleton<HelperHolder>.Instance.mHelper = new Helper();
    }

    void OnHelperHintCountChanged(int newCount) {
        mHintCountChangedEvent(newCount);
    }
}
