/*
 * Exposes a static SetDirty hook taking an Fsm, whose body performs no work.
 */
using HutongGames.PlayMaker;
namespace HutongGames.PlayMaker
{
    public class UpdateHelper
    {
        public static void SetDirty(Fsm fsm)
        {
        }
    }
}
