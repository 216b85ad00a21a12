/*
 * Static front end to the shared tutorial halo model. It either fades the whole screen or focuses
 * the halo on a registered target's rectangle, and it remembers which it did so CloseHalo undoes
 * it the same way. CloseHalo therefore relies on an earlier InstantiateHalo call.
 */
using BelsaZa;
using CoreEngine;
using System;
using UnityEngine;

public class FocusHaloController : SceneSingleton<FocusHaloController>
{
    #region Constant

    public const string TagNone = "";

    public const string TagHelper = "helper";

    public const string TagMarketInventory = "marketinventory";

    #endregion Constant

    #region Static

    private static Vector2 mTarget;

    private static Vector2 mScale;

    private static bool mIsFade;

    #endregion Static

    #region Events

    public static event Action FocusDoneEvent
    {
        add
        {
            Model.FocusDoneEvent += value;
        }
        remove
        {
            Model.FocusDoneEvent -= value;
        }
    }

    #endregion Events

    private static ITutorialHaloModel Model
    {
        get
        {
            return TutorialHaloModel.Instance;
        }
    }

    public static bool IsActive
    {
        get
        {
            // False when no halo model instance exists.
            return Model != null && Model.IsActive;
        }
    }

    // Show helper highlight halo
    public static void InstantiateHalo(string tagHelper)
    {
        // An empty tag selects the full-screen fade; any other tag is looked up as a halo target
        // id.
        mIsFade = tagHelper == TagNone;

        if (mIsFade)
        {
            Model.FadeIn();
        }
        else
        {
            HaloTarget target = HaloTargetManager.GetHaloTargetByID(tagHelper);
            RectTransform rectTransform = (RectTransform)target.transform;

            mTarget = (Vector2)rectTransform.TransformPoint(rectTransform.rect.center);
            // World-space size: a rect of 100 by 50 with lossy scale 2 gives 200 by 100.
            mScale = Vector2.Scale(rectTransform.rect.size, (Vector2)rectTransform.lossyScale);

            Model.FocusOn(mTarget, mScale);
        }
    }

    // Hide helper highlight halo
    public static void CloseHalo()
    {
        if (mIsFade)
        {
            Model.FadeOut();
        }
        else
        {
            Model.FocusOut(mTarget, mScale);
        }
    }
}
