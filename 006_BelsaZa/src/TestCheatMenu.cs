/*
 * Registers sample cheat menu entries while enabled and removes them by the same ids when
 * disabled.
 */
using System;
using CoreEngine;
using UIFX;
using UnityEngine;

/// <summary>
/// Example cheat menu usage.
/// </summary>
public class TestCheatMenu : MonoBehaviour
{
    bool mToggle = false;

    public void OnEnable()
    {
        CheatMenu.AddAction("testAction", "Log Action", KeyCode.A, () =>
        {
            Debug.Log("ACTION!");
        });
        CheatMenu.AddToggle("testToggle", "Log Toggle", KeyCode.T, () => mToggle, (b) =>
        {
            mToggle = b;
            Debug.Log("TOGGLE " + mToggle);
        });
        CheatMenu.AddLabel("testLabel", () => Time.frameCount.ToString());
        for(int i = 0; i < 10; ++i)
        {
            // Copies the loop variable so each lambda logs its own index; i=3 gives id "test3",
            // key Keypad3 and the log "ACTION! 3".
            int x = i;
            CheatMenu.AddAction("test" + i, "Log Action " + i, KeyCode.Keypad0 + i, () =>
                {
                    Debug.Log("ACTION! " + x);
                });
        }
    }

    public void OnDisable()
    {
        CheatMenu.RemoveItem("testAction");
        CheatMenu.RemoveItem("testToggle");
        CheatMenu.RemoveItem("testLabel");
        for(int i = 0; i < 10; ++i)
        {
            // Each id must match the one added in OnEnable exactly.
            CheatMenu.RemoveItem("test"+i);
        }
    }
}
