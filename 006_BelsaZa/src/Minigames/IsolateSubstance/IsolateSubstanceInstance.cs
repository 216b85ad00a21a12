/*
 * Binds the isolate-substance minigame and its RLD type to the shared base instance under the name
 * IsolateSubstance.
 */
using UnityEngine;
using CoreEngine;

namespace Minigames.IsolateSubstance
{
    public class IsolateSubstanceInstance : BaseInstance<IsolateSubstanceMinigame, IsolateSubstanceMinigame.RLD>
    {
        public override string MinigameName
        {
            get
            {
                return "IsolateSubstance";
            }
        }
    }
}
