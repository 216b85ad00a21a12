/*
 * View contract for a minigame's top panel. All its properties are settable, so the title,
 * animation names and length, side filters and side can be assigned, and it then completes
 * initialisation with a title flag and starts gameplay.
 */
using UnityEngine;

namespace BelsaZa
{
    public interface IMinigameTopPanelView : IGUIView
    {
        float EnergyAnimationLength { get; set; }
        string TitleText { get; set; }
        string RewardUpdateAnimName { get; set; }
        string SimpleScaleAnimName { get; set; }
        GameObject WhiteSideFilter { get; set; }
        GameObject BlackSideFilter { get; set; }

		TaskData.Side CurrentSide { get; set; }

        void CompleteInitialisation (bool displayTitle);

        void StartGameplay ();
    }
}
