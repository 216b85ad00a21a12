/*
 * Shows the current user's energy and, after each change, a signed delta that is hidden again two
 * seconds later. The label follows the energy value through its OnChanged event, which is
 * subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using Taldavex.Data;
using System.Collections;
using UnityEngine.UI;

public class EnergyGUIPlaceholder : MonoBehaviour {

    public Text mEnergyValue;
    public Text mChange;
    private void Start()
    {
        SaveData.UserData userData = TaldavexSingleton.Context.CurrentUser.Value;
        userData.Energy.OnChanged += OnEnergyChanged;
        mEnergyValue.text = userData.Energy.Get().ToString();
    }

    private void OnEnergyChanged(int old, int current)
    {
        mEnergyValue.text = current.ToString();
        int change = current - old;
        // A negative change already carries its minus sign from ToString. A change of zero shows
        // as "0".
        string symbol = change > 0 ? "+" : string.Empty;
        mChange.text = symbol + change.ToString();
        mChange.enabled = true;
        // Each change starts its own timer, so an earlier timer can hide a newer delta early. A
        // change at 0s and another at 1.5s leaves the second delta visible only until 2s.
        StartCoroutine(DisableAfterDelay(2.0f));
    }

    private IEnumerator DisableAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        mChange.enabled = false;
    }
    
    private void OnDestroy()
    {
        // This removes the handler from whichever user is current at destroy time.
        TaldavexSingleton.Context.CurrentUser.Value.Energy.OnChanged -= OnEnergyChanged;
    }
}
