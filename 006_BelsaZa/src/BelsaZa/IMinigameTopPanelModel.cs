/*
 * Model contract for a minigame's top panel. It exposes step, step progress and step length,
 * animation names and length, title text, side filters and the current side. Seven of these mirror
 * properties on IMinigameTopPanelView, and DisplayTitle fits the view's CompleteInitialisation
 * parameter.
 */
using System;
using UnityEngine;

/// <summary>
/// This view shows the top panel of any minigame
/// </summary>
namespace BelsaZa
{
    public interface IMinigameTopPanelModel : IDisposable, IGUIModel
    {
        int CurrentStep
        {
            get;
        }

        float StepProgress
        {
            get;
        }

        float EnergyAnimationLength { get; }

        float StepLengthInSeconds
        {
            get;
        }

        string TitleText { get; set; }

        string RewardUpdateAnimName { get; }
        string SimpleScaleAnimName { get; }
        GameObject WhiteSideFilter { get; set; }
        GameObject BlackSideFilter { get; set; }

        TaskData.Side CurrentSide { get; set; }

        bool DisplayTitle { get; set; }
    }
}
