/*
 * Countdown state in the game's PlayMaker flow. In swap games it shows the swap countdown, plays
 * that countdown's animation and sends FINISHED once the clip length has passed. For any other
 * game type it shows the white countdown and sends SkipSwapCountdown at once.
 */
using System.Collections;
using UnityEngine;
using HutongGames.PlayMaker;

public class State_SwapCountdown : BaseUILogic
{
    public PlayMakerFSM fsm;
    
    public Animation swapAnim;
    public GameObject gui_whiteCountdown;
    public GameObject gui_swapCountdown;

    public override void EnterState()
    {
        base.EnterState();

        bool isSwap = (HiddenObjectSceneController.GetGameType() == HiddenObjectSceneController.GameType.Swap);
        if (isSwap)
        {
            gui_whiteCountdown.SetActive(false);
            gui_swapCountdown.SetActive(true);
            swapAnim.Play();
            StartCoroutine(CheckSwapAnimEnd(swapAnim.clip.length));
        }
        else
        {
            gui_whiteCountdown.SetActive(true);
            gui_swapCountdown.SetActive(false);
            fsm.SendEvent("SkipSwapCountdown");
        }
    }

    IEnumerator CheckSwapAnimEnd(float delay)
    {
        // Waits the clip length in scaled time, so a zero time scale delays FINISHED.
        yield return new WaitForSeconds(delay);
        fsm.SendEvent("FINISHED");
    }
}
