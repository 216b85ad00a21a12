/*
 * Registers the stab minigame with its preset type under the name "KillStab".
 */
using Minigames.Internal;

namespace Minigames.KillStab
{
    public class KillStabInstance : BaseInstance<KillStabMinigame, KillStabMinigame.RLD>
    {
        public override string MinigameName
        {
            get
            {
                return "KillStab";
            }
        }
    }
}
