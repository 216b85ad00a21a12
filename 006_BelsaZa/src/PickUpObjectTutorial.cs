using System;
using System.Collections;
using BelsaZa;
using UnityEngine;

/// <summary>
/// Points at one named hidden object and completes once that object's collection finishes.
/// </summary>
public class PickUpObjectTutorial : Tutorial
{
    private HiddenObjectSceneController mController;
    private string mObjectName;

    public PickUpObjectTutorial(TutorialData data, HiddenObjectSceneController controller) : base(
        controller.TutorialBoxContainer)
    {
        this.mController = controller;
        InitializeValues(data);
        mObjectName = data.TargetObjectAssetName;
    }

    public override void Play()
    {
        base.Play();
        // Only the first pool is searched, with names compared case-insensitively, and only the
        // first match is used. With no match, no hand is shown and no callbacks are registered.
        HiddenObjectPool pool = mController.HiddenObjectsPools[0];
        
        foreach (var ho in pool.mHiddenObjects)
        {
            if (ho.name.ToLower() == mObjectName.ToLower())
            {
                HiddenObjectSceneController.RegisterToObjectCollectFinishCallback(OnObjectPickup);
                HiddenObjectSceneController.RegisterToObjectCollectedCallback(OnObjectStartCollect);
                CoreEngine.CoroutineHelper.StartCoroutine(DelayedShowOutlineOnWordBox(ho));
                mController.DisableZoom();
                Vector3 position = ho.transform.position;
                //Hack alert. on mobile, there is bug where the first finger movement on the screen is not sent to the game.
                //So, we need a system working with any finger position.
                //But on the other hand, on PC, the hand should touch the middle of the hidden object...
                //For now, we are putting a tiny offset to cover this small spot that is not checked if you touch on the hidden object
                if (!PlatformConfig.IsMobile)
                {
                    position = new Vector3(position.x-15, position.y, position.z);
                }
                var handConfiguration = new TutorialPointingHandModel.TutorialPointingConfig(position, true);

                ShowTouchingHand(handConfiguration, () =>
                {
                    // Input is limited to this object only after the hand has appeared.
                    LockInputManager.FilterInputOnHiddenObject(ho);
                });
                ho.TutorialTarget = true;
                
                break;
            }
        }
    }

    private IEnumerator DelayedShowOutlineOnWordBox(HiddenObject ho)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0);
        mController.ShowOutlineOnWordBox(ho);
    }

    /// <summary>
    /// The hand hides when collection starts, but completion waits for the collect-finish callback.
    /// </summary>
    private void OnObjectStartCollect(HiddenObject hiddenObject)
    {
        mController.HideOutlineOnWordBox(hiddenObject);
        HiddenObjectSceneController.UnregisterToObjectCollectedCallback(OnObjectStartCollect);
        HideTouchingHand();
        hiddenObject.TutorialTarget = false;
    }
    
    private void OnObjectPickup(HiddenObject ho)
    {
        HiddenObjectSceneController.UnregisterToObjectCollectFinishCallback(OnObjectPickup);
        CompleteStep();
    }
}
