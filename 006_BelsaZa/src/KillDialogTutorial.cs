/*
 * Shows a pointing hand just below the KillingBar and finishes the step on the bar's Win or Bonus
 * event. If an explanation box is present, completion waits until the box has left its "Opening"
 * state, polling once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using BelsaZa;
using UnityEngine;

public class KillDialogTutorial : Tutorial
{
    private KillingBar mController;
    private string mObjectName;
    
    
    public KillDialogTutorial(TutorialData data, KillingBar controller) : base(controller.TutorialBoxContainer)
    {
        this.mController = controller;
        InitializeValues(data);
        mObjectName = data.TargetObjectAssetName;
    }

    public override void Play()
    {
        base.Play();
        mController.Win += OnKill;
        mController.Bonus += OnKill;
        SpawnTutorial();
    }
    
    public void SpawnTutorial()
    {
        KillingField field = mController.mFields[0];
        Vector3 localpos = mController.GetComponent<RectTransform>().localPosition;
        // Moves the point 30 units down from the bar's local position; for example, a bar at (0,
        // 200, 0) puts the hand at (0, 170, 0).
        localpos = new Vector3(localpos.x, localpos.y - 30, localpos.z);
        Debug.Log(localpos);
        var handConfiguration = new TutorialPointingHandModel.TutorialPointingConfig(localpos, true, 0);

        ShowTouchingHand(handConfiguration, null);
        mController.SetCanvasCamera();
    }
    
    private IEnumerator DelayedShowOutlineOnWordBox(HiddenObject ho)
    {
        yield return new WaitForSeconds(0f);
    }

    private void OnKill()
    {
        HideTouchingHand();
        if (mExplanationBoxView != null)
        {
            mExplanationBoxView.StartCoroutine(WaitForOpening());
        }
        else
        {
            CompleteStep(); 
        }
    }

    private IEnumerator WaitForOpening()
    {
        // The loop also ends if the box becomes null while waiting, so CompleteStep still runs.
        while (mExplanationBoxView != null && mExplanationBoxView.CurrentState() == "Opening")
        {
            yield return null;
        }

        CompleteStep();
    }
}
