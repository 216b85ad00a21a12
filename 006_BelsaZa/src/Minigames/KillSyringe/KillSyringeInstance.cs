/*
 * Registers the syringe kill minigame with its preset type under the name "KillSyringe".
 */
using Minigames.Internal;
using Minigames.KillSyringe;

namespace Minigames.KillSyringe
{
    public class KillSyringeInstance : BaseInstance<KillSyringeMinigame, KillSyringeMinigame.RLD>
    {
        public override string MinigameName
        {
            get
            {
                return "KillSyringe";
            }
        }
    }
}
