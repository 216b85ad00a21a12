/*
 * Ties StealInfoMinigame and its RLD data to the base instance and reports the minigame name
 * StealInfo.
 */
using MinigameInstance = Minigames.TemplateMinigame.MinigameInstance;
using UnityEngine;

namespace Minigames.StealInfo
{
    public class StealInfoInstance : BaseInstance<StealInfoMinigame, StealInfoMinigame.RLD>
    {
        public override string MinigameName { get { return "StealInfo"; } }
    }
}
