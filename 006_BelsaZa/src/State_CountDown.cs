/*
 * Drives the countdown before a hidden-object round. On entry it notifies the controller; with the
 * RandomTactic booster it locks gameplay input and holds the countdown until the random tactic
 * animation completes. Starting the countdown handles the x6Combo booster and subscribes to the
 * end-of-countdown event, and the state finishes only when that event fires.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

public class State_CountDown : BaseUILogic
{
    [SerializeField]
    private HiddenObjectSceneController mController;

    public override void EnterState()
    {
        Init();
    }

    void Init()
    {
        mController.NotifyEnterCountdown();
        if (BoosterData.isEnabled(BoosterType.RandomTactic))
        {
            LockInputManager.DisableGameplayInput();
            TacticBoosterActivator.Instance.SelectRandom();
            MasterAudio.PlaySoundAndForget("ST_BT_RandomBoost");
            // StartCountdownAnimation removes this handler again, so it fires once per entry.
            TacticBoosterActivator.Instance.RandomAnimationCompleted += StartCountdownAnimation;
        }
        else
        {
            StartCountdownAnimation();
        }
    }
    void StartCountdownAnimation()
    {
        mController.DisableZoom();
        mController.NotifyStartCountdown();

        if (BoosterData.isEnabled(BoosterType.RandomTactic))
        {
            TacticBoosterActivator.Instance.RandomAnimationCompleted -= StartCountdownAnimation;
        }

        if (BoosterData.isEnabled(BoosterType.x6Combo))
        {
            MasterAudio.PlaySoundAndForget("ST_BT_Time6_Combo");
            mController.SceneModel.BoostProgress();
            mController.SceneView.ComboBoosterAnim.Play();
            StartCoroutine(MultiplierCoroutine(2f, 1f));
        }

        HiddenObjectSceneController.RegisterOnEndCountdown(OnEndCountdown);
        // The base entry runs only here, after any booster animation has finished.
        base.EnterState();
    }

    private IEnumerator MultiplierCoroutine(float time, float value)
    {
        // Ramps the shown multiplier from 0 toward value at value/time per second: with time 2 and
        // value 1, delta is 0.5, so the ramp takes about two seconds of frames.
        float cV = 0f;
        float delta = value / time;
        while (cV < value)
        {
            yield return new WaitForEndOfFrame();
            {
                HiddenObjectSceneController.HOSceneView.SetMultiplier(cV);
                cV += delta * Time.deltaTime;
            }
        }
    }

    public void OnEndCountdown()
    {
        mController.EnableZoom();

        mController.SceneView.ActivateDoubleHintBooster();

        HiddenObjectSceneController.UnregisterOnEndCountdown(OnEndCountdown);
        Finish();
    }
}
